/*
 * Keeps a cart of KeuringsResultaatVervangenOnderdeel entries and, in AdviesArtikelen mode, a
 * parallel list of PartsRequest items, saving each add, quantity change and delete through
 * IArticleService. AddToShoppingCart does one of two things. If an entry already matches the
 * article and StateManager.CurrentKeuringsResultaat, it raises that entry's quantity. Otherwise it
 * gets new entries from the service, adds them to the collections and saves them. Selecting an
 * entry loads it into the shared ArtikelViewModel and opens that as a popup, whose delete and back
 * commands call back here to delete the entry or save it on close. OnInitializeAsync reads PDA
 * settings that turn on price columns and follow-up action colours, and SetVervolgActieColors
 * needs the list loaded there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Extensions.Annotations;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using Acr.UserDialogs;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using DynamicData;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Article
{
    public class ShoppingCartViewModel : CYSANOScreen
    {
        /// <summary>
        /// Handle of the open delete confirmation dialog, kept so a new delete request can dismiss
        /// the previous dialog and Dispose can close it.
        /// </summary>
        private IDisposable deleteConfirmDisposable;
        /// <summary>
        /// Makes Dispose run its cleanup only on the first call.
        /// </summary>
        private bool _disposed;
        private readonly IPdaSettingsService mPdaSettingService;
        private readonly IArticleService mArticleService;
        private readonly IGenericDataService<Keuzelijst> mKeuzelijstDataService;
        /// <summary>
        /// Title is computed from BasketTitle, so the BasketCount setter raises a change for Title
        /// as well as BasketTitle.
        /// </summary>
        public override string Title => BasketTitle;
        private ObservableCollection<KeuringsResultaatVervangenOnderdeel> mShoppingCart;
        /// <summary>
        /// AddToShoppingCart adds to this list only when AdviesArtikelen is true;
        /// DeleteItemNoMessage and OpenDetail look up requests in it.
        /// </summary>
        private AsyncObservableCollection<PartsRequest> mShoppingCartParts;
        private KeuringsResultaatVervangenOnderdeel mShoppingCartSelectedItem;
        private decimal mBasketCount;
        private bool mShowVervolgActieInCartField;
        private bool mShowVervolgActieInCart2;
        private List<Keuzelijst> mKeuzeLijstItemsField;
        private bool mAdviesArtikelen;
        private string mArticleDescription;
        /// <summary>
        /// One instance is created in the constructor and reused for every entry opened, so
        /// OpenDetail overwrites its Artikel, entry and PartRequest each time.
        /// </summary>
        public ArtikelViewModel ArtikelViewModel { get; }

        public ObservableCollection<KeuringsResultaatVervangenOnderdeel> ShoppingCart
        {
            get { return mShoppingCart; }
            set
            {
                if (Equals(ShoppingCart, value))
                    return;

                mShoppingCart = value;
                NotifyOfPropertyChange(() => ShoppingCart);
            }
        }

        public AsyncObservableCollection<PartsRequest> ShoppingCartParts
        {
            get { return mShoppingCartParts; }
            set
            {
                if (Equals(mShoppingCartParts, value))
                    return;

                mShoppingCartParts = value;
                OnPropertyChanged();
            }
        }

        public KeuringsResultaatVervangenOnderdeel ShoppingCartSelectedItem
        {
            get { return mShoppingCartSelectedItem; }
            set
            {
                if (Equals(mShoppingCartSelectedItem, value))
                    return;

                mShoppingCartSelectedItem = value;
                // OnShoppingCartSelectedItemChanged is async void, so this setter does not wait
                // for the popup; selecting the already selected entry returns at the equality
                // check and opens nothing.
                OnShoppingCartSelectedItemChanged();
                OnPropertyChanged();
            }
        }

        public decimal BasketCount
        {
            get { return mBasketCount; }
            set
            {
                if (decimal.Equals(mBasketCount, value))
                    return;

                mBasketCount = value;
                // BasketTitle and Title are computed properties with no change events of their
                // own, so both are announced here. A count of 3 gives the basket label followed by
                // "(3)".
                OnPropertyChanged(nameof(BasketTitle));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(BasketCount));
            }
        }

        /// <summary>
        /// Set from the configEnableVervolgActieInCart setting in OnInitializeAsync and read by
        /// SetVervolgActieColors; it is separate from ShowVervolgActieInCart below.
        /// </summary>
        public bool mShowVervolgActieInCart
        {
            get { return mShowVervolgActieInCart2; }
            set
            {
                if (mShowVervolgActieInCart2 == value)
                    return;

                mShowVervolgActieInCart2 = value;
                OnPropertyChanged();
            }
        }

        public string BasketTitle => $"{AppResources.BasketLabel} ({BasketCount})";
        public bool ShowVervolgActieInCart
        {
            get { return mShowVervolgActieInCartField; }
            set
            {
                if (mShowVervolgActieInCartField == value)
                    return;

                mShowVervolgActieInCartField = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the active Keuzelijst rows of group 1039 sorted by Sortering; loaded only when the
        /// follow-up action setting is on, and used by SetVervolgActieColors to look up colour
        /// codes.
        /// </summary>
        public List<Keuzelijst> mKeuzeLijstItems
        {
            get { return mKeuzeLijstItemsField; }
            set
            {
                if (Equals(mKeuzeLijstItemsField, value))
                    return;

                mKeuzeLijstItemsField = value;
                OnPropertyChanged();
            }
        }

        public bool AdviesArtikelen
        {
            get { return mAdviesArtikelen; }
            set
            {
                if (mAdviesArtikelen == value)
                    return;

                mAdviesArtikelen = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSupplierArticleNumberInList
        {
            // Read from Xamarin.Essentials Preferences on every get, defaulting to false when the
            // key is absent; no change notification is raised when the stored value changes.
            get { return Preferences.Get("ShowSupplierArticleNumberInArticleList", false); }
        }

        public string ArticleDescription
        {
            get { return mArticleDescription; }
            set
            {
                if (String.Equals(mArticleDescription, value, StringComparison.Ordinal))
                    return;

                mArticleDescription = value;
                NotifyOfPropertyChange(() => ArticleDescription);
            }
        }

        /// <summary>
        /// The default 7 to 0 star ratio gives the description all the width and hides the price
        /// column until OnInitializeAsync turns prices on.
        /// </summary>
        private GridLength mDescriptionWidth = new GridLength(7, GridUnitType.Star);

        public GridLength DescriptionWidth
        {
            get { return mDescriptionWidth; }
            set
            {
                if (Equals(mDescriptionWidth, value))
                    return;

                mDescriptionWidth = value;
                OnPropertyChanged();
            }
        }

        private GridLength mPriceWidth = new GridLength(0, GridUnitType.Star);

        public GridLength PriceWidth
        {
            get { return mPriceWidth; }
            set
            {
                if (Equals(mPriceWidth, value))
                    return;

                mPriceWidth = value;
                OnPropertyChanged();
            }
        }

        private bool _mShowPrices;

        public bool ShowPrices
        {
            get { return _mShowPrices; }
            set
            {
                if (_mShowPrices == value)
                    return;

                _mShowPrices = value;
                OnPropertyChanged();
            }
        }

        public bool UseThirdLanguage => Globals.UseThirdLanguage;

        public Command OnShoppingCartSelectedItemChangedCommand
        {
            // Each get returns a new Command bound to OnShoppingCartSelectedItemChanged.
            get { return new Command(OnShoppingCartSelectedItemChanged); }
        }

        public ShoppingCartViewModel(IPriceAgreementService priceAgreementService, IPdaSettingsService pdaSettingsService, IArticleService articleService, ICustomizationsService customizationsService, IGenericDataService<Keuzelijst> keuzelijstDataService)
        {
              mPdaSettingService = pdaSettingsService;
              mArticleService = articleService;
              mKeuzelijstDataService = keuzelijstDataService;

              // The collection exists from construction, so the add and delete paths can use it
              // before initialization has run.
              ShoppingCart = new ObservableCollection<KeuringsResultaatVervangenOnderdeel>();

            var sContext = SynchronizationContext.Current;
            MainThread.BeginInvokeOnMainThread((() =>
            {
                sContext = SynchronizationContext.Current;
            }));
            ShoppingCartParts = new AsyncObservableCollection<PartsRequest>();
            // The popup only edits entries that already exist, so IsNew is false; its delete
            // routes to the confirmation dialog here and its back command saves the entry and
            // closes the popup.
            ArtikelViewModel = new ArtikelViewModel(priceAgreementService, pdaSettingsService, articleService, customizationsService, keuzelijstDataService, null)
            {
                IsNew = false,
                OnDelete = new Command<KeuringsResultaatVervangenOnderdeel>(DeleteShoppingCartItem),
                GoBack = new AsyncCommand(CloseArticlePopup)
            };
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            var pdaSetting = await mPdaSettingService.GetSetting("configShowPricesInShoppingCart");
            // The setting counts as on only when its Value parses as a boolean true,
            // case-insensitively; a missing setting, null value or text such as "yes" leaves
            // prices off.
            var setting = bool.TryParse(pdaSetting?.Value, out var showSupplierArticleNumberInList) && showSupplierArticleNumberInList;
            if (setting)
            {
                // With 6 and 2 stars the description takes 6/8 = 75% of the shared width and the
                // price column 25%.
                DescriptionWidth = new GridLength(6, GridUnitType.Star);
                PriceWidth = new GridLength(2, GridUnitType.Star);
                ShowPrices = true;
                NotifyOfPropertyChange(nameof(DescriptionWidth));
                NotifyOfPropertyChange(nameof(PriceWidth));
                NotifyOfPropertyChange(nameof(ShowPrices));
            }
            var vervolgActieInCartSetting = await mPdaSettingService.GetSetting("configEnableVervolgActieInCart");
            // Parsed the same way as the price setting: any value other than a parseable true
            // turns follow-up actions off.
            mShowVervolgActieInCart = bool.TryParse(vervolgActieInCartSetting?.Value, out var result) && result;
            if (mShowVervolgActieInCart)
            {
                // Only rows of group 1039 whose NietActief is false or unset are loaded.
                var helpLijstItems = await mKeuzelijstDataService.GetAllAsync(k => (int?)k.GroepId == 1039 && (k.NietActief == false || k.NietActief == null));
                mKeuzeLijstItems = helpLijstItems.OrderBy(x => x.Sortering).ToList();
            }

            // Base initialization runs last, after the layout and follow-up settings have been
            // applied.
            await base.OnInitializeAsync(cancellationToken);
        }

        private async Task OpenPopup()
        {
            await PopupNavigation.NavigateToViewModelAsync(ArtikelViewModel);
        }

        private async Task CloseArticlePopup()
        {
            // Counts are updated on the popup before saving. Advice mode saves the popup's
            // PartRequest, otherwise its entry, and the popup is popped only after the save
            // completes.
            ArtikelViewModel.UpdateCounts();
            if (AdviesArtikelen)
            {
                await mArticleService.UpdatePartsRequest(ArtikelViewModel.PartRequest);
            }
            else
            {
                await mArticleService.UpdateReplacedPart(ArtikelViewModel.KeuringsResultaatVervangenOnderdeel);
            }
            await PopupNavigation.PopAsync(true);
        }

        [UsedImplicitly]
        public async void OnShoppingCartSelectedItemChanged()
        {
            // When the selection is cleared to null, nothing opens.
            if (ShoppingCartSelectedItem != null)
                await OpenDetail(ShoppingCartSelectedItem);
        }

        private void DeleteShoppingCartItem(KeuringsResultaatVervangenOnderdeel item)
        {
            // A previous confirmation dialog is dismissed first, so at most one delete
            // confirmation from this class is open.
            deleteConfirmDisposable?.Dispose();
            deleteConfirmDisposable = UserDialogs.Confirm(new ConfirmConfig
            {
                Message = AppResources.CONFIRM_DELETE,
                OnAction = async b =>
                {
                    // The callback gets true only when the user confirms; on cancel the entry
                    // stays in the cart.
                    if (!b) return;
                    await DeleteItemNoMessage(item);
                }
            });
        }

        private async Task DeleteItemNoMessage(KeuringsResultaatVervangenOnderdeel item)
        {
            // Only entries with an Id are deleted through the service; an entry without one is
            // only removed from the local collection.
            if (item?.Id != null)
            {
                await mArticleService.DeleteReplacedPart(item);
            }
            ShoppingCart.Remove(item);
            if (!AdviesArtikelen) return;
            // In advice mode the first parts request with the same article is deleted as well.
            // Requests are matched by article and by inspection result.
            var adviesPart = ShoppingCartParts.FirstOrDefault(o => o.ArtikelId == item.ArtikelId && (o.KrId ?? Guid.Empty) == item.KeuringsResultaatId);
            // If no matching request exists, only the cart entry is deleted.
            if (adviesPart == null) return;
            await mArticleService.DeletePartsRequest(adviesPart);
            ShoppingCartParts.Remove(adviesPart);
        }

        private async Task OpenDetail(object dataContext)
        {
            // Any data context that is not a KeuringsResultaatVervangenOnderdeel is ignored and no
            // popup opens.
            var krvo = dataContext as KeuringsResultaatVervangenOnderdeel;
            if (krvo != null)
            {
                // The article is fetched by the entry's ArtikelId. The request is the one whose Id
                // equals the entry's VervangenOnderdeelId, or null when none matches.
                ArtikelViewModel.Artikel = await this.mArticleService.GetAsync(x => x.ArtikelId == krvo.ArtikelId);
                ArtikelViewModel.KeuringsResultaatVervangenOnderdeel = krvo;
                ArtikelViewModel.PartRequest = ShoppingCartParts?.FirstOrDefault(o => o.Id == krvo.VervangenOnderdeelId);
                await OpenPopup();
                // UpdateArticle runs after the popup navigation has been awaited, with Artikel,
                // entry and request already set.
                ArtikelViewModel.UpdateArticle();
            }
        }

        /// <summary>
        /// Matches use StateManager.CurrentKeuringsResultaat, or Guid.Empty when none is current.
        /// For example, adding the same article with amount 2 when the matching entry has Aantal 3
        /// leaves it at 5 and saves it, without creating a new entry.
        /// </summary>
        public async Task AddToShoppingCart(StamtabelArtikelen artikelToAdd, decimal amount = 1, decimal discount = 0, decimal? price = null, int? vervolgActieId = null, bool pasteAction = false)
        {
            // First case: a parts request already exists for this article and inspection result.
            // Both the request's ArtAantal and the cart entry's Aantal rise by amount, but only
            // the request is saved.
            if (ShoppingCartParts?.Any(x => x.ArtikelId == artikelToAdd.ArtikelId && x.KrId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)) == true)
            {
                ShoppingCartParts.First(x => x.ArtikelId == artikelToAdd.ArtikelId && x.KrId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)).ArtAantal += amount;
                ShoppingCart.First(x => x.ArtikelId == artikelToAdd.ArtikelId && x.KeuringsResultaatId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)).Aantal += amount;
                await mArticleService.UpdatePartsRequest(ShoppingCartParts.First(x => x.ArtikelId == artikelToAdd.ArtikelId && x.KrId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)));
                return;
            }
            else if (ShoppingCart.Any(x => x.ArtikelId == artikelToAdd.ArtikelId && x.KeuringsResultaatId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)))
            {
                ShoppingCart.First(x =>
                    x.ArtikelId == artikelToAdd.ArtikelId && x.KeuringsResultaatId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)).Aantal += amount;
                await mArticleService.UpdateReplacedPart(ShoppingCart.First(x =>
                    x.ArtikelId == artikelToAdd.ArtikelId && x.KeuringsResultaatId == (StateManager.CurrentKeuringsResultaat ?? Guid.Empty)));
                return;
            }
            else
            {
                // Third case: the service builds new entries from the article, the serviceman's
                // default warehouse and employee id, the current service order and inspection
                // result, amount, discount, price and follow-up action.
                var replacedParts = await mArticleService.GetArticleAsReplacedParts(artikelToAdd, CurrentServiceman.StandaardMagazijnid, StateManager.CurrentServiceOrder ?? Guid.Empty, StateManager.CurrentKeuringsResultaat ?? Guid.Empty, CurrentServiceman.MedewerkerId, amount, discount, price, vervolgActieId);
                ShoppingCart?.AddRange(replacedParts);

                if (AdviesArtikelen)
                {
                    // In advice mode, matching parts requests are built as well, using the current
                    // relation and inspection object.
                    var partRequests = await mArticleService.AddArticleToPartsRequest(artikelToAdd, CurrentServiceman.MedewerkerId,
                        CurrentServiceman.StandaardMagazijnid, StateManager.CurrentServiceOrder ?? Guid.Empty, StateManager.CurrentKeuringsResultaat ?? Guid.Empty, StateManager.CurrentRelatie, StateManager.CurrentKeuringsObject, amount, discount);
                    ShoppingCartParts?.AddRange(partRequests);
                    // Each CreatePartsRequest is awaited in turn before the method returns. A request whose quantity and
                    // article match a replaced part takes that part's VervangenOnderdeelId as its
                    // Id, which ties the two together. OpenDetail depends on this link to find the
                    // request.
                    foreach (var x in partRequests)
                    {
                        // The pairing uses quantity and article only, so the first entry with the
                        // same Aantal and ArtikelId is taken.
                        var krvo = replacedParts.FirstOrDefault(q =>
                            q.Aantal == x.ArtAantal && q.ArtikelId == x.ArtikelId);
                        if (krvo != null)
                        {
                            x.Id = krvo.VervangenOnderdeelId;
                        }
                        await mArticleService.CreatePartsRequest(x);
                    }

                }
                else
                {
                    // These create calls are awaited in turn. The items are already in
                    // ShoppingCart before they are saved.
                    foreach (var x in replacedParts)
                    {
                        await mArticleService.CreateReplacedPart(x);
                    }
                }
            }
            // Only the third case reaches this point; both quantity-increase cases return earlier
            // and skip the colour update and the notifications below.
            SetVervolgActieColors();
            //this is needed otherwise after the first time we add shits, the ui will not update anymore
            Device.BeginInvokeOnMainThread(() =>
            {
                NotifyOfPropertyChange(() => ShoppingCart);
                NotifyOfPropertyChange(() => ShoppingCartParts);
            });
        }

        /// <summary>
        /// Each entry with a VervolgActieId gets the ColorCode of the Keuzelijst row whose LijstId
        /// matches. A missing row or colour code becomes 0, which is passed to Color.FromUint as
        /// the packed colour value. It needs mKeuzeLijstItems, which OnInitializeAsync loads under
        /// the same setting.
        /// </summary>
        public void SetVervolgActieColors()
        {
            if (mShowVervolgActieInCart)
            {
                foreach (var item in ShoppingCart)
                {
                    if (item.VervolgActieId != null)
                    {
                        var color = mKeuzeLijstItems.FirstOrDefault(x => x.LijstId == item.VervolgActieId)?.ColorCode;
                        item.VervolgActieColor = (System.Drawing.Color)Color.FromUint((uint)color.GetValueOrDefault());
                    }
                }
                // The collection instance does not change, so this notification is raised
                // explicitly to make the bound list refresh its colours.
                NotifyOfPropertyChange(() => ShoppingCart);
            }
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true; the base Dispose is always called
        /// once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
            {
                // Clears the cart entries in memory only; nothing is deleted through the service.
                ShoppingCart?.Clear();
                deleteConfirmDisposable?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
