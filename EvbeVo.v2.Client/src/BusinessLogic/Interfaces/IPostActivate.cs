/*
 * Declares a single asynchronous PostActivate hook that takes no arguments.
 */
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IPostActivate
    {
        Task PostActivate();
    }
}
