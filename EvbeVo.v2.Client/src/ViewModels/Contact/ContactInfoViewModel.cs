/*
 * Shows one relation's contact info in two RelatieViewModel panes. The control-address pane holds
 * the record loaded by StateManager.CurrentRelatie. The debtor pane holds that record's
 * HoofdRelatieId parent, or the same record when it has no parent. currentPageIndex selects the
 * pane that ContactCommand navigates for, and it decides whether SaveGeoLocation writes
 * coordinates. OnInitializeAsync builds both panes, and they are disposed again on
 * reinitialisation and in Dispose. The control-address record is written back through the relation
 * service on deactivation and after each successful location fix.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvbeVo.v2.Client.Domain.Entities;
using System.Reactive.Disposables;
using System.Threading;
using Acr.UserDialogs;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Extensions;
using Xamarin.Essentials;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.ViewModels.Contact
{
    public class ContactInfoViewModel : CYSANOScreen
    {
        /// <summary>
        /// Used both to load and update records here and as the constructor argument for each child
        /// RelatieViewModel.
        /// </summary>
        private readonly IGenericDataService<Relatie> mRelationService;
        /// <summary>
        /// Holds the handles returned by the alerts SaveGeoLocation shows, so they are released
        /// together when this view model is disposed.
        /// </summary>
        private readonly CompositeDisposable mDisposable;
        /// <summary>
        /// Makes Dispose run once; ThrowIfDisposed reads it to reject use afterwards.
        /// </summary>
        private bool _disposed;
        private RelatieViewModel controleAdresRelatieViewModel;

        private RelatieViewModel debiteurRelatieViewModel;

        public override string Title =>
            string.Format(AppResources.ContactInfoViewModel__ContactInfo____0_, StateManager.CurrentRelatie);

        public RelatieViewModel ControleAdresRelatieViewModel
        {
            get { return controleAdresRelatieViewModel; }
            private set
            {
                // Besides its own change, the setter raises a change for ContactCommand so
                // bindings re-read it and get a fresh Command.
                if (Equals(controleAdresRelatieViewModel, value))
                    return;

                controleAdresRelatieViewModel = value;
                NotifyOfPropertyChange(() => ContactCommand);
                NotifyOfPropertyChange(() => ControleAdresRelatieViewModel);
            }
        }

        public RelatieViewModel DebiteurRelatieViewModel
        {
            get { return debiteurRelatieViewModel; }
            private set
            {
                if (Equals(debiteurRelatieViewModel, value))
                    return;

                debiteurRelatieViewModel = value;
                NotifyOfPropertyChange(() => ContactCommand);
                NotifyOfPropertyChange(() => DebiteurRelatieViewModel);
            }
        }

        private int mCurrentPageIndex;
        /// <summary>
        /// Index of the visible pane: 0 is the control address, 1 is the debtor. Any other value
        /// makes ContactCommand do nothing and makes SaveGeoLocation skip writing coordinates.
        /// </summary>
        public int currentPageIndex
        {
            get { return mCurrentPageIndex; }
            set
            {
                if (mCurrentPageIndex == value)
                    return;

                mCurrentPageIndex = value;

                NotifyOfPropertyChange(() => ContactCommand);
                NotifyOfPropertyChange(() => currentPageIndex);
            }
        }
        /// <summary>
        /// Each read builds a new Command, which is why the pane and index setters raise a change
        /// for this property.
        /// </summary>
        public Command ContactCommand => new Command(NavigateToContactPersonList);

        public ContactInfoViewModel(IGenericDataService<Relatie> relationService)
        {
            // A null service is rejected at construction, so later calls can use mRelationService
            // without a check.
            mRelationService = relationService ??
                               throw new ArgumentException(nameof(relationService));
            mDisposable = new CompositeDisposable();
        }

        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so the children and the composite are not disposed
            // twice.
            if (_disposed) return;

            _disposed = true;

            if (disposing)
            {
                // The child panes and the alert handles are released before the base class
                // disposes.
                ControleAdresRelatieViewModel?.Dispose();
                DebiteurRelatieViewModel?.Dispose();

                mDisposable.Dispose();
                
            }

            base.Dispose(disposing);
        }

        protected virtual void ThrowIfDisposed()
        {
            if (_disposed) throw new ObjectDisposedException(GetType().FullName);
        }

        private void NavigateToContactPersonList()
        {
            // Page 0 passes the control-address relation. Page 1 passes the debtor relation and
            // sets IsDebiteur, so the list and its detail pages run in debtor mode. Both cases
            // require OnInitializeAsync to have set the panes.
            switch (currentPageIndex)
            {
                case 0:
                    Navigator.For<ContactPersonListViewModel>()
                        .WithParam(x => x.CurrentRelatie, ControleAdresRelatieViewModel.CurrentRelatie)
                        .Navigate(true);
                    break;
                case 1:
                    Navigator.For<ContactPersonListViewModel>()
                        .WithParam(x => x.CurrentRelatie, DebiteurRelatieViewModel.CurrentRelatie)
                        .WithParam(x => x.IsDebiteur, true)
                        .Navigate(true);
                    break;
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // On reinitialisation the previous pane is disposed before it is replaced.
            ControleAdresRelatieViewModel?.Dispose();

            ControleAdresRelatieViewModel = new RelatieViewModel(mRelationService);
            // Properties are injected into the new pane before CurrentRelatie is set and Init
            // runs.
            IoC.BuildUp(ControleAdresRelatieViewModel);

            var controleAdresRelatie = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);

            ControleAdresRelatieViewModel.CurrentRelatie = controleAdresRelatie;
            ControleAdresRelatieViewModel.Init();
            DebiteurRelatieViewModel?.Dispose();

            DebiteurRelatieViewModel = new RelatieViewModel(mRelationService);
            IoC.BuildUp(DebiteurRelatieViewModel);

            DebiteurRelatieViewModel.IsDebiteur = true;
            // If HoofdRelatieId is null, both panes show the same record. Otherwise the parent is
            // loaded by that id and the debtor pane shows it.
            DebiteurRelatieViewModel.CurrentRelatie = !controleAdresRelatie.HoofdRelatieId.HasValue
                ? controleAdresRelatie
                : await mRelationService.GetByIdAsync(controleAdresRelatie.HoofdRelatieId);

            DebiteurRelatieViewModel.Init();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Runs on every deactivation, whether or not the screen closes, so the control-address
            // relation is persisted, including any coordinates set by SaveGeoLocation.
            await mRelationService.UpdateAsync(ControleAdresRelatieViewModel.CurrentRelatie);
        }

        public async Task SaveGeoLocation()
        {
            try
            {
                // Asks for the best accuracy and waits at most five seconds for a fix.
                var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(5));
                var location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {
                    // Coordinates are written only while the control-address pane is visible, but
                    // the update below runs on either page.
                    if(currentPageIndex == 0)
                    {
                        this.ControleAdresRelatieViewModel.CurrentRelatie.Longitude = Convert.ToDecimal(location.Longitude);
                        this.ControleAdresRelatieViewModel.CurrentRelatie.Latitude = Convert.ToDecimal(location.Latitude);
                    }

                    await mRelationService.UpdateAsync(this.ControleAdresRelatieViewModel.CurrentRelatie);

                    if (await UserDialogs.ConfirmAsync(AppResources.ContactInfoViewModel_Location_Saved__open_map_))
                    {
                        // Invariant culture keeps a '.' decimal separator whatever the device
                        // locale, so the maps call gets "latitude longitude", e.g. "52.1 5.3".
                        Functions.OpenMaps(location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    mDisposable.Add(UserDialogs.Alert(AppResources.ContactInfoViewModel_Kan_locatie_niet_bepalen_));
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Unsupported, disabled and denied location all show the same alert.
                mDisposable.Add(UserDialogs.Alert(AppResources.ContactInfoViewModel_Lokatiebepaling_niet_actief));
            }
            catch (FeatureNotEnabledException)
            {
                mDisposable.Add(UserDialogs.Alert(AppResources.ContactInfoViewModel_Lokatiebepaling_niet_actief));
            }
            catch (PermissionException)
            {
                mDisposable.Add(UserDialogs.Alert(AppResources.ContactInfoViewModel_Lokatiebepaling_niet_actief));
            }
            catch (Exception ex)
            {
                // Any other failure is logged only, and the user sees no message.
                Logger.WriteError(ex);
            }
        }
    }
}
