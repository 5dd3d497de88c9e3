using System;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.BusinessLogic.Services;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Domain.Services.Remote;
using EvbeVo.v2.Client.Domain.Services.Remote.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels;
using EvbeVo.v2.Client.ViewModels.Article;
using EvbeVo.v2.Client.ViewModels.Contact;
using EvbeVo.v2.Client.ViewModels.Conductors;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.Planning;
using EvbeVo.v2.Client.ViewModels.Project;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation;
using EvbeVo.v2.Client.ViewModels.Shared.Tasks;
using EvbeVo.v2.Client.ViewModels.Timetable;
using EvbeVo.v2.Client.Views.KeuringsResultaat;
using EvbeVo.v2.Client.Views.ServiceOrder;
using ReactiveUI;
using Syncfusion.Licensing;
using Xamarin.Forms;

#if DEBUG
using Xamarin.Forms.Xaml;
#endif

using System.Globalization;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.ViewModels.Documentbeheer;
using Caliburn.Micro;
using Microsoft.Extensions.Caching.Memory;
using Sentry;
using Splat;

// Every XAML file of this assembly is compiled at build time (XamlC).
[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace EvbeVo.v2.Client.Views
{
    public partial class App
    {

        [EvbeVo.v2.Client.Extensions.Annotations.UsedImplicitly]
        private readonly TALNOFENSimpleContainer mContainer;

        private Action azz;
        public Action OnChangeTheme
        {
            get { return azz; }
            set
            {
                if (Equals(azz, value)) return;
                azz = value;
                OnPropertyChanged();
            }
        }


        public App()
        {
            InitializeComponent();
        }


        public App(TALNOFENSimpleContainer container)
        {
            try
            {
                Initialize();

                Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

                InitializeComponent();
                
                mContainer = container;
                mContainer.EnablePropertyInjection = false;
                mContainer.OnChangeTheme = OnChangeTheme;
                InitializaApplication().ConfigureAwait(false);
            }

            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex);
            }

        }

        private async Task InitializaApplication()
        {
            try
            {

                CultureInfo currentCultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

                //Setting current language culture for localized text in the resx files
                AppResources.Culture = currentCultureInfo;
                DependencyService.Get<ILocalize>().SetLocale(currentCultureInfo);

                // Setting current culture info   for version of the app
                CultureInfo.DefaultThreadCurrentCulture = currentCultureInfo;
                CultureInfo.DefaultThreadCurrentUICulture = currentCultureInfo;
                CultureInfo.CurrentCulture = currentCultureInfo;

                RxApp.DefaultExceptionHandler = new TALNOFENRxDefaultExceptionHandler();

                var type = typeof(DependencyService);

                var typesField = type.GetField("DependencyTypes", BindingFlags.NonPublic | BindingFlags.Static);
                var dependencies = type.GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static);

                if (dependencies != null)
                {
                    var dependencyDict = (System.Collections.IDictionary)dependencies.GetValue(null);

                    if (typesField != null)
                    {
                        var types = (System.Collections.Generic.IList<Type>)typesField.GetValue(null);


                        PropertyInfo customRenderer = null;
                        foreach (var depkey in dependencyDict)
                        {
                            var kv = (dynamic)depkey;

                            if (customRenderer == null && kv?.Value != null)
                                customRenderer = kv.Value.GetType().GetProperty("ImplementorType", BindingFlags.Public | BindingFlags.Instance);

                            if (customRenderer != null && kv?.Value != null)
                            {
                                var implementorType = customRenderer.GetValue(kv.Value) as Type;
                                if (implementorType != null)
                                {
                                    mContainer.RegisterInstance(kv.Key,
                                        string.Empty,
                                        Activator.CreateInstance(implementorType));
                                }
                            }
                        }

                        foreach (var type1 in types)
                        {
                            try
                            {
                                var interfaces = type1.GetInterfaces();

                                if (interfaces.Length > 0)
                                {
                                    mContainer.RegisterInstance(interfaces[0], string.Empty,
                                        Activator.CreateInstance(type1));
                                }

                            }
                            catch (Exception)
                            {
                                //Ignore any issues with creating instances or duplicate instances 
                            }

                        }
                    }
                }

                Locator.CurrentMutable.RegisterViewsForViewModels(typeof(App).Assembly);

                mContainer
                    .Instance<IMemoryCache>(new MemoryCache(new MemoryCacheOptions()))
                    .Singleton<IActivityTracker, ActivityTracker>()
                    .Singleton<IAPKLogger, LogHelper>()
                    .Instance<IAPKUserDialogs>(new TALNOFENActionSheet(Acr.UserDialogs.UserDialogs.Instance))
                    .PerRequest<SyncViewModel>()
                    .Singleton<HomeInformationViewModel>()
                    .Singleton<SplashLoadingViewModel>()
                    .Singleton<ConfigurationViewModel>()
                    .Singleton<HomeViewModel>()

                    .Singleton<IStateManager, StateManager>()
                    .Singleton<ISyncService, EvbeVo.v2.Client.BusinessLogic.DataSync.SyncService>()
                    .Singleton<IScanner, Scanner>()
                    .Singleton<INfcReader, NfcReader>()
                    .Singleton<IAPKPopupNavigation, TALNOFENPopupNavigation>()
                    .PerRequest<IPdaSettingsService, PdaSettingsService>()
                    .PerRequest<IPdaConfigService, PdaConfigService>()
                    .PerRequest<ILocalConfigService, LocalConfigService>()
                    .PerRequest<IGenericDataService<AfspraakStatus>, GenericDataService<AfspraakStatus>>()
                    .PerRequest<IGenericDataService<AfspraakActiviteit>, GenericDataService<AfspraakActiviteit>>()
                    .PerRequest<IGenericDataService<AfspraakDatum>, GenericDataService<AfspraakDatum>>()
                    .PerRequest<IGenericDataService<Relatie>, GenericDataService<Relatie>>()
                    .PerRequest<IGenericDataService<EvbeVo.v2.Client.Domain.Entities.KeuringsObject>, GenericDataService<EvbeVo.v2.Client.Domain.Entities.KeuringsObject>>()
                    .PerRequest<IGenericDataService<StamtabelKeuringsObjectKenmerk>,
                            GenericDataService<StamtabelKeuringsObjectKenmerk>>
                        ()
                    .PerRequest<IGenericDataService<EvbeVo.v2.Client.Domain.Entities.ServiceOrder>, GenericDataService<EvbeVo.v2.Client.Domain.Entities.ServiceOrder>>()
                    .PerRequest<IGenericDataService<EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat>, GenericDataService<EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat>>()
                    .PerRequest<IServiceOrderService, ServiceOrderService>()
                    .PerRequest<IInspectionResultService, InspectionResultService>()
                    .PerRequest<IAppointmentService, AppointmentService>()
                    .PerRequest<IEmployeeService, EmployeeService>()
                    .PerRequest<IGenericDataService<PartsRequest>, GenericDataService<PartsRequest>>()
                    .PerRequest<IGenericDataService<WorkShiftActivity>, GenericDataService<WorkShiftActivity>>()
                    .PerRequest<IGenericDataService<WorkshiftBookingType>, GenericDataService<WorkshiftBookingType>>()
                    .PerRequest<IWorkShiftService, WorkShiftService>()
                    .PerRequest<IDriveRegistrationService, DriveRegistrationService>()
                    .PerRequest<IGenericDataService<ServiceOrderKeuringsObjectCategorie>, GenericDataService<ServiceOrderKeuringsObjectCategorie>>()
                    .PerRequest<IPdaRemotzenbeRixServiceClient, OnlinzenbeRixServiceClient>()
                    .PerRequest<IGenericDataService<ContactPersoon>, GenericDataService<ContactPersoon>>()
                    .PerRequest<IGenericDataService<StamtabelKeuringsResultaatWerkzaamheden>,
                            GenericDataService<StamtabelKeuringsResultaatWerkzaamheden>>
                        ()
                    .PerRequest<IGenericDataService<StamtabelArtikelen>, GenericDataService<StamtabelArtikelen>>()
                    .PerRequest<IGenericDataService<StamtabelArtikelGroep>, GenericDataService<StamtabelArtikelGroep>>()
                    .PerRequest<IGenericDataService<ArtikelSamenGesteldProduct>, GenericDataService<ArtikelSamenGesteldProduct>>()
                    .PerRequest<IGenericDataService<PdaInstellingenGebr_device>,
                            GenericDataService<PdaInstellingenGebr_device>>
                        ()
                    .PerRequest<IGenericDataService<DriveRegistration>, GenericDataService<DriveRegistration>>()
                    .PerRequest<IInspectionObjectLocationService, InspectionObjectLocationService>()
                    .PerRequest<IInspectionObjectService, InspectionObjectService>()
                    .PerRequest<IRemoteGpsLogService, RemoteGpsLogService>()
                    .PerRequest<IGenericRemoteDataService<Relatie>, GenericRemoteDataService<Relatie>>()
                    .PerRequest<IPriceAgreementService, PriceAgreementService>()
                    .PerRequest<IGenericDataService<Keuzelijst>, GenericDataService<Keuzelijst>>()
                    .PerRequest<IGenericDataService<KeuringsCheckListExtraHandelingenPerSoortCategorie>, GenericDataService<KeuringsCheckListExtraHandelingenPerSoortCategorie>>()
                    .PerRequest<IInspectionChecklistService, InspectionChecklistService>()
                    .PerRequest<IInspectionResultChecklistService, InspectionResultChecklistService>()
                    .PerRequest<IGenericDataService<KeuringsResultaatCheckList>,
                            GenericDataService<KeuringsResultaatCheckList>>
                        ()
                    .PerRequest<IGenericDataService<KeuringsType>, GenericDataService<KeuringsType>>()
                    .PerRequest<IGenericDataService<KeuringsCheckListAntwoord>,
                            GenericDataService<KeuringsCheckListAntwoord>>
                        ()
                    .PerRequest<IGenericDataService<KeuringsCheckListAntwoordEenheid>,
                            GenericDataService<KeuringsCheckListAntwoordEenheid>>
                        ()
                    .PerRequest<IGenericDataService<ReparatieStatus>, GenericDataService<ReparatieStatus>>()
                    .PerRequest<IAdditionalActionService, AdditionalActionService>()
                    .PerRequest<IGenericDataService<KeuringsCheckListVraag>,
                            GenericDataService<KeuringsCheckListVraag>>
                        ()
                    .PerRequest<IGenericDataService<BomKenmerk>, GenericDataService<BomKenmerk>>()
                    .PerRequest<IGenericDataService<BomItemList>, GenericDataService<BomItemList>>()
                    .PerRequest<IGenericDataService<BomItemListAction>, GenericDataService<BomItemListAction>>()
                    .PerRequest<IGenericDataService<KeuringsCheckListGroep>,
                            GenericDataService<KeuringsCheckListGroep>>
                        ()
                    .PerRequest<IGenericDataService<Licentie>, GenericDataService<Licentie>>()
                    .PerRequest<IChecklistService, ChecklistService>()
                    .PerRequest<IGenericDataService<StamtabelKeuringsResultaatActie>,
                            GenericDataService<StamtabelKeuringsResultaatActie>>
                        ()
                    .PerRequest<IGenericDataService<SubObjectCategorie>, GenericDataService<SubObjectCategorie>>()
                    .PerRequest<IGenericDataService<StamtabelContractPrijs>, GenericDataService<StamtabelContractPrijs>>()
                    .PerRequest<IGenericDataService<StandaardVervangenOnderdeel>,
                            GenericDataService<StandaardVervangenOnderdeel>>
                        ()
                    .PerRequest<IGenericDataService<ValidationRules>, GenericDataService<ValidationRules>>()
                    .PerRequest<IArticleService, ArticleService>()
                    .PerRequest<IBomListActionService, BomListActionService>()
                    .PerRequest<IValidationService, ValidationService>()
                    .PerRequest<IGenericDataService<StamtabelKeuringsResultaatVervolgAktie>,
                            GenericDataService<StamtabelKeuringsResultaatVervolgAktie>>
                        ()
                    .PerRequest<IGenericDataService<KeuringsResultaatVervangenOnderdeel>,
                            GenericDataService<KeuringsResultaatVervangenOnderdeel>>
                        ()
                    .PerRequest<IGenericDataService<StamtabelArtikelPerSoortCategorie>,
                            GenericDataService<StamtabelArtikelPerSoortCategorie>>
                        ()
                    .PerRequest<IProjectService, ProjectService>()
                    .PerRequest<ITaskService, TaskService>()
                    .PerRequest<IGenericDataService<ProjectMain>, GenericDataService<ProjectMain>>()
                    .PerRequest<IGenericDataService<EvbeVo.v2.Client.Domain.Entities.task>, GenericDataService<EvbeVo.v2.Client.Domain.Entities.task>>()

                    .PerRequest<ICustomizationsService, CustomizationsService>()
                    .PerRequest<IGenericDataService<KeuringsCheckListExtraHandelingen>,
                            GenericDataService<KeuringsCheckListExtraHandelingen>>
                        ()
                    .PerRequest<IGenericDataService<AnnotationMaps>, GenericDataService<AnnotationMaps>>()
                    .PerRequest<IGenericDataService<AnnotationIcons>, GenericDataService<AnnotationIcons>>()
                    .PerRequest<IGenericDataService<KeuringsResultaatBevindingen>, GenericDataService<KeuringsResultaatBevindingen>>()
                    .PerRequest<IGenericDataService<Annotations>,
                            GenericDataService<Annotations>>()

                ;

                mContainer

                    .Singleton<IDataService, EvbeVo.v2.Client.BusinessLogic.DataSync.DataService>()
                    .Singleton<IPdaMobileServiceClient, LocalMobileServiceClient>()

                    .Singleton<ServiceOrderListViewModel>()
                    .PerRequest<ServiceOrderViewModel>()
                    .PerRequest<ServiceOrderCountViewModel>()
                    .PerRequest<ServiceOrderMapViewModel>()
                    .PerRequest<ArtikelenViewModel>()
                    .Singleton<ArtikelViewModel>()


                    .PerRequest<CreateArticleViewModel>()
                    .PerRequest<ShoppingCartViewModel>()
                    .Singleton<StockManagementViewModel>()
                    .PerRequest<KeuringsObjectenListViewModel>()
                    .PerRequest<KeuringsObjectBulkCopyViewModel>()
                    .PerRequest<KeuringsObjectViewModel>()
                    .PerRequest<KenmerkViewModel>()
                    .PerRequest<KeuringsObjectKenmerkenConductorViewModel>()
                    .PerRequest<KeuringsObjectLocatieConductorViewModel>()
                    .PerRequest<LayoutAnnotationViewModel>()
                    .PerRequest<AnnotationMapViewModel>()
                    .PerRequest<KeuringsResultaatViewModel>()
                    .PerRequest<KeuringsResultaatListViewModel>()
                    .PerRequest<KeuringsResultaatChecklistViewModel>()
                    .PerRequest<KeuringsResultaatBevindingenViewModel>()
                    .Singleton<KeuringsResultaatChecklistItemViewModel>()
                    .PerRequest<KeuringsResultaatGalleryViewModel>()
                    .PerRequest<ContactInfoViewModel>()
                    .PerRequest<ContactPersonListViewModel>()
                    .PerRequest<ContactpersonViewModel>()
                    .PerRequest<RelatieViewModel>()

                    .Singleton<CalendarViewModel>()
                    .PerRequest<AddCalendarItemViewModel>()
                     .PerRequest<RepeatAppointmentViewModel>()
                    .Singleton<TimetableOverviewViewModel>()
                    .Singleton<DriveRegistrationOverviewViewModel>()
                    .PerRequest<DriveRegistrationEditViewModel>()

                    .PerRequest<DocumentBeheerTreeViewModel>()
                    .PerRequest<SendEmailViewModel>()
                    .PerRequest<OperationsViewModel>()
                    .Singleton<SearchRelationViewModel>()
                    .Singleton<ScanObjectsViewModel>()

                    .PerRequest<LocationTreeViewModel>()
                    .PerRequest<ScannerViewModel>()
                    .PerRequest<PhotoViewerViewModel>()
                    .Singleton<MasterPageItemViewModel>()

                    .PerRequest<ProjectMainViewModel>()
                     .PerRequest<ProjectMainListViewModel>()
                    .PerRequest<ProjectMainAddWorkShiftActivityViewModel>()
                    .PerRequest<TaskListViewModel>()

                    .Singleton<ServiceOrderMapView>()
                    .Singleton<ServiceOrderListView>()
                    .Singleton<KeuringsResultaatChecklistItemView>()
                    ;

                var config = new TypeMappingConfiguration
                {
                    DefaultSubNamespaceForViewModels = "ViewModels",
                    DefaultSubNamespaceForViews = "Views"
                };

                Caliburn.Micro.Xamarin.Forms.ViewLocator.ConfigureTypeMappings(config);
                ViewModelLocator.ConfigureTypeMappings(config);

                RxApp.DefaultExceptionHandler = new ReactiveDefaultExceptionHandler();

                await DisplayRootViewForAsync<HomeViewModel>().ConfigureAwait(false);
            }

            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex);
            }
        }
    }
}
