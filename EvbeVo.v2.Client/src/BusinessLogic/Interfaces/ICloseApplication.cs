/*
 * Declares a single synchronous Close operation with no arguments or result.
 */
namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface ICloseApplication
    {
        void Close();
    }
}
