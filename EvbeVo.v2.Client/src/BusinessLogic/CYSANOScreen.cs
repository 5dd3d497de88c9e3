/*
 * Abstract Caliburn.Micro screen that serves as the base for view models. It holds the injected
 * services (logger, modal navigator, state manager, data service, dialogs, popup navigation and
 * activity tracker) as properties that raise change notification only when a different instance is
 * assigned. The data service also feeds the protected shortcuts for the current engineer, the
 * config file and the active modules. PreActivate and PostActivate bracket a screen's activation:
 * the first shows the loading dialog and copies the current service order into
 * CurrentServiceOrderSession, and the second hides the dialog. Both call UserDialogs directly, so
 * UserDialogs must be assigned before either runs.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic
{
    public abstract class CYSANOScreen : Screen, IAPK4UScreen, IPreActivate, IPostActivate
    {
        /// <summary>
        /// Each concrete screen supplies its own title.
        /// </summary>
        public abstract string Title { get; }

        private IAPKLogger _logger;
        public IAPKLogger Logger
        {
            get
            {
                return _logger;
            }
            set
            {
                // object.Equals treats two nulls as equal and otherwise defers to the instance's
                // Equals. Assigning the same service again therefore returns early and raises no
                // notification.
                if (Equals(_logger, value))
                {
                    return;
                }
                _logger = value;
                // This uses the overload that takes an event-args object, not the CallerMemberName
                // overload declared further down.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Logger)));
            }
        }
        private IModalNavigationService _navigator;
        public IModalNavigationService Navigator
        {
            get
            {
                return _navigator;
            }
            set
            {
                if (Equals(_navigator, value))
                {
                    return;
                }
                _navigator = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Navigator)));
            }
        }

        private IStateManager _stateManager;
        public IStateManager StateManager
        {
            get
            {
                return _stateManager;
            }
            set
            {
                if (Equals(_stateManager, value))
                {
                    return;
                }
                _stateManager = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StateManager)));
            }
        }

        private IDataService _dataService;
        public IDataService DataService
        {
            get
            {
                return _dataService;
            }
            set
            {
                if (Equals(_dataService, value))
                {
                    return;
                }
                _dataService = value;
                // CurrentServiceman, ConfigFile and ActiveModules are read through DataService, so
                // bindings on them are refreshed here before DataService itself is announced.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentServiceman)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConfigFile)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ActiveModules)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataService)));
            }
        }

        private IAPKUserDialogs _dialogs;
        public IAPKUserDialogs UserDialogs
        {
            get
            {
                return _dialogs;
            }
            set
            {
                if (Equals(_dialogs, value))
                {
                    return;
                }
                _dialogs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserDialogs)));
            }
        }

        private IAPKPopupNavigation _popupNavigation;
        public IAPKPopupNavigation PopupNavigation
        {
            get
            {
                return _popupNavigation;
            }
            set
            {
                if (Equals(_popupNavigation, value))
                {
                    return;
                }
                _popupNavigation = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PopupNavigation)));
            }
        }

        /// <summary>
        /// These are read through DataService on every access and nothing is cached. While
        /// DataService is unset, reading any of them throws a NullReferenceException.
        /// </summary>
        protected Medewerker CurrentServiceman => DataService.CurrentEngineer;
        protected ConfigfileV2 ConfigFile => DataService.ConfigFile;
        protected TornevelModules[] ActiveModules => DataService.ActiveModules;

        private IActivityTracker _tracker;

        public IActivityTracker Tracker
        {
            get
            {
                return _tracker;
            }
            set
            {
                if (Equals(_tracker, value))
                {
                    return;
                }
                _tracker = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Tracker)));
            }
        }
        
        private bool _isActive;
        /// <summary>
        /// IsActive reports this private field rather than the base Screen's own activation state,
        /// and Deactivate only clears the field.
        /// </summary>
        public override bool IsActive => _isActive;
        public void Deactivate()
        {
            _isActive = false;
        }

        /// <summary>
        /// ISyncService is resolved from Caliburn's IoC on every read. The result is null when the
        /// service or its UserConfig is null.
        /// </summary>
        public DateTimeOffset? LastSyncDate => IoC.Get<ISyncService>()?.UserConfig?.LastSyncDateTime;

        private bool _showLoader;

        public bool ShowLoader
        {
            get => _showLoader;
            set
            {
                // An unchanged value returns early, so showing an already visible loader raises no
                // notification.
                if (_showLoader == value)
                {
                    return;
                }

                _showLoader = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowLoader)));
            }
        }

        public virtual bool AllowSyncForce { get; }
        /// <summary>
        /// Weak references let a screen list objects for disposal without keeping them alive. Only
        /// targets that are still alive when the screen is disposed get disposed.
        /// </summary>
        public virtual List<WeakReference<IDisposable>> Disposables { get; } = new List<WeakReference<IDisposable>>();
        private bool disposedValue;
        /// <summary>
        /// disposedValue makes this run only once, so a second Dispose call does nothing. With
        /// disposing false, the screen is only marked as disposed and no targets are touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Disposables?.ForEach(ObjWeakReference =>
                    {
                        if (ObjWeakReference.TryGetTarget(out IDisposable target) && target != null)
                        {
                            target.Dispose();
                        }
                    });
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            return base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Hides the loading dialog that PreActivate showed and returns an already completed task.
        /// </summary>
        public Task PostActivate()
        {
            UserDialogs.HideLoading();
            return Task.FromResult(true);
        }

        /// <summary>
        /// The loader shows the localized LOADING text unless the caller passes false. The session
        /// is copied only when a current service order exists: with a null StateManager or no
        /// current order, the previous CurrentServiceOrderSession value is kept rather than
        /// cleared.
        /// </summary>
        public Task PreActivate(bool showLoader = true)
        {
            if (showLoader)
            {
                UserDialogs.ShowLoading(AppResources.LOADING);
            }

            if (StateManager?.CurrentServiceOrder != null)
            {
                CurrentServiceOrderSession = StateManager.CurrentServiceOrder;
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// By default there is nothing to close, so the returned task is already complete; derived
        /// screens override this.
        /// </summary>
        public virtual Task CloseAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Raises the change of the named property (of the calling property when no name is
        /// given) through Caliburn's NotifyOfPropertyChange.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            NotifyOfPropertyChange(propertyName);
        }

        /// <summary>
        /// The same for a property named by a lambda, e.g. OnPropertyChanged(() => Title).
        /// </summary>
        public void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(property);
        }

        private Guid? _currentServiceOrderSession;
        public Guid? CurrentServiceOrderSession
        {
            get
            {
                return _currentServiceOrderSession;
            }
            set
            {
                // For Guid? values, Equals is true when both are null or both hold the same Guid.
                // Re-entering the same service order therefore raises no notification.
                if (Equals(_currentServiceOrderSession, value))
                {
                    return;
                }
                _currentServiceOrderSession = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentServiceOrderSession)));
            }
        }
    }
}
