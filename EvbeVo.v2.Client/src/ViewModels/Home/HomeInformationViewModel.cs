using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Planning;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using Caliburn.Micro;
using Xamarin.Essentials;
using Command = Xamarin.Forms.Command;
using DependencyService = Xamarin.Forms.DependencyService;
using Extensions = EvbeVo.v2.Client.Extensions.Helper.Extensions;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Globals = EvbeVo.v2.Client.Domain.Services.Helpers.Globals;

namespace EvbeVo.v2.Client.ViewModels.Home
{
    public sealed class HomeInformationViewModel : CYSANOScreen
    {
        private readonly ISyncService mSyncService;
        private readonly IGenericDataService<AfspraakActiviteit> mAppointmentActivityService;
        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mInpsectionObjectCharacteristicService;
        private readonly IDevice mDevice;
        private readonly CompositeDisposable _disposable;

        #region Fields
        private string _currentMobileVersion = "";
        private string _dashboardTitle = "";
        private Command _menuCommand;
        private HomeInformationItemModel _appointmentViewItem;
        private HomeInformationItemModel _todayViewItem;
        private HomeInformationItemModel _workTodayViewItem;
        private HomeInformationItemModel _doneTodayViewItem;
        private BindableCollection<HomeInformationItemModel> _helpItemsCollection = new BindableCollection<HomeInformationItemModel>();
        private bool disposedValue;

        #endregion

        #region Constructors

        public HomeInformationViewModel(ISyncService syncService, IDevice device, IGenericDataService<AfspraakActiviteit> appointmentActivityService, IGenericDataService<StamtabelKeuringsObjectKenmerk> inpsectionObjectCharacteristicService)
        {
            this.mDevice = device;
            this.mSyncService = syncService;
            this.mAppointmentActivityService = appointmentActivityService ?? throw new ArgumentException("appointmentActivityService");
            this.mInpsectionObjectCharacteristicService = inpsectionObjectCharacteristicService ?? throw new ArgumentException("inpsectionObjectCharacteristicService");

            this.MenuCommand = new Command(ShowMenu);
            this._disposable = new CompositeDisposable();
        }

        #endregion

        #region Properties

        public Command MenuCommand
        {
            get => _menuCommand;
            set
            {
                if (Equals(this._menuCommand, value)) return;
                this._menuCommand = value;
                this.OnPropertyChanged();
            }
        }

        public string CurrentMobileVersion
        {
            get => _currentMobileVersion;
            set
            {
                if (string.Equals(this._currentMobileVersion, value, StringComparison.Ordinal)) return;
                this._currentMobileVersion = value;
                this.OnPropertyChanged();
            }
        }

        public string DashboardTitle
        {
            get => _dashboardTitle;
            set
            {
                if (string.Equals(this._dashboardTitle, value, StringComparison.Ordinal)) return;
                this._dashboardTitle = value;
                this.OnPropertyChanged();
            }
        }

        public HomeInformationItemModel AppointmentViewItem
        {
            get => _appointmentViewItem;
            set
            {
                if (Equals(this._appointmentViewItem, value)) return;
                this._appointmentViewItem = value;
                this.OnPropertyChanged();
            }
        }
        public HomeInformationItemModel TodayViewItem
        {
            get => _todayViewItem;
            set
            {
                if (Equals(this._todayViewItem, value)) return;
                this._todayViewItem = value;
                this.OnPropertyChanged();
            }
        }
        public HomeInformationItemModel WorkTodayViewItem
        {
            get => _workTodayViewItem;
            set
            {
                if (Equals(this._workTodayViewItem, value)) return;
                this._workTodayViewItem = value;
                this.OnPropertyChanged();
            }
        }
        public HomeInformationItemModel DoneTodayViewItem
        {
            get => _doneTodayViewItem;
            set
            {
                if (Equals(this._doneTodayViewItem, value)) return;
                this._doneTodayViewItem = value;
                this.OnPropertyChanged();
            }
        }

        public BindableCollection<HomeInformationItemModel> HelpItemsCollection
        {
            get => _helpItemsCollection;
            set
            {
                if (Equals(this._helpItemsCollection, value)) return;
                this._helpItemsCollection = value;
                this.OnPropertyChanged();
            }
        }

        public override string Title => AppResources.HomeInformationViewModel__Home_information;


        #endregion

        /// <summary>
        /// Guarded so repeated Dispose calls release the action sheet subscriptions only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposedValue)
            { 
                return;
            }

            disposedValue = true;
            if (disposing)
            {
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Methods

        /// <summary>
        /// Fills the four tiles one after another, each awaited in turn. If sync is not
        /// initialised, it returns at once and every tile keeps its previous value, or null on
        /// first activation.
        /// </summary>
        private async Task LoadAsync()
        {
            if (!this.mSyncService.IsInitialized)
            {
                return;
            }

            // Yields first so the caller's activation continues before the data queries start.
            await Task.Yield();

            // ConfigureAwait(false) lets the remaining loads resume on a pool thread, so the tile
            // properties can be set and PropertyChanged raised off the UI thread.
            await this.LoadToday().ConfigureAwait(false);
            await this.LoadWorkDescriptionToday().ConfigureAwait(false);
            await this.LoadAppointment().ConfigureAwait(false);
            await this.AmountInspectionsToday().ConfigureAwait(false);
        }

        private async Task LoadAppointment()
        {
            System.Globalization.CultureInfo.CurrentUICulture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            var fromdt = DateTime.Now;
            var to = DateTime.Now.AddDays(14);

            var appointments = await DataService.GetList<Domain.Entities.Afspraak>(x => x.ServiceOrderId == null);

            // Walks backwards from the last original appointment. The clones added by AddRange go
            // past that index and are never visited, so each original is expanded only once.
            for (var index = appointments.Count - 1; index >= 0; index--)
            {
                var item = appointments[index];
                // Each AfspraakDatum row becomes its own clone with that row's dates. The original
                // appointment stays in the list too, and is filtered by its own DatumVan like any
                // clone.
                var occurrences = new List<Domain.Entities.Afspraak>();
                // A failing date lookup is only logged. That appointment then contributes just
                // itself, without extra occurrences.
                try
                {
                    var dates = await DataService.GetList<AfspraakDatum>(o => o.AfspraakId == item.AfspraakId);
                    foreach (var date in dates)
                    {
                        var occurrence = Extensions.Helper.Extensions.Clone(item);
                        occurrence.DatumVan = date.DatumVan;
                        occurrence.DatumTot = date.DatumTot;
                        occurrences.Add(occurrence);
                    }

                    appointments.AddRange(occurrences);
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                }
            }

            // Both bounds are exclusive and measured from the moment of loading. An entry starting
            // exactly now, or exactly 14 days from now, is left out.
            var appointmentChunks = appointments
                .Where(x => x != null && x.DatumVan.HasValue && x.DatumVan > fromdt && x.DatumVan < to)
                .Select(async q =>
                {
                    var activity = await this.mAppointmentActivityService.GetByIdAsync(q.ActiviteitId);
                    var text = Globals.UseThirdLanguage ? activity?.ThirdLanguageDescription : activity?.Omschrijving;

                    return (text, q.DatumVan);
                });

            // Only the 8 earliest starts in the window are listed, one per line.
            var sb = string.Join(Environment.NewLine, (await Task.WhenAll(appointmentChunks)).OrderBy(c => c.DatumVan).Take(8).Select(x =>
            {
                // Under one hour the remaining time is shown in minutes, otherwise in hours. For
                // example, 0.5 h gives "(Over 30 minuten.)" and 2.6 h gives "(Over 3 uur)".
                // Math.Round uses banker's rounding, so 2.5 h shows 2.
                var hours = x.DatumVan.HasValue ? x.DatumVan.Value.Subtract(DateTime.Now).TotalHours : 0d;
                var remaining = hours < 1
                    ? string.Format("(Over {0} minuten.)", Math.Round(x.DatumVan.HasValue ? x.DatumVan.Value.Subtract(DateTime.Now).TotalMinutes : 0d))
                    : string.Format("(Over {0} uur)", Math.Round(hours));

                return "- " + x.text + " " + remaining;
            }));

            AppointmentViewItem = new HomeInformationItemModel(AppResources.HomeInformationViewModel_Agenda, sb, new AsyncCommand(async () => await Navigator.NavigateToViewModelAsync<CalendarViewModel>(parameter: null, animated: true)));
        }

        private async Task LoadWorkDescriptionToday()
        {
            // Open orders are those neither processed nor completed. Only their TypeBon values are
            // fetched, and each distinct value, null included, becomes one line with its count.
            var chunks = await DataService.GetList<Domain.Entities.ServiceOrder, Guid?>(x => x.Verwerkt == false && x.ControleVoltooid == false, q => q.TypeBon);

            // Equal TypeBon values are grouped so each characteristic is looked up once. The
            // lookups then run concurrently through Task.WhenAll.
            var taskChunks = chunks.GroupBy(x => x).Select(async x =>
            {
                var item = await this.mInpsectionObjectCharacteristicService.GetByIdAsync(x.Key);
                var text = Globals.UseThirdLanguage ? item?.ThirdLanguageDescription : item?.Omschrijving;

                return (text, x.Count());
            });

            string sb = string.Join(Environment.NewLine, (await Task.WhenAll(taskChunks)).Select(x => $"- {x.text} {x.Item2}x"));

            this.WorkTodayViewItem = new HomeInformationItemModel(AppResources.HomeInformationViewModel_Werk, sb, new AsyncCommand(async () => await Navigator.NavigateToViewModelAsync<ServiceOrderListViewModel>(parameter: null, animated: true)));
        }

        private async Task LoadToday()
        {
            // Today is matched on calendar day, month and year of DatumVan, not on a time range,
            // so the time of day does not matter.
            var day = DateTime.Now.Day;
            var month = DateTime.Now.Month;
            var year = DateTime.Now.Year;

            var appointments = await DataService.GetList<Domain.Entities.Afspraak>(x => x.DatumVan != null && x.DatumVan.Value.Day == day && x.DatumVan.Value.Month == month && x.DatumVan.Value.Year == year);


            // The DatumVan fallback never applies here, because the query already excludes null
            // DatumVan.
            var appointmentsChucked = appointments.Select(x => new
            {
                x.AfspraakId,
                x.ServiceOrderId,
                DatumVan = x.DatumVan ?? DateTime.Now,
                x.ActiviteitId
            }).OrderBy(x => x.DatumVan).ToArray();

            // Service order ids are looked up in batches of 20, which keeps each query's id list
            // short. Appointments without a service order add nothing here.
            var kenmerkIds = (await Extensions.Helper.Extensions.ProcessInBatchesAsync(appointmentsChucked.Where(x => x.ServiceOrderId.HasValue).Select(x => x.ServiceOrderId.Value), 20, async (b) =>
            {
#if FOREIGN_CODE // another program's: DataService has no GetList(from:, where:) and the store no Bonnen table
                return (await DataService.GetList<Domain.Entities.ServiceOrder>(x => x.TypeBon, q => q.TypeBon == q.TypeBon, from: "Bonnen ", where: @$" WHERE bonSoortId = {(int)BonSoort.Controle} and ControleVoltooid = 0 and Annuleer = 0 and bonId in('{String.Join("','", b)}') and KenmerkId is not null Group by KenmerkId")).Select(x => x.TypeBon).ToList();
#endif
                var ids = b.ToList();
                return await DataService.GetList<Domain.Entities.ServiceOrder, Guid?>(q => ids.Contains(q.ServiceOrderId) && q.ControleVoltooid != true && q.TypeBon != null, x => x.TypeBon);
            }));

            // Counts today's open service orders per characteristic (the order's TypeBon).
            var chunks = kenmerkIds.GroupBy(x => x).Select(async x =>
            {
                var item = await this.mInpsectionObjectCharacteristicService.GetByIdAsync(x.Key);
                var text = Globals.UseThirdLanguage ? item?.ThirdLanguageDescription : item?.Omschrijving;

                return (text, Count: x.Count());
            });

            var appointmentChunks = appointmentsChucked.Select(async x =>
            {
                var item = await this.mAppointmentActivityService.GetByIdAsync(x.ActiviteitId);
                var text = Globals.UseThirdLanguage ? item?.ThirdLanguageDescription : item?.Omschrijving;

                return (text, DatumVan: x.DatumVan.ToShortTimeString());
            });

            string s = Environment.NewLine;
            // The appointment lines come first, then a line break, then the per-characteristic
            // counts. With no appointments the text starts with an empty line.
            var sb = string.Join(s, (await Task.WhenAll(appointmentChunks)).OrderBy(x => x.DatumVan).Select(x => $"- {x.DatumVan} {x.text}"));
            sb += Environment.NewLine;

            s = Environment.NewLine;
            sb += string.Join(s, (await Task.WhenAll(chunks)).Select(x => $"- {x.text} {x.Item2}x"));

            TodayViewItem = new HomeInformationItemModel(string.Format(AppResources.HomeInformationViewModel_Vandaag____0_, CurrentServiceman?.VolledigeNaam), sb, new AsyncCommand(async () => await Navigator.NavigateToViewModelAsync<ServiceOrderListViewModel>(parameter: null, animated: true)));
        }

        private async Task AmountInspectionsToday()
        {
            // Runs on a pool thread because DataService.ExecuteQuery is called synchronously here.
            var sb = await Task.Run(() =>
            {
                var query = @$"
                SELECT
                    {(Globals.UseThirdLanguage ? "IFNULL(km.thirdLanguageDescription, km.omschrijving)" : "km.omschrijving")} AS Categorie,
                    Count(kr.keuringsResultaatId) AS Aantal
                FROM keuringsresultaat kr
                LEFT JOIN keuringsObject ko ON kr.keuringsObjectId = ko.keuringsObjectId
                LEFT JOIN stamtabelKeuringsObjectKenmerk km ON km.kenmerkId = ko.categorieid
                WHERE keurmeesterId = '{CurrentServiceman.MedewerkerId}'
                AND DATE(kr.keuringsdatum, 'unixepoch') = date()
                AND kr.statusId NOT IN (30, 40, 41)
                AND ko.categorieid NOT IN(SELECT subObjectCategorieId FROM subObjectCategorie WHERE subObjectCategorieId IS NOT NULL)
                GROUP BY km.omschrijving ";

                var items = DataService.ExecuteQuery(query);

                var totalAmount = 0;
                StringBuilder sb = new StringBuilder();

                foreach (var item in items)
                {
                    // The count is right-aligned to three characters, so 7 becomes "  7x - …".
                    // Counts of 1000 or more make the line longer.
                    sb.AppendLine($"{item.GetValue("Aantal").ToString().PadLeft(3, ' ')}x - {item.GetValue("Categorie")}");

                    // Convert.ToInt16 throws OverflowException for a count above 32767.
                    totalAmount += Convert.ToInt16(item.GetValue("Aantal"));
                }

                // The total line is appended even when no rows match, giving a total of 0.
                sb.AppendLine(String.Format(AppResources.HomeInformationViewModel_Totaal___0_, totalAmount));

                return sb.ToString();
            });

            DoneTodayViewItem = new HomeInformationItemModel(AppResources.HomeInformationViewModel_Aantal_gecontroleerd_vandaag, sb);
        }

        private void QuitApp()
        {
            UserDialogs.Confirm(new()
            {
                CancelText = AppResources.CANCEL,
                OkText = AppResources.OK,
                Message = AppResources.HomeInformationViewModel__App_afsluiten_,
                OnAction = c =>
                {
                    // The app closes only when the user confirms. Cancel does nothing.
                    if (!c) { return; }
                    IoC.Get<ICloseApplication>().Close();
                }
            });
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            CurrentMobileVersion = AppResources.HomeInformationViewModel_Tornevel___ + VersionTracking.CurrentVersion;
            // Clears any custom title view left on the current page by an earlier screen.
            NavigationPage.SetTitleView(Navigator.CurrentPage, null);
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Data is reloaded on every activation, so returning to this screen refreshes all
            // tiles.
            await LoadAsync().ConfigureAwait(false);
            await base.OnActivateAsync(cancellationToken);
        }

        public void OpenStack()
        {
            // The returned handle is kept in _disposable so an open sheet is dismissed when this
            // view model is disposed.
            _disposable.Add(
                UserDialogs.ActionSheet(new ActionSheetConfig()
                { Options = Navigator.ListStack()?.Select(x => new ActionSheetOption(x.Title.Split('.').Last(), () => Navigator.GoBackToViewModel(x.GetType(), x))).ToList(), Cancel = new ActionSheetOption(AppResources.CANCEL) }));
        }

        public void ShowMenu()
        {
            this.UserDialogs.ActionSheet(new TALNOFENActionSheetConfig()
            {
                Options = new()
                {
                    new CustomActionSheetOption(AppResources.HomeInformationViewModel__Configuratie, new AsyncCommand(async () => await PageOpenGegevenServicemanMobilAsync(), null, this.Logger), "fas-wrench"),
                    new CustomActionSheetOption(AppResources.HomeInformationViewModel__Support_op_afstand, new Command(() => mDevice.LaunchApp("com.teamviewer.quicksupport.market")), "md-settings-remote"),
                    new CustomActionSheetOption(AppResources.HomeInformationViewModel__Online_handleiding, new AsyncCommand(async () => await Launcher.OpenAsync("https://help.manuals.example"), null, this.Logger), "md-help-outline"),
                    new CustomActionSheetOption(AppResources.HomeInformationViewModel__App_afsluiten, new Command(QuitApp), "fas-times"),
                }
            });
        }

        private async Task PageOpenGegevenServicemanMobilAsync()
        {
            // Reuses a configuration page already on the stack instead of pushing a second one.
            var openedPage = this.Navigator.ListStack().FirstOrDefault(x => x.GetType() == typeof(ConfigurationViewModel));
            if (openedPage == null)
            {
                await Navigator.NavigateToViewModelAsync<ConfigurationViewModel>(parameter: null, animated: true);
            }
            else
            {
                await Navigator.GoBackToViewModel(openedPage.GetType(), openedPage);
            }
        }

        #endregion
    }
}
