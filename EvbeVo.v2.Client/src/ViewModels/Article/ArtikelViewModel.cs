/*
 * Backs the screen for one article line. On activation it reads device settings and permissions,
 * optionally loads a Keuzelijst choice list for the VervolgActie picker, and then builds
 * CurrentArtikel from the catalogue Artikel plus either a PartRequest or a
 * KeuringsResultaatVervangenOnderdeel. Artikel, PartRequest and
 * KeuringsResultaatVervangenOnderdeel must be set before activation, because UpdateArticle and
 * UpdateKVO read them at that point. Edits made on CurrentArtikel are copied back by UpdateCounts
 * or Save, and Save persists them through IArticleService. Add, AddToSub and Delete hand the line
 * to caller-supplied commands and then run GoBack, while a price agreement can be fetched on
 * demand for the current relation.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Shared.Common;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Threading.Tasks;
using EvbeVo.v2.Shared.Common.Models;
using EvbeVo.v2.Shared.Common;
using System.Linq;
using DynamicData;
using Syncfusion.Data.Extensions;
using System.Threading;

namespace EvbeVo.v2.Client.ViewModels.Article
{
    public class ArtikelViewModel : CYSANOScreen
    {
        readonly IPriceAgreementService mPriceAgreementService;
        readonly IPdaSettingsService mPdaSettingsService;
        readonly IArticleService mArticleService;
        public readonly ICustomizationsService CustomizationsService;
        readonly IGenericDataService<Keuzelijst> mKeuzelijstDataService;
        /// <summary>
        /// Holds the picked pair from mKeuzeLijstKeyValueItems. A Key of null means no
        /// VervolgActie, and UpdateCounts writes that Key onto the replaced part.
        /// </summary>
        private KeyValuePair<int?, string> _selectedVervolgActie;

        public KeyValuePair<int?, string> SelectedVervolgActie
        {
            get => _selectedVervolgActie;
            set
            {
                // Compares both Key and Value through the default comparer, so reselecting an
                // equal pair raises no change notification.
                if (EqualityComparer<KeyValuePair<int?, string>>.Default.Equals(_selectedVervolgActie, value)) return;
                _selectedVervolgActie = value;
                OnPropertyChanged(nameof(SelectedVervolgActie));
            }
        }

        /// <summary>
        /// Holds the same pairs as mKeuzeLijstKeyValueItems, boxed as object, to feed the picker
        /// that binds to it.
        /// </summary>
        private ObservableCollection<object> _vervolgAktieList;

        public ObservableCollection<object> VervolgAktieList
        {
            get => _vervolgAktieList;
            set
            {
                if (Equals(_vervolgAktieList, value)) return;
                _vervolgAktieList = value;
                OnPropertyChanged(nameof(VervolgAktieList));
            }
        }

        /// <summary>
        /// Holds (LijstId, Omschrijving) pairs ordered by Snelcode. UpdateKVO searches these pairs
        /// to match the replaced part's VervolgActieId.
        /// </summary>
        private List<KeyValuePair<int?, string>> _mKeuzeLijstKeyValueItems;
        public List<KeyValuePair<int?, string>> mKeuzeLijstKeyValueItems
        {
            get => _mKeuzeLijstKeyValueItems;
            set
            {
                if (Equals(_mKeuzeLijstKeyValueItems, value)) return;
                _mKeuzeLijstKeyValueItems = value;
                OnPropertyChanged(nameof(mKeuzeLijstKeyValueItems));
            }
        }

        /// <summary>
        /// Holds the full Keuzelijst rows, kept so UpdateCounts can look up the ColorCode of the
        /// chosen LijstId.
        /// </summary>
        private List<Keuzelijst> _mKeuzeLijstItems;
        public List<Keuzelijst> mKeuzeLijstItems
        {
            get => _mKeuzeLijstItems;
            set
            {
                if (Equals(_mKeuzeLijstItems, value)) return;
                _mKeuzeLijstItems = value;
                OnPropertyChanged(nameof(mKeuzeLijstItems));
            }
        }

        #region Settings

        private bool _showVervolgActieInCart;
        /// <summary>
        /// Set from the configEnableVervolgActieInCart setting. The picker list is loaded and
        /// UpdateCounts writes the VervolgActie only when this is true.
        /// </summary>
        public bool ShowVervolgActieInCart
        {
            get => _showVervolgActieInCart;
            set
            {
                if (_showVervolgActieInCart == value) return;
                _showVervolgActieInCart = value;
                OnPropertyChanged(nameof(ShowVervolgActieInCart));
            }
        }

        public override string Title => $"{AppResources.Article} - {CurrentArtikel?.Nummer}";

        private bool _disposed;

        private string _priceAgreement;
        public string PriceAgreement
        {
            get => _priceAgreement;
            set
            {
                // The comparison ignores case, so a value that differs only in letter case counts
                // as unchanged and raises no notification.
                if (string.Equals(_priceAgreement, value, StringComparison.OrdinalIgnoreCase)) return;
                _priceAgreement = value;
                // ShowPriceAgreement is computed from this value, so bindings to it must be told
                // to re-read as well.
                OnPropertyChanged(nameof(ShowPriceAgreement));
                OnPropertyChanged(nameof(PriceAgreement));
            }
        }

        private bool _doNotShowPrice;
        public bool DoNotShowPrice
        {
            get => _doNotShowPrice;
            set
            {
                if (_doNotShowPrice == value) return;
                _doNotShowPrice = value;
                // ShowPrice and ShowPriceLabel have no setters of their own, so every input they
                // depend on raises their notifications.
                OnPropertyChanged(nameof(ShowPrice));
                OnPropertyChanged(nameof(ShowPriceLabel));
                OnPropertyChanged(nameof(DoNotShowPrice));
            }
        }

        private bool _doNotShowPriceAgreement;
        public bool DoNotShowPriceAgreement
        {
            get => _doNotShowPriceAgreement;
            set
            {
                if (_doNotShowPriceAgreement == value) return;
                _doNotShowPriceAgreement = value;
                OnPropertyChanged(nameof(DoNotShowPriceAgreement));
            }
        }

        private bool _doNotShowDiscount;
        public bool DoNotShowDiscount
        {
            get => _doNotShowDiscount;
            set
            {
                if (_doNotShowDiscount == value) return;
                _doNotShowDiscount = value;
                OnPropertyChanged(nameof(DoNotShowDiscount));
            }
        }

        /// <summary>
        /// This is always the opposite of ShowPriceLabel. Example: DoNotShowPrice false and
        /// AllowPriceEdit false gives true, while either flag set gives false.
        /// </summary>
        public bool ShowPrice
        {
            get
            {
                if (DoNotShowPrice)
                    return false;
                if (AllowPriceEdit)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// This is true whenever ShowPrice is false. Example: DoNotShowPrice false with
        /// AllowPriceEdit true gives ShowPrice false and ShowPriceLabel true.
        /// </summary>
        public bool ShowPriceLabel
        {
            get
            {
                if (DoNotShowPrice) return true;
                if (AllowPriceEdit)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This is false for null, empty or whitespace-only text. GetPriceAgreementAsync fills the
        /// text, so it stays false until that fetch succeeds.
        /// </summary>
        public bool ShowPriceAgreement => !string.IsNullOrWhiteSpace(PriceAgreement);

        private bool _isLoadingPriceAgreement;
        /// <summary>
        /// Raised for the whole duration of GetPriceAgreementAsync and cleared in its finally
        /// block, including when the fetch fails.
        /// </summary>
        public bool IsLoadingPriceAgreement
        {
            get => _isLoadingPriceAgreement;
            set
            {
                if (_isLoadingPriceAgreement == value) return;
                _isLoadingPriceAgreement = value;
                OnPropertyChanged(nameof(IsLoadingPriceAgreement));
            }
        }

        private bool _showDiscount;
        /// <summary>
        /// First set in OnActivateAsync as the negation of DoNotShowDiscount. When the discount is
        /// not hidden, UpdateArticle may then override it from the configDiscountAbility setting.
        /// </summary>
        public bool ShowDiscount
        {
            get => _showDiscount;
            set
            {
                if (_showDiscount == value) return;
                _showDiscount = value;
                OnPropertyChanged(nameof(ShowDiscount));
            }
        }

        private bool _allowPriceEdit;
        public bool AllowPriceEdit
        {
            get => _allowPriceEdit;
            set
            {
                if (_allowPriceEdit == value) return;
                _allowPriceEdit = value;
                OnPropertyChanged(nameof(ShowPrice));
                OnPropertyChanged(nameof(ShowPriceLabel));
                OnPropertyChanged(nameof(AllowPriceEdit));
            }
        }

        /// <summary>
        /// Holds the configDiscountAbility setting loaded on activation. UpdateArticle parses its
        /// Value, so it must be loaded before that call.
        /// </summary>
        private PdaInstellingen _mDiscountSetting;
        private PdaInstellingen mDiscountSetting
        {
            get => _mDiscountSetting;
            set
            {
                if (Equals(_mDiscountSetting, value)) return;
                _mDiscountSetting = value;
                OnPropertyChanged(nameof(mDiscountSetting));
            }
        }

        #endregion
        private StamtabelArtikelen _artikel;
        public StamtabelArtikelen Artikel
        {
            get => _artikel;
            set
            {
                if (Equals(_artikel, value)) return;
                _artikel = value;
                OnPropertyChanged(nameof(Artikel));
            }
        }

        private Artikel _currentArtikel;
        /// <summary>
        /// Title embeds the article number, so it is re-notified here. The Add commands are
        /// re-notified so bindings fetch fresh Command instances.
        /// </summary>
        public Artikel CurrentArtikel
        {
            get => _currentArtikel;
            set
            {
                if (Equals(_currentArtikel, value)) return;
                _currentArtikel = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(AddToSubCommand));
                OnPropertyChanged(nameof(CurrentArtikel));
            }
        }

        private KeuringsResultaatVervangenOnderdeel _keuringsResultaatVervangenOnderdeel;
        public KeuringsResultaatVervangenOnderdeel KeuringsResultaatVervangenOnderdeel
        {
            get => _keuringsResultaatVervangenOnderdeel;
            set
            {
                if (Equals(_keuringsResultaatVervangenOnderdeel, value)) return;
                _keuringsResultaatVervangenOnderdeel = value;
                OnPropertyChanged(nameof(DeleteCommand));
                OnPropertyChanged(nameof(KeuringsResultaatVervangenOnderdeel));
            }
        }

        private PartsRequest _partRequest;
        public PartsRequest PartRequest
        {
            get => _partRequest;
            set
            {
                if (Equals(_partRequest, value)) return;
                _partRequest = value;
                OnPropertyChanged(nameof(PartRequest));
            }
        }

        private bool _isNew;
        public bool IsNew
        {
            get => _isNew;
            set
            {
                if (_isNew == value) return;
                _isNew = value;
                OnPropertyChanged(nameof(IsNew));
            }
        }

        /// <summary>
        /// Invoked by Delete with the current replaced part. If it is left null, Delete still goes
        /// back and shows the toast.
        /// </summary>
        public Command<KeuringsResultaatVervangenOnderdeel> OnDelete;

        #region Add

        private Command<Artikel> _onAdd;
        public Command<Artikel> OnAdd
        {
            get => _onAdd;
            set
            {
                if (Equals(_onAdd, value)) return;
                _onAdd = value;
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(OnAdd));
            }
        }

        private Command<Artikel> _onAddToSub;
        public Command<Artikel> OnAddToSub
        {
            get => _onAddToSub;
            set
            {
                if (Equals(_onAddToSub, value)) return;
                _onAddToSub = value;
                OnPropertyChanged(nameof(AddToSubCommand));
                OnPropertyChanged(nameof(OnAddToSub));
            }
        }

        private ICommand _goBack;
        public ICommand GoBack
        {
            get => _goBack;
            set
            {
                if (Equals(_goBack, value)) return;
                _goBack = value;
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(AddToSubCommand));
                OnPropertyChanged(nameof(DeleteCommand));
                OnPropertyChanged(nameof(CancelCommand));
                OnPropertyChanged(nameof(GoBack));
            }
        }

        /// <summary>
        /// Each read creates a new Command, which is why setters raise AddCommand's change and
        /// bound controls pick up a fresh instance.
        /// </summary>
        public Command AddCommand => new Command(Add);

        public Command AddToSubCommand => new Command(AddToSub);

        #endregion
        public Command DeleteCommand => new Command(Delete);

        public Command CancelCommand => new Command(Cancel);

        #region Commands
        
        /// <summary>
        /// AsyncCommand wraps Save, so the awaited update runs before GoBack without blocking the
        /// UI thread.
        /// </summary>
        public ICommand SaveCommand => new AsyncCommand(Save);
        
        public ICommand PriceAgreementCommand => new AsyncCommand(GetPriceAgreementAsync);

        #endregion

        public ArtikelViewModel(IPriceAgreementService priceAgreementService,
            IPdaSettingsService pdaSettingsService,
            IArticleService articleService,
            ICustomizationsService customizationsService,
            IGenericDataService<Keuzelijst> keuzelijstDataService,
            global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder subServiceOrder = null)
        {
            mPriceAgreementService = priceAgreementService;
            mPdaSettingsService = pdaSettingsService;
            mArticleService = articleService;
            CustomizationsService = customizationsService;
            // keuzelijstDataService is the only dependency checked for null here. The other
            // services are dereferenced later, during activation.
            mKeuzelijstDataService = keuzelijstDataService ?? throw new ArgumentNullException(nameof(keuzelijstDataService));
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Loaded first, because UpdateArticle at the end of this method reads it to decide
            // ShowDiscount.
            mDiscountSetting = await mPdaSettingsService.GetSetting("configDiscountAbility");
            // Each flag is the AllowedToAccess result for its permission, taken over a fresh
            // GetPdaPermissionsModels(false) call per permission.
            DoNotShowPrice = mPdaSettingsService.AllowedToAccess(
                await DataService.GetPdaPermissionsModels(false), PdaPermissionsEnum.StandardPrice);
            DoNotShowPriceAgreement = mPdaSettingsService.AllowedToAccess(
                await DataService.GetPdaPermissionsModels(false), PdaPermissionsEnum.AgreementPrice);
            DoNotShowDiscount = mPdaSettingsService.AllowedToAccess(
                await DataService.GetPdaPermissionsModels(false), PdaPermissionsEnum.Discount);

            var priceAbility = await mPdaSettingsService.GetSetting("configPriceAbility");
            // A missing setting, a null Value or text that is not a bool gives false. Only "true"
            // in any letter case enables price editing.
            AllowPriceEdit = bool.TryParse(priceAbility?.Value, out var priceAb) && priceAb;

            ShowDiscount = !DoNotShowDiscount;

            var vervolgActie = await mPdaSettingsService.GetSetting("configEnableVervolgActieInCart");
            ShowVervolgActieInCart = bool.TryParse(vervolgActie?.Value, out var enableVervolgActie) && enableVervolgActie;
            if (ShowVervolgActieInCart)
            {
                // Keeps rows in group 1039 whose NietActief is false or unset, so rows marked
                // inactive are left out of the picker.
                var list = await mKeuzelijstDataService.GetAllAsync(k =>
                    k.GroepId == 1039 && (k.NietActief == false || k.NietActief == null));
                mKeuzeLijstItems = list;
                // Casting LijstId.Value expects every loaded row to have a LijstId, because
                // reading Value on a null throws. The order follows Snelcode, not LijstId.
                mKeuzeLijstKeyValueItems = mKeuzeLijstItems
                    .OrderBy(x => x.Snelcode).Select(o => new KeyValuePair<int?, string>((int)o.LijstId.Value, o.Omschrijving))
                    .ToList();
                VervolgAktieList = new ObservableCollection<object>();
                VervolgAktieList.AddRange(mKeuzeLijstKeyValueItems.Select(b=>b as object).ToObservableCollection());
                // Runs after the pairs are built, because it searches mKeuzeLijstKeyValueItems for
                // the replaced part's VervolgActieId.
                UpdateKVO();
            }

            // Runs after every setting is read, so the discount visibility and the Artikel values
            // reflect this activation.
            UpdateArticle();

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Chooses the initial picker selection from the replaced part, when one is set.
        /// </summary>
        private void UpdateKVO()
        {
            // When no pair matches VervolgActieId, FirstOrDefault returns default, with both Key
            // and Value null. This differs from the (null, "") pair used when there is no replaced
            // part.
            if(KeuringsResultaatVervangenOnderdeel != null)
                SelectedVervolgActie = mKeuzeLijstKeyValueItems.FirstOrDefault(x =>
                x.Key == KeuringsResultaatVervangenOnderdeel.VervolgActieId);
            else
            {
                SelectedVervolgActie = new KeyValuePair<int?, string>(null,"");
            }
        }

        public void UpdateArticle()
        {
            // Nothing is built without a catalogue Artikel, so CurrentArtikel keeps its previous
            // value.
            if (Artikel == null) return;
            
            if (!DoNotShowDiscount)
            {
                // A missing or unparsable discount setting shows the discount, while "False" hides
                // it. The setting is not consulted at all when the discount permission flag
                // already hides it.
                ShowDiscount = bool.TryParse(mDiscountSetting?.Value, out var discountAllowed) ? discountAllowed : true;
            }
            
            if (PartRequest != null)
            {
                // A parts request takes its quantity and discount from PartRequest, with quantity
                // 1 when ArtAantal is null, and takes the catalogue price, with 0 when Verkoop is
                // null. IsPartRequest routes Save and UpdateCounts to the PartRequest path.
                CurrentArtikel = new Artikel
                {
                    Aantal = PartRequest?.ArtAantal ?? 1,
                    Omschrijving = Globals.UseThirdLanguage ? Artikel.ThirdLanguageDescription : Artikel.Omschrijving,
                    Nummer = Artikel.Nummer,
                    Korting = PartRequest?.Korting,
                    Verkoopprijs = Artikel.Verkoop ?? 0,
                    IsPartRequest = true,
                    ArtikelnummerFabrikant = Artikel.ArtikelnummerFabrikant
                };
            }
            else
            {
                // A replaced part keeps its own stored price and quantity when present, and falls
                // back to the catalogue price and to quantity 1. Example: Verkoopprijs null and
                // Verkoop 10 gives a price of 10.
                CurrentArtikel = new Artikel
                {
                    Aantal = KeuringsResultaatVervangenOnderdeel?.Aantal ?? 1,
                    Omschrijving =
                        Globals.UseThirdLanguage ? Artikel.ThirdLanguageDescription : Artikel.Omschrijving,
                    Nummer = Artikel.Nummer,
                    Korting = KeuringsResultaatVervangenOnderdeel?.Kortingspercentage,
                    Verkoopprijs = KeuringsResultaatVervangenOnderdeel?.Verkoopprijs ?? Artikel.Verkoop,
                    ArtikelnummerFabrikant = Artikel.ArtikelnummerFabrikant
                };
            }
        }

        /// <summary>
        /// Copies the edited CurrentArtikel back onto the source objects. A new line is skipped,
        /// because its data leaves through OnAdd instead.
        /// </summary>
        public void UpdateCounts()
        {
            if (IsNew) return;
            
            // On this path both PartRequest and KeuringsResultaatVervangenOnderdeel must be set,
            // because both receive the quantity and the discount. The price is not copied here.
            if(CurrentArtikel.IsPartRequest)
            {
                PartRequest.ArtAantal = CurrentArtikel.Aantal;
                PartRequest.Korting = CurrentArtikel.Korting;
                KeuringsResultaatVervangenOnderdeel.Aantal = CurrentArtikel.Aantal;
                KeuringsResultaatVervangenOnderdeel.Kortingspercentage = CurrentArtikel.Korting;
            }
            else
            {
                KeuringsResultaatVervangenOnderdeel.Aantal = CurrentArtikel.Aantal;
                KeuringsResultaatVervangenOnderdeel.Kortingspercentage = CurrentArtikel.Korting;
                KeuringsResultaatVervangenOnderdeel.Verkoopprijs = CurrentArtikel.Verkoopprijs;
            }

            // Stores the picked LijstId and mirrors that row's ColorCode as a color. A null id, or
            // an id with no matching row, gives a ColorCode of 0.
            if (ShowVervolgActieInCart)
            {
                KeuringsResultaatVervangenOnderdeel.VervolgActieId = SelectedVervolgActie.Key;
                var color = 0;
                if (KeuringsResultaatVervangenOnderdeel?.VervolgActieId != null)
                    color = mKeuzeLijstItems.FirstOrDefault(x =>
                        x.LijstId == KeuringsResultaatVervangenOnderdeel.VervolgActieId)?.ColorCode ?? 0;
                // The code passes through Xamarin.Forms.Color.FromUint and is then converted to
                // System.Drawing.Color, so the stored value is read as a packed unsigned color.
                KeuringsResultaatVervangenOnderdeel.VervolgActieColor = (System.Drawing.Color)Xamarin.Forms.Color.FromUint((uint)color);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls reach the base implementation only once.
            if (_disposed) return;

            _disposed = true;
            base.Dispose(disposing);
        }

        public void Delete()
        {
            // Hands the part to the owner before navigating away, so OnDelete runs while this view
            // model is still current.
            OnDelete?.Execute(KeuringsResultaatVervangenOnderdeel);
            GoBack?.Execute(null);

            UserDialogs.Toast("Verwijderd");
        }

        public async Task Save()
        {
            // The parts request gets the edited quantity and discount copied onto it before it is
            // sent. The replaced-part path first copies the edits through UpdateCounts.
            if (CurrentArtikel.IsPartRequest)
            {
                PartRequest.ArtAantal = CurrentArtikel.Aantal;
                PartRequest.Korting = CurrentArtikel.Korting;
                await mArticleService.UpdatePartsRequest(PartRequest);
            }
            else
            {
                UpdateCounts();
                await mArticleService.UpdateReplacedPart(KeuringsResultaatVervangenOnderdeel);
            }
            // Reached only when the awaited update did not throw, so a failed save leaves the user
            // on this screen.
            GoBack?.Execute(null);
        }

        public void Add()
        {
            // The caller-supplied command receives CurrentArtikel as edited here. Without OnAdd
            // the screen still closes and reports the item as added.
            OnAdd?.Execute(CurrentArtikel);
            GoBack?.Execute(null);

            UserDialogs.Toast(AppResources.ADDED_ITEM);
        }

        public void AddToSub()
        {
            // This works the same as Add, but routes the article through OnAddToSub.
            OnAddToSub?.Execute(CurrentArtikel);
            GoBack?.Execute(null);

            UserDialogs.Toast(AppResources.ADDED_ITEM);
        }

        public void Cancel()
        {
            GoBack?.Execute(null);
        }

        /// <summary>
        /// Haalt de prijsafspraak uit de database van web OW indien deze beschikbaar is.
        /// Controleert of de toestel of dealer nog steeds in staat is om een call te plaatsen.
        /// </summary>
        public async Task GetPriceAgreementAsync()
        {
            // Without a current relation, the method returns silently without showing a dialog or
            // the loading state.
            if (!StateManager.CurrentRelatie.HasValue) return;
            var relationId = StateManager.CurrentRelatie.Value;

            // Only full internet access counts here. Any other NetworkAccess value shows the
            // unavailable-connection alert and makes no request.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.AlertAsync(AppResources.ConnectionUnavailable);
                return;
            }

            IsLoadingPriceAgreement = true;

            try
            {
                // The request carries the current quantity, article number and discount, with a
                // missing discount sent as 0.
                var countModel = new GenericCountModel
                {
                    Amount = CurrentArtikel.Aantal,
                    ArticleNumber = CurrentArtikel.Nummer,
                    Discount = CurrentArtikel.Korting ?? 0.0M
                };

                // Only the first agreement returned is used.
                var agreement = (await mPriceAgreementService.GetPriceAgreementsFromApi(countModel, relationId))
                    .FirstOrDefault();

                // Formats the agreement as AppResources.Valuta, a space, then the price. Setting
                // it also makes ShowPriceAgreement true.
                PriceAgreement = $"{AppResources.Valuta} {agreement.Price}";
            }
            catch (UnauthorizedAccessException)
            {
                // An expired token shows its own alert and is not logged, unlike the general
                // failure below.
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
                return;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                await UserDialogs.AlertAsync(AppResources.FailedFetchPriceAgreement);
                return;
            }
            finally
            {
                // Runs on every path after the flag was set, including both early returns from the
                // catch blocks, so the loading indicator is always cleared.
                IsLoadingPriceAgreement = false;
            }
        }
    }
}
