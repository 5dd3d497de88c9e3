/*
 * Extends the Caliburn.Micro Xamarin.Forms navigation service with a back button and command, an
 * animation override and the current page. It adds stack listing and removal, plus page resolution
 * and navigation for view models given by type or instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.Controls;
using Caliburn.Micro.Xamarin.Forms;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IModalNavigationService : INavigationService
    {
        SimpleLinkLabel BackButton { get; }
        ICommand BackCommand { get; set; }
        /// <summary>
        /// Nullable, so besides true and false it can hold null.
        /// </summary>
        bool? ShowAnimationsOverride { get; set; }
        Page CurrentPage { get; }

        Task GoBackToViewModel(Type vm, object model);
        Task<Page> PopAsync();
        /// <summary>
        /// Overload of PopAsync taking a force flag; both return a Page in a task.
        /// </summary>
        Task<Page> PopAsync(bool force);
        Page GetPageForViewModel<TViewModel>(object parameter);
        Page GetPageForViewModel<TViewModel>(TViewModel viewModel, object parameter = null);
        Task NavigateToViewModelAsync<TViewModel>(TViewModel viewModel, object parameter = null);
        IEnumerable<IAPK4UScreen> ListStack();
        void RemoveFromStack(IAPK4UScreen pScreen);
        Page GetPageForViewModel(Type viewModel, object parameter = null);
        /// <summary>
        /// Takes the view type and a view-model object separately, and the parameter is required
        /// here, unlike the other GetPageForViewModel overloads.
        /// </summary>
        Page GetPageForViewModel(Type view, object viewModel, object parameter);
        Task NavigateToViewModelAsync(Type viewModel, object parameter, bool animated = true);
        /// <summary>
        /// The view is named by a string, while the view model is given as a Type.
        /// </summary>
        Task NavigateToViewAndViewModelAsync(Type viewModelType, string viewType, object parameter = null);
        Task<bool> CanClose();
        Task ActivateViewAsync(BindableObject view);
        Task DeactivateViewAsync(BindableObject view);
    }
}
