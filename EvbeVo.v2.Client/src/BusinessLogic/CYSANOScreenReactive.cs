/*
 * Base for ReactiveUI view models that keeps the same service properties, loader flag,
 * weak-reference disposal list and service-order session as the Caliburn screen. It also
 * implements the activation interfaces: it exposes a ViewModelActivator, registers a WhenActivated
 * block in ActivateAsync, and disposes the activator when the screen is disposed. Each service
 * setter compares with object.Equals and raises through ReactiveUI's RaisePropertyChanged
 * extension only when the instance changes. PreActivate and PostActivate call UserDialogs
 * directly, so dialogs must be assigned first.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic
{
    /// <summary>
    /// ReactiveUI twin of CYSANOScreen with the same services and session handling, raising
    /// changes through ReactiveObject.
    /// </summary>
    public abstract class CYSANOScreenReactive : ReactiveObject, IAPK4UScreen, IPreActivate, IPostActivate, IActivatableViewModel
    {
        /// <summary>
        /// Each concrete view model supplies its own title.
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
                // Reassigning the same instance (or null over null) returns early and raises no
                // change.
                if (Equals(_logger, value))
                {
                    return;
                }
                _logger = value;
                this.RaisePropertyChanged(nameof(Logger));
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
                this.RaisePropertyChanged(nameof(Navigator));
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
                this.RaisePropertyChanged(nameof(StateManager));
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
                // The three protected shortcuts below read through DataService, so their bindings
                // are refreshed whenever the service is replaced.
                this.RaisePropertyChanged(nameof(CurrentServiceman));
                this.RaisePropertyChanged(nameof(ConfigFile));
                this.RaisePropertyChanged(nameof(ActiveModules));
                this.RaisePropertyChanged(nameof(DataService));
            }
        }

        /// <summary>
        /// These are evaluated on each access with no caching, and they throw a
        /// NullReferenceException while DataService is null.
        /// </summary>
        protected Medewerker CurrentServiceman => DataService.CurrentEngineer;
        protected ConfigfileV2 ConfigFile => DataService.ConfigFile;
        protected TornevelModules[] ActiveModules => DataService.ActiveModules;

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
                this.RaisePropertyChanged(nameof(UserDialogs));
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
                this.RaisePropertyChanged(nameof(PopupNavigation));
            }
        }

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
                this.RaisePropertyChanged(nameof(Tracker));
            }
        }

        /// <summary>
        /// ISyncService is resolved from Caliburn's IoC on each read. The result is null when the
        /// service or its UserConfig is null.
        /// </summary>
        public DateTimeOffset? LastSyncDate => IoC.Get<ISyncService>()?.UserConfig?.LastSyncDateTime;

        private bool _showLoader;

        /// <summary>
        /// Virtual, so derived view models can replace how the loader flag is stored or raised.
        /// </summary>
        public virtual bool ShowLoader
        {
            get => _showLoader;
            set
            {
                if (_showLoader == value)
                {
                    return;
                }

                _showLoader = value;
                this.RaisePropertyChanged(nameof(ShowLoader));
            }
        }

        public virtual bool AllowSyncForce { get; }
        /// <summary>
        /// Get-only with no initializer, so within this class it stays at false.
        /// </summary>
        public bool IsActive { get; }
        public virtual List<WeakReference<IDisposable>> Disposables { get; } = new List<WeakReference<IDisposable>>();

        #region IDisposable
        public event AsyncEventHandler<ActivationEventArgs> Activated;
        public event EventHandler<DeactivationEventArgs> AttemptingDeactivation;
        public event AsyncEventHandler<DeactivationEventArgs> Deactivated;

        private bool disposedValue;

        /// <summary>
        /// Targets in Disposables are disposed only on the first call with disposing true. The
        /// Activator check sits outside the disposedValue guard, so every call with disposing true
        /// disposes the activator again.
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

            if (disposing)
            {
                Activator?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The runtime is told that finalization is unnecessary once disposal has run.
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// ReactiveUI ties WhenActivated blocks to this activator. Dispose releases it.
        /// </summary>
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public Task PostActivate()
        {
            UserDialogs.HideLoading();
            return Task.FromResult(true);
        }

        /// <summary>
        /// The loader shows the localized LOADING text unless the caller passes false. The session
        /// is overwritten only when StateManager reports a current order; otherwise the previous
        /// value remains.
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

        public virtual Task CloseAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Adapts code that raises with an event-args object by forwarding only its PropertyName to
        /// ReactiveUI's string-based extension method.
        /// </summary>
        public void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }

        public Task ActivateAsync(CancellationToken cancellationToken)
        {
            // Registers an empty activation block with ReactiveUI, then completes at once without
            // awaiting anything.
            this.WhenActivated((CompositeDisposable cleanup) =>
            {
            });
            return Task.FromResult(true);
        }

        /// <summary>
        /// Completes immediately whether or not the screen is being closed; derived view models may
        /// override this.
        /// </summary>
        public virtual Task DeactivateAsync(bool close, CancellationToken cancellationToken) =>
            Task.FromResult(true);

        private Guid? _currentServiceOrderSession;
        public Guid? CurrentServiceOrderSession
        {
            get
            {
                return _currentServiceOrderSession;
            }
            set
            {
                // For Guid? values, Equals is true when both are null or both hold the same Guid,
                // so an unchanged session raises nothing.
                if (Equals(_currentServiceOrderSession, value))
                {
                    return;
                }
                _currentServiceOrderSession = value;
                this.RaisePropertyChanged(nameof(CurrentServiceOrderSession));
            }
        }
    }
}
