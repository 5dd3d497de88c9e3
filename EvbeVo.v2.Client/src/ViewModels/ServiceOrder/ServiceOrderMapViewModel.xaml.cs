namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    using EvbeVo.v2.Client.BusinessLogic.Dialogs;
    using EvbeVo.v2.Client.BusinessLogic.Interfaces;
    using EvbeVo.v2.Client.Data;
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using EvbeVo.v2.Client.Domain.Services.Remote.Interfaces;
    using EvbeVo.v2.Client.Extensions.Helper;
    using EvbeVo.v2.Client.Interfaces;
    using EvbeVo.v2.Client.Localization;
    using EvbeVo.v2.Client.ViewModels.BaseViewModels;
    using EvbeVo.v2.Client.ViewModels.Planning;
    using EvbeVo.v2.Client.ViewModels.Static;
    using Acr.UserDialogs;
    using Caliburn.Micro.Xamarin.Forms;
    using DynamicData;
    using Mapsui;
    using Mapsui.Extensions;
    using Mapsui.Layers;
    using Mapsui.Projections;
    using Mapsui.Styles;
    using Mapsui.Tiling;
    using Mapsui.UI.Forms;
    using Mapsui.Widgets;
    using Mapsui.Widgets.ScaleBar;
    using Microsoft.EntityFrameworkCore;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Rg.Plugins.Popup.Extensions;
    using SkiaSharp;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    using xForms = Xamarin.Forms;

    /// <summary>
    ///     Represents the view model for the map view.
    /// </summary>
    /// <seealso cref="BaseViewModel" />
    public partial class ServiceOrderMapViewModel : ServiceOrderListBaseViewModel, IIsSingleton
    {
        /// <summary>
        ///     The map control
        /// </summary>
        private MapView mapControl;

        /// <summary>
        /// The m relation service
        /// </summary>
        private readonly IGenericDataService<Relatie> mRelationService;

        /// <summary>
        /// The m service order service
        /// </summary>
        private readonly IServiceOrderService mServiceOrderService;

        /// <summary>
        /// The m appointment service
        /// </summary>
        private readonly IAppointmentService mAppointmentService;

        /// <summary>
        /// The m remote relation service
        /// </summary>
        private readonly IGenericRemoteDataService<Relatie> mRemoteRelationService;

        /// <summary>
        /// The last selected pin.
        /// </summary>
        private Mapsui.UI.Forms.Pin mLastSelectedPin;

        private ServiceOrderMapItemViewModel currentServiceOrder;

        private bool relatieKaart;

        private Mapsui.Map map;

        private ICommand saveAllLocationsCommand;

        private Mapsui.UI.Forms.Pin selectedPin;

        private Action<Mapsui.UI.Forms.Pin> pinSelectedAction;

        private ServiceOrder showSingleServiceOrder;

        private bool showSaveBmpButton;

        private bool _soLock;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceOrderMapViewModel" /> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="relationService">The relation service.</param>
        /// <param name="contactService">The contact service.</param>
        /// <param name="serviceOrderService">The service order service.</param>
        /// <param name="appointmentService">The appointment service.</param>
        /// <param name="remoteRelationService">The remote relation service.</param>
        /// <param name="workShiftService">The work shift service.</param>
        /// <param name="driveRegistrationService">The drive registration service.</param>
        public ServiceOrderMapViewModel(
        IDevice device,
            IGenericDataService<Relatie> relationService,
            IGenericDataService<ContactPersoon> contactService,
            IServiceOrderService serviceOrderService,
        IAppointmentService appointmentService,
            IGenericRemoteDataService<Relatie> remoteRelationService,
            IWorkShiftService workShiftService,
            IDriveRegistrationService driveRegistrationService)
            : base(device,
        relationService,
        contactService,
                serviceOrderService,
        workShiftService,
                driveRegistrationService)
        {
            this.mRelationService = relationService;
            this.mServiceOrderService = serviceOrderService;
            this.mAppointmentService = appointmentService;
            this.mRemoteRelationService = remoteRelationService;

            // Set commands
            this.SaveAllLocationsCommand = new AsyncCommand(this.SaveAllLocations, null, this.Logger);

            // The cache is keyed by the pin's Tag, so each map item holds at most one pin.
            // AddOrUpdate with a pin for the same item replaces the old one, and the change then
            // arrives in the pipeline as an update. A pin whose Tag is not a
            // ServiceOrderMapItemViewModel would give a null key.
            this.Pins = new SourceCache<Pin, ServiceOrderMapItemViewModel>(p => p.Tag as ServiceOrderMapItemViewModel);

            // A filter is pushed here before the pipeline subscribes. Subject does not replay
            // values, so this one is lost. The show-all filter pushed after Subscribe is the one
            // that takes effect.
            PinFilter.OnNext((b) => { return true; });

            var pc = new PinComparer();

            // This keeps the map control's pin list in step with the filtered cache. Items added
            // before Setup has set mapControl are skipped on add, because of the null-conditional.
            // The remove and update handlers assume mapControl is already set.
            this.Pins.Connect()
                .Filter(x => !(x.Tag is ServiceOrderMapItemViewModel so) || (so.ServiceOrder?.Verwerkt != true && so.ServiceOrder?.ControleVoltooid != true))
                .Filter(PinFilter)
                .AutoRefresh()
                .OnItemAdded(c => this.mapControl?.Pins.Add(c))
                .OnItemRemoved(c =>
                {
                    // Pins are matched by Tag reference through PinComparer, not by pin instance.
                    // This way every pin showing the same item is found, including earlier copies.
                    var indexToRemove = this.mapControl.Pins.FindAllIndexof(c, pc);

                    // Removal runs from the highest index down, so the earlier indexes stay valid
                    // as items shift.
                    for (var i = indexToRemove.Length - 1; i >= 0; i--)
                    {
                        this.mapControl.Pins.RemoveAt(indexToRemove[i]);
                    }
                })
                .OnItemUpdated((c, p) =>
                {
                    // On update, the previous pin (p) is located by its tag and removed. The new
                    // pin (c) is then added, so the map never shows both.
                    var indexToRemove = this.mapControl.Pins.FindAllIndexof(p, pc);

                    for (var i = indexToRemove.Length - 1; i >= 0; i--)
                    {
                        this.mapControl.Pins.RemoveAt(indexToRemove[i]);
                    }

                    this.mapControl.Pins.Add(c);
                })
                .Subscribe();

            // This is the first filter value the subscribed pipeline sees, so all pins pass until
            // the user picks a filter from FilterMenu.
            PinFilter.OnNext((b) => { return true; });

            // Each SelectedPin change runs the selection handling. SelectedPinChanged resets
            // SelectedPin to null in its finally block, which fires this again, and that second
            // run returns early on the null check.
            this.ObservableForProperty(c => c.SelectedPin).Do(c => this.SelectedPinChanged()).Subscribe();
        }

        /// <summary>
        /// Gets or sets the current service order.
        /// </summary>
        /// <value>
        /// The current service order.
        /// </value>
        [Reactive]
        public ServiceOrderMapItemViewModel CurrentServiceOrder
        {
            get { return this.currentServiceOrder; }
            set
            {
                if (object.Equals(this.currentServiceOrder, value))
                {
                    return;
                }

                this.currentServiceOrder = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentServiceOrder)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance toon gegevens van relatie.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [relatie kaart]; otherwise, <c>false</c>.
        /// </value>
        public bool RelatieKaart
        {
            get { return this.relatieKaart; }
            set
            {
                if (this.relatieKaart == value)
                {
                    return;
                }

                this.relatieKaart = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RelatieKaart)));
            }
        }

        /// <summary>
        /// Gets or sets the map.
        /// </summary>
        /// <value>
        /// The map.
        /// </value>
        public Mapsui.Map Map
        {
            get { return this.map; }
            set
            {
                if (object.Equals(this.map, value))
                {
                    return;
                }

                this.map = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Map)));
            }
        }

        /// <summary>
        /// Gets or sets the save all locations command.
        /// </summary>
        /// <value>
        /// The save all locations command.
        /// </value>
        public ICommand SaveAllLocationsCommand
        {
            get { return this.saveAllLocationsCommand; }
            set
            {
                if (object.Equals(this.saveAllLocationsCommand, value))
                {
                    return;
                }

                this.saveAllLocationsCommand = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SaveAllLocationsCommand)));
            }
        }

        /// <summary>
        /// A command to save the current map view
        /// </summary>
        /// <value>The save current view command.</value>
        public ICommand SaveCurrentViewCommand {
            get {
                return new AsyncCommand(this.SaveCurrentView, null, this.Logger);
            }
        }

        /// <summary>
        /// A command to show the filter menu
        /// </summary>
        /// <value>The filter menu command.</value>
        public Command FilterMenuCommand
        {
            get
            {
                return new Command(this.FilterMenu);
            }
        }

        /// <summary>
        /// Gets or sets the selected pin.
        /// </summary>
        /// <value>
        /// The selected pin.
        /// </value>
        [Reactive]
        public Mapsui.UI.Forms.Pin SelectedPin
        {
            get { return this.selectedPin; }
            set
            {
                if (this.selectedPin == value)
                {
                    return;
                }

                this.selectedPin = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedPin)));
            }
        }

        /// <summary>
        /// Gets or sets the pin selected action.
        /// </summary>
        /// <value>The pin selected action.</value>
        public Action<Mapsui.UI.Forms.Pin> PinSelectedAction
        {
            get { return this.pinSelectedAction; }
            set
            {
                if (object.Equals(this.pinSelectedAction, value))
                {
                    return;
                }

                this.pinSelectedAction = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(PinSelectedAction)));
            }
        }

        /// <summary>
        /// Gets the pins.
        /// </summary>
        /// <value>
        /// The pins.
        /// </value>
        public SourceCache<Pin, ServiceOrderMapItemViewModel> Pins { get; }

        /// <summary>
        /// Gets or sets the service order model.
        /// </summary>
        /// <value>
        /// The service order model.
        /// </value>
        public ServiceOrder ShowSingleServiceOrder
        {
            get { return this.showSingleServiceOrder; }
            set
            {
                if (object.Equals(this.showSingleServiceOrder, value))
                {
                    return;
                }

                this.showSingleServiceOrder = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowSingleServiceOrder)));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show save BMP button].
        /// </summary>
        /// <value><c>true</c> if [show save BMP button]; otherwise, <c>false</c>.</value>
        public bool ShowSaveBmpButton
        {
            get { return this.showSaveBmpButton; }
            set
            {
                if (this.showSaveBmpButton == value)
                {
                    return;
                }

                this.showSaveBmpButton = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowSaveBmpButton)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance [allow synchronize force].
        /// </summary>
        /// <value>The overridden value</value>
        public override bool AllowSyncForce
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The overridden value</value>
        public override string Title
        {
            get
            {
                return "Service order map";
            }
        }

        /// <summary>
        /// Method that triggers an asynchronous initialization of this model.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /></returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await this.LoadAsync();
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <returns>a task</returns>
        public async Task InitAsync()
        {
            await this.LoadAsync();
        }

        /// <summary>
        /// Called when [activate asynchronous].
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A <see cref="Task" /> representing any asynchronous operation.
        /// </returns>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (this.CurrentServiceOrder != null)
            {
                this.CurrentServiceOrderChanged(this.CurrentServiceOrder);
            }

            // RelatieKaart switches the screen between customer (relation) pins and service-order
            // pins.
            if (this.RelatieKaart)
            {
                await this.LoadRelaties();
            }
            else
            {
                await this.LoadServiceOrders();
            }

            // Show the Save map background button only when its a single service order, else it will make no sense
            this.ShowSaveBmpButton = this.ShowSingleServiceOrder != null && this.ConfigFile.SaveMapToKeuringsObject.GetValueOrDefault();
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Filters the menu.
        /// </summary>
        public void FilterMenu()
        {
            this.UserDialogs.ActionSheet(new ActionSheetConfig()
            {
                Title = AppResources.FilterMenu,
                Options = new System.Collections.Generic.List<ActionSheetOption>()
                {
                        new ActionSheetOption(AppResources.ServiceOrderMapViewModel__Vandaag, () =>
                {
                    // Each option pushes a new predicate into PinFilter, which replaces the
                    // previous filter for all pins. Pins without a map-item tag are hidden by
                    // every date filter.
                    this.PinFilter.OnNext((b) =>
                    {
                        if (b.Tag is ServiceOrderMapItemViewModel so)
                        {
                            // Only the date part is compared, so a plan date of 14:30 today
                            // matches today. A null Plandatum never matches.
                            var plandateAsDate = so.Plandatum?.Date;

                            var vandaag = DateTime.Now.Date;
                            return plandateAsDate == vandaag;
                        }

                        return false;
                    });
                }),

                        new ActionSheetOption(AppResources.ServiceOrderMapViewModel__Volgende_werkdag, () =>
                {
                    this.PinFilter.OnNext((b) =>
                    {
                        if (b.Tag is ServiceOrderMapItemViewModel so)
                        {   var newDay = DateTime.Now.Date;
            do
            {
                newDay = newDay.AddDays(1);
            }
            while (newDay.DayOfWeek == DayOfWeek.Saturday ||
                   newDay.DayOfWeek == DayOfWeek.Sunday);
                            return so.Plandatum?.Date == newDay;
                        }

                        return false;
                    });
                }),
                new ActionSheetOption(AppResources.ChooseAction, async () =>
                {
                        // The picker allows dates down to one week back, and it starts on today.
                        var result = await this.UserDialogs.DatePromptAsync(new DatePromptConfig() { 
                        MinimumDate = DateTime.Today.AddDays(-7), 
                        SelectedDate = DateTime.Today,
                        
                        OkText = AppResources.OK,

                        });

                        // The predicate captures this date. It is compared against the date part
                        // of Plandatum, so the time of day is ignored.
                        DateTime newDate = result.Value;

                        this.PinFilter.OnNext((b) =>
                    {
                        if (b.Tag is ServiceOrderMapItemViewModel so)
                        {
                            return so.Plandatum?.Date == newDate;
                        }

                        return false;
                    });
                }),
                new ActionSheetOption(AppResources.KoLvWisFilter, () =>
                {
                    // This clears the filter: every pin that passes the processed/completed filter
                    // is shown again.
                    this.PinFilter.OnNext((b) =>
                    {
                        return true;
                    });
                })
                },
                Cancel = new ActionSheetOption(AppResources.CANCEL)
            });
        }

        /// <summary>
        /// Loads the asynchronous.
        /// </summary>
        /// <returns>a task</returns>
        public async Task LoadAsync()
        {
            try
            {
                await this.LoadGeoMap();
            }
            catch (Exception exc)
            {
                this.Logger.WriteError(exc);
            }
        }

        /// <summary>
        /// Loads the active relations around the last known location.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing any asynchronous operation.</returns>
        public async Task LoadRelaties()
        {
            // Nothing happens until Setup has created the map.
            if (this.Map != null)
            {
                var allRelations = new List<Relatie>();

                this.Pins.Clear();

                // The last known location is used, so no fresh GPS fix is awaited. Without any
                // known location, no relations are loaded.
                var loc = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();

                if (loc == null)
                {
                    return;
                }

                var latitude = loc.Latitude;
                var longitude = loc.Longitude;
                // This is a fixed half-size of the search box in radians: 0.00628 rad × 180/π is
                // about 0.36 degrees of latitude.
                var lat = 0.006278449223041909;
                // The longitude half-size is widened by 1/cos(latitude) so the box covers about
                // the same ground distance east-west. At latitude 60, for example,
                // sin(0.00628)/0.5 gives about 0.0126 rad, which is about 0.72 degrees.
                var lon = Math.Asin(Math.Sin(lat) / Math.Cos(Math.PI / 180.0 * latitude));
                var latDegrees = 180.0 / Math.PI * lat;
                var lonDegrees = 180.0 / Math.PI * lon;

                // The bounds are cast to decimal because the query compares them against the
                // decimal Latitude and Longitude of Relatie.
                var latmin = (decimal)(latitude - latDegrees);
                var latmax = (decimal)(latitude + latDegrees);

                var lonmin = (decimal)(longitude - lonDegrees);
                var lonmax = (decimal)(longitude + lonDegrees);

                // The bounds are strict, so a relation lying exactly on an edge is left out. Only
                // active relations are included.
                allRelations.AddRange(await this.mRemoteRelationService.GetAll(x => x.Actief && x.Latitude > latmin && x.Latitude < latmax && x.Longitude > lonmin && x.Longitude < lonmax));

                foreach (var relation in allRelations)
                {
                    var mapItem = new ServiceOrderMapItemViewModel()
                    {
                        Relatie = relation
                    };

                    if (relation.Latitude != null)
                    {
                        if (relation.Longitude != null)
                        {
                            // Relations need both coordinates to get a pin. Those missing either
                            // one are skipped.
                            mapItem.Location = new Mapsui.UI.Forms.Position(Convert.ToDouble(relation.Latitude.Value), Convert.ToDouble(relation.Longitude.Value));

                            // A latitude of exactly 0 is treated as "no location", so such
                            // relations get no pin.
                            if (Math.Abs(mapItem.Location.Latitude) > 0)
                            {
                                Pin pin = new Pin(this.mapControl)
                                {
                                    Position = mapItem.Location,
                                    Label = mapItem.Title,
                                    Tag = mapItem,
                                    Color = xForms.Color.Green,
                                    Scale = 0.5f,
                                };

                                // The title is added as a label style, so the name is drawn on the
                                // map next to the green marker.
                                pin.Feature.Styles.Add(new LabelStyle() { Text = mapItem.Title });
                                // The key is the new map item, and each load creates a new item
                                // per relation; the pins of an earlier load were cleared above.
                                this.Pins.AddOrUpdate(pin);
                            }
                        }
                    }
                }

                this.mapControl.Refresh();
                // The graphics refresh is marshalled to the UI thread, since this method can
                // resume off it after the awaits.
                this.OnUIThread(() =>
                {
                    this.mapControl.RefreshGraphics();
                });

                // The map zooms to the pins only if a layer named "Pins" exists. Otherwise the
                // current view is kept.
                if (this.Map.Layers.Any(q => q.Name == "Pins"))
                {
                    this.mapControl.Map.Navigator.ZoomToBox(this.Map.Layers.FirstOrDefault(q => q.Name == "Pins")?.Extent);
                }
            }
        }

        /// <summary>
        /// Loads a pin per service order: only ShowSingleServiceOrder when it is set, otherwise
        /// the order of every appointment. A relation without coordinates gets its pin at the
        /// default start location, where SaveAllLocations can store it from.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing any asynchronous operation.</returns>
        public async Task LoadServiceOrders()
        {
            // Nothing happens until Setup has created the map.
            if (this.Map == null)
            {
                return;
            }

            var mapItems = new List<ServiceOrderMapItemViewModel>();

            if (this.ShowSingleServiceOrder != null)
            {
                var serviceOrder = this.ShowSingleServiceOrder;
                mapItems.Add(new ServiceOrderMapItemViewModel()
                {
                    ServiceOrder = serviceOrder,
                    Relatie = serviceOrder.Relatie ?? await this.mRelationService.GetAsync(x => x.RelatieId == serviceOrder.RelatieId),
                    Afspraak = serviceOrder.Afspraak,
                    Plandatum = serviceOrder.Afspraak?.DatumVan
                });
            }
            else
            {
                foreach (var afspraak in (await this.mAppointmentService.GetAllInstances()).Where(x => x.ServiceOrder != null))
                {
                    mapItems.Add(new ServiceOrderMapItemViewModel()
                    {
                        ServiceOrder = afspraak.ServiceOrder,
                        Relatie = afspraak.Relatie ?? afspraak.ServiceOrder.Relatie,
                        Afspraak = afspraak,
                        Plandatum = afspraak.DatumVan
                    });
                }
            }

            var objectCounts = await this.mServiceOrderService.GetAmountOfInspectionObjectsForServiceOrders(mapItems.Select(x => x.ServiceOrder.ServiceOrderId).ToList());

            // Each load replaces the pins of the previous one.
            this.Pins.Clear();

            foreach (var mapItem in mapItems)
            {
                mapItem.ObjectCount = objectCounts.FirstOrDefault(x => x.Id.Equals(mapItem.ServiceOrder.ServiceOrderId.ToString(), StringComparison.InvariantCultureIgnoreCase))?.Count ?? 0;

                if (mapItem.Relatie?.Latitude != null && mapItem.Relatie?.Longitude != null)
                {
                    mapItem.Location = new Mapsui.UI.Forms.Position(Convert.ToDouble(mapItem.Relatie.Latitude.Value), Convert.ToDouble(mapItem.Relatie.Longitude.Value));
                }

                Pin pin = new Pin(this.mapControl)
                {
                    Position = mapItem.Location,
                    Label = mapItem.Title,
                    Tag = mapItem,
                    Color = xForms.Color.Red,
                    Scale = 0.5f,
                };

                pin.Feature.Styles.Add(new LabelStyle() { Text = mapItem.Title });
                this.Pins.AddOrUpdate(pin);
            }

            this.mapControl.Refresh();
            this.OnUIThread(() =>
            {
                this.mapControl.RefreshGraphics();
            });
        }

        /// <summary>
        /// Setups the specified map control.
        /// </summary>
        /// <param name="_mapControl">The map control.</param>
        public void Setup(MapView _mapControl)
        {
            this.mapControl = _mapControl;

            // The map must exist before the control is wired. Both LoadRelaties and the pin
            // pipeline go through mapControl and Map.
            this.Map = this.CreateMap();

            this.mapControl.Map = this.Map;
            // Double-tap is switched off on the map control.
            this.mapControl.UseDoubleTap = false;

            // The location marker starts at DefaultStartLocation until LoadGeoMap replaces it with
            // a real fix.
            this.mapControl.MyLocationLayer?.UpdateMyLocation(this.DefaultStartLocation, false);
        }

        /// <summary>
        /// Creates the map.
        /// </summary>
        /// <returns>the newly created map</returns>
        public Mapsui.Map CreateMap()
        {
            // EPSG:3857 is Web Mercator, the projection the predefined tile sources use.
            var map = new Mapsui.Map { CRS = "EPSG:3857" };
            
            // The tile source comes from the config. With MaptileSource unset, the enum's default
            // value is used.
            map.Layers.Add(new Mapsui.Tiling.Layers.TileLayer(BruTile.Predefined.KnownTileSources.Create(this.ConfigFile.MaptileSource.GetValueOrDefault(), userAgent: "TORNEVEL/1.0 (Phone) InApp Mapview"))
            {
                Name = "GroundMap",
            });

            map.Widgets.Add(new ScaleBarWidget(map) { TextAlignment = Alignment.Center, HorizontalAlignment = Mapsui.Widgets.HorizontalAlignment.Center, VerticalAlignment = Mapsui.Widgets.VerticalAlignment.Top });

            // Increase maximum , because a lot of symbols will overlap
            Mapsui.Styles.SymbolStyle.DefaultWidth = 64;
            Mapsui.Styles.SymbolStyle.DefaultHeight = 64;

            return map;
        }

        /// <summary>
        /// Loads the geo map.
        /// </summary>
        /// <returns>a task</returns>
        private async Task LoadGeoMap()
        {
            try
            {
                // The location lookup runs on a background thread and waits at most 5 seconds. Any
                // failure, including a null location, is swallowed so the map still loads without
                // a fix.
                await Task.Run(async () =>
                {
                    try
                    {
                        await Task.Yield();

                        var loc = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.Best, TimeSpan.FromSeconds(5)));

                        this.Map.Layers.OfType<Mapsui.UI.Objects.MyLocationLayer>().FirstOrDefault()?.UpdateMyLocation(new Mapsui.UI.Forms.Position(loc.Latitude, loc.Longitude), false);
                    }
                    catch (Exception)
                    {
                    }
                }).ConfigureAwait(false);

                // After ConfigureAwait(false), this continues on a pool thread.
                if (this.Map.Layers.Any(q => q.Name == "Pins"))
                {
                    this.mapControl.Map.Navigator.ZoomToBox(this.Map.Layers.FirstOrDefault(q => q.Name == "Pins")?.Extent);
                }
            }
            catch (Exception exc)
            {
                this.Logger.WriteError(exc);
            }
        }

        /// <summary>
        /// When the selection changes show the data.
        /// </summary>
        public void SelectedPinChanged()
        {
            try
            {
                if (this.SelectedPin == null)
                {
                    return;
                }

                // If the same item is tapped again while its action sheet is open (_soLock is
                // set), the tap is ignored so a second menu does not stack on top.
                var lastSelectedPinTag = this.mLastSelectedPin?.Tag as ServiceOrderMapItemViewModel;

                if (lastSelectedPinTag != null)
                {
                    if (lastSelectedPinTag.Id == (this.SelectedPin.Tag as ServiceOrderMapItemViewModel)?.Id && this._soLock)
                    {
                        return;
                    }
                }

                this.mLastSelectedPin = this.SelectedPin;

                // The external pin action runs before the relation-map check, so it fires on both
                // map types.
                this.PinSelectedAction?.Invoke(this.SelectedPin);

                // On the relation map, tapping a pin only triggers PinSelectedAction. No action
                // menu is opened.
                if (this.RelatieKaart)
                {
                    return;
                }

                if (this.SelectedPin?.Tag == null)
                {
                    return;
                }

                if (this.SelectedPin.Tag is ServiceOrderMapItemViewModel tag)
                {
                    this.CurrentServiceOrder = tag;
                    this.CurrentServiceOrderChanged(this.CurrentServiceOrder);
                }
            }
            finally
            {
                // Clearing the selection lets the same pin be tapped again, because the setter
                // ignores a value equal to the current one.
                this.SelectedPin = null;
            }
        }

        private bool _initbool = true;

        private readonly ISubject<Func<Pin, bool>> PinFilter = new Subject<Func<Pin, bool>>();

        private readonly Mapsui.UI.Forms.Position DefaultStartLocation = new Mapsui.UI.Forms.Position(51.509597, 3.05593);

        /// <summary>
        /// Currents the service order changed.
        /// </summary>
        /// <param name="item">The item.</param>
        public void CurrentServiceOrderChanged(ServiceOrderMapItemViewModel item)
        {
            // _soLock allows only one action sheet at a time. It is set once no early return is
            // left, and only the sheet's OnCancel or OnAny clears it.
            if (this._soLock)
            {
                return;
            }

            try
            {
                this.UserDialogs.ShowLoading();

                if (this.RelatieKaart)
                {
                    return;
                }

                if (item == null || this.ShowSingleServiceOrder != null)
                {
                    return;
                }

                this._soLock = true;

                var so = item;

                if (so != null)
                {
                    // Relatie is dereferenced without a null check, so every item shown here must
                    // have a Relatie.
                    var name = $"{so.ServiceOrder?.Nummer}: {so.Relatie.Naam}";
                    var date = $": {so.Afspraak?.DatumVan?.ToShortDateString()} {so.Afspraak?.DatumVan?.ToShortTimeString()}";
                    if (so.Afspraak == null)
                    {
                        // With no appointment, the plan-date option shows the fixed text 'Geen' in
                        // place of a date.
                        date = $": 'Geen' ";
                    }

                    // The commands for contact, count and e-mail take no argument here. The
                    // current service order and relation are published on StateManager for them to
                    // use.
                    this.StateManager.CurrentServiceOrder = so.ServiceOrder?.ServiceOrderId;
                    // If the item has no Relatie, the relation id falls back to the service
                    // order's RelatieId.
                    this.StateManager.CurrentRelatie = so.Relatie?.RelatieId ?? so.ServiceOrder?.RelatieId;

                    this.UserDialogs.ActionSheet(
                        new TALNOFENActionSheetConfig()
                        {
                            Title = name,
                            Options = new System.Collections.Generic.List<CustomActionSheetOption>()
                            {
                                new CustomActionSheetOption(AppResources.DetailLabel,                                            
                                            ReactiveCommand.CreateFromTask(() =>
                                            {
                                                return this.OpenDetail(so.ServiceOrder);
                                            }),
                                            "fas-wrench"),

                                new CustomActionSheetOption(AppResources.ContactLabel, Commands.NavigateToContactInfoCommand,"fas-users"),

                                new CustomActionSheetOption(AppResources.CountLabel, Commands.NavigateToServiceOrderCountCommand,"fas-chart-bar"),

                                new CustomActionSheetOption(AppResources.EmailRapportage, Commands.NavigateToSendEmailCommand,"far-envelope"),

                                new CustomActionSheetOption(AppResources.NAVIGATE_TO,
                                            new AsyncCommand(
                                                this.OpenNavigation,
                                                null,
                                                null), "fas-car"),

                                new CustomActionSheetOption(AppResources.CALL_CONTACT,
                                            new AsyncCommand(
                                                this.OpenCallContactList,
                                                null,
                                                null), "fas-phone"),

                                new CustomActionSheetOption(AppResources.PlanDateLabel + date,
                                new Command(() => this.Navigator.For<AddCalendarItemViewModel>()
                                                        .WithParam(x => x.CurrentAfspraak, so.Afspraak)
                                                        .WithParam(x => x.GekoppeldAanServiceOrder, true).Navigate(true)), "fas-calendar-alt"),
                            },

                            OnCancel = new Command(() =>
                            {
                                // Cancelling releases the lock and clears the published ids so
                                // later screens do not act on this order.
                                this._soLock = false;
                                this.StateManager.CurrentServiceOrder = null;
                                this.StateManager.CurrentRelatie = null;
                            }),

                            OnAny = new Command(() =>
                            {
                                this._soLock = false;
                            })
                        });
                }
            }
            catch (Exception exc)
            {
                this.Logger.WriteError(exc);
            }
            finally
            {
                this.UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Saves all locations.
        /// </summary>
        /// <returns>Awaitable task</returns>
        public async Task SaveAllLocations()
        {
            // This only applies to service-order pins. On the relation map the method does
            // nothing.
            if (this.RelatieKaart)
            {
                return;
            }

            foreach (var pin in this.Pins.Items)
            {
                if (pin.Tag is ServiceOrderMapItemViewModel tp)
                {
                    // Only relations without a stored longitude are written. Their pin location is
                    // saved as both coordinates. An item whose location was never set carries the
                    // default position.
                    if (!tp.Relatie.Longitude.HasValue)
                    {
                        tp.Relatie.Longitude = Convert.ToDecimal(tp.Location.Longitude);
                        tp.Relatie.Latitude = Convert.ToDecimal(tp.Location.Latitude);

                        // The relations are updated one by one, in sequence. If one update fails,
                        // the loop stops and the remaining relations keep their missing
                        // coordinates.
                        await this.mRelationService.UpdateAsync(tp.Relatie);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the current view as an image in the volatile state data.
        /// </summary>
        /// <returns>a task</returns>
        public async Task SaveCurrentView()
        {
            try
            {
                var viewport = this.mapControl.Map.Navigator.Viewport;

                using (var bitmap = new SKBitmap(viewport.Width.ToInt32(), viewport.Height.ToInt32()))
                {
                    using (var canvas = new SKCanvas(bitmap))
                    {
                        // The layers are rendered without widgets, so the scale bar does not
                        // appear in the snapshot.
                        this.mapControl.Renderer.Render(canvas, viewport, this.Map.Layers, new List<IWidget>(), null);

                        double maxWidth = 1024;

                        // Calculate scale factor between area and design width
                        double factor = maxWidth / viewport.Width;

                        using (var image = bitmap.Resize(new SKImageInfo((int)maxWidth, (viewport.Height * factor).ToInt32()), SKFilterQuality.Medium))
                        {
                            // Encode to jpg
                            using (var quality = image.PeekPixels().Encode(SKEncodedImageFormat.Jpeg, 100))
                            {
                                // Dictionary Add throws if the key already exists. The catch below
                                // would then log the error and skip PopAsync, so the screen stays
                                // open.
                                this.StateManager.VolatileStateData.Add("SVDMAPVIEW", quality.ToArray());
                            }
                        } 
                    }
                }

                // The screen closes only after the image has been stored.
                await this.Navigator.PopAsync();
            }
            catch (Exception ex)
            {
                this.Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Represents a single item on the map.
        /// </summary>
        public class ServiceOrderMapItemViewModel : INotifyPropertyChanged
        {
            private Relatie relatie;

            private ServiceOrder serviceOrder;

            private Afspraak afspraak;

            private DateTime? plandatum;

            /// <summary>
            /// A new item starts at the same position as DefaultStartLocation until Location is
            /// set.
            /// </summary>
            private Mapsui.UI.Forms.Position location = new Mapsui.UI.Forms.Position(51.509597, 3.05593);

            private int objectCount;

            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Gets the title.
            /// </summary>
            /// <value>The title.</value>
            public string Title
            {
                get
                {
                    // The name is shortened with Limit(10) so map labels stay compact. For
                    // example, 3 objects give "(3) " followed by the shortened name.
                    return string.Format("({0}) {1}", this.ObjectCount, this.Relatie?.Naam?.Limit(10));
                }
            }

            /// <summary>
            /// The relation's name: what the relation search (SearchRelationViewModel.PinSelected)
            /// searches for when a pin of the relation map is tapped.
            /// </summary>
            public override string ToString() => this.Relatie?.Naam;

            /// <summary>
            /// Gets or sets the relation.
            /// </summary>
            /// <value>The relation.</value>
            public Relatie Relatie
            {
                get { return this.relatie; }
                set
                {
                    if (object.Equals(this.relatie, value))
                    {
                        return;
                    }

                    this.relatie = value;
                    // Title depends on Relatie and ObjectCount, so changes to either also raise
                    // Title.
                    this.OnPropertyChanged(nameof(Title));
                    this.OnPropertyChanged(nameof(Relatie));
                }
            }

            /// <summary>
            /// Gets or sets the service order.
            /// </summary>
            /// <value>The service order.</value>
            public ServiceOrder ServiceOrder
            {
                get { return this.serviceOrder; }
                set
                {
                    if (object.Equals(this.serviceOrder, value))
                    {
                        return;
                    }

                    this.serviceOrder = value;
                    this.OnPropertyChanged(nameof(ServiceOrder));
                }
            }

            /// <summary>
            /// Gets or sets the appointment.
            /// </summary>
            /// <value>The appointment.</value>
            public Afspraak Afspraak
            {
                get { return this.afspraak; }
                set
                {
                    if (object.Equals(this.afspraak, value))
                    {
                        return;
                    }

                    this.afspraak = value;
                    this.OnPropertyChanged(nameof(Afspraak));
                }
            }

            /// <summary>
            /// Gets or sets the planned date.
            /// </summary>
            /// <value>The planned date.</value>
            public DateTime? Plandatum
            {
                get { return this.plandatum; }
                set
                {
                    if (Nullable.Equals(this.plandatum, value))
                    {
                        return;
                    }

                    this.plandatum = value;
                    this.OnPropertyChanged(nameof(Plandatum));
                }
            }

            /// <summary>
            /// Gets or sets the location.
            /// </summary>
            /// <value>The location.</value>
            public Mapsui.UI.Forms.Position Location
            {
                get { return this.location; }
                set
                {
                    if (this.location == value)
                    {
                        return;
                    }

                    this.location = value;
                    this.OnPropertyChanged(nameof(Location));
                }
            }

            /// <summary>
            /// Gets or sets the object count.
            /// </summary>
            /// <value>The object count.</value>
            public int ObjectCount
            {
                get { return this.objectCount; }
                set
                {
                    if (this.objectCount == value)
                    {
                        return;
                    }

                    this.objectCount = value;
                    this.OnPropertyChanged(nameof(Title));
                    this.OnPropertyChanged(nameof(ObjectCount));
                }
            }

            /// <summary>
            /// Gets the identifier.
            /// </summary>
            /// <value>The identifier.</value>
            public Guid Id { get; } = Guid.NewGuid();

            /// <summary>
            /// Raises the property changed event.
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            protected void OnPropertyChanged(string propertyName)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Compares pins by their tag.
        /// </summary>
        public class PinComparer : IEqualityComparer<Pin>
        {
            /// <summary>
            /// Determines whether the specified pins have the same tag.
            /// </summary>
            /// <param name="x">The first pin.</param>
            /// <param name="y">The second pin.</param>
            /// <returns><c>true</c> if both pins have the same tag; otherwise, <c>false</c>.</returns>
            public bool Equals(Pin x, Pin y)
            {
                // This compares Tags by reference, so two pins are equal when they show the same
                // map item.
                return x?.Tag == y?.Tag;
            }

            /// <summary>
            /// Returns a hash code for the specified pin.
            /// </summary>
            /// <param name="obj">The pin.</param>
            /// <returns>A hash code for the pin.</returns>
            public int GetHashCode(Pin obj)
            {
                // The hash comes from the pin itself, not from its Tag, so this comparer is
                // consistent with Equals only for comparisons made without hashing.
                return obj.GetHashCode();
            }
        }
    }
}
