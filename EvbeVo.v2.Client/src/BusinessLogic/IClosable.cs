/*
 * Declares one asynchronous close operation whose completion is the returned task.
 */
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic
{
    public interface IClosable
    {
        Task CloseAsync();
    }
}
