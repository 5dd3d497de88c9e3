/*
 * Extends the popup navigation contract with generic navigation to a view-model instance and an
 * optional parameter.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;

namespace EvbeVo.v2.Client.BusinessLogic.Navigation
{
    public interface IAPKPopupNavigation : IPopupNavigation
    {
        Task NavigateToViewModelAsync<TViewModel>(TViewModel viewModel, object parameter = null);
    }
}
