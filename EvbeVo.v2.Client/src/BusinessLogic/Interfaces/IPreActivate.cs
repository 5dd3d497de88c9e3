/*
 * Pairs an async PreActivate whose showLoader defaults to true with a settable ShowLoader
 * property.
 */
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IPreActivate
    {
        Task PreActivate(bool showLoader = true);
        bool ShowLoader { get; set; }
    }
}
