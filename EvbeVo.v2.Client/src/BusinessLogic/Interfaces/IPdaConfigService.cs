/*
 * Fetches a connector command asynchronously by its name through a single method.
 */
using System.Threading.Tasks;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IPdaConfigService
    {
        Task<ConnectorCommand> GetConnectorCommand(string commandName);
    }
}
