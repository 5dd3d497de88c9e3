/*
 * Drives an article picker for a service order or inspection. It loads visible article groups and
 * articles, filters them by typed, scanned or group input, and hosts a shopping cart view model
 * conducted with this screen. Initialization, search and group selection share ArticleRefreshLock,
 * so a filter request that arrives during a list load is dropped, not queued. Tapping an article
 * opens a popup whose callbacks add to the cart or a sub order. Copy and paste move cart contents
 * through the state manager's volatile data, and closing warns when used materials exceed the
 * order's mandate amount.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Shared;
using Caliburn.Micro;
using DynamicData;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using PropertyChangingEventArgs = System.ComponentModel.PropertyChangingEventArgs;
using PropertyChangingEventHandler = System.ComponentModel.PropertyChangingEventHandler;
using EvbeVo.v2.Client.ViewModels.Generic;

namespace EvbeVo.v2.Client.ViewModels.Article
{
	public class ArtikelenViewModel : CYSANOScreen, IReactiveObject, INotifyPropertyChanged, INotifyPropertyChanging, IEnableLogger, IArtikelenViewModel
	{
		/// <summary>
		/// Not null-checked in the constructor, unlike the services, yet read unguarded in
		/// OnActivateAsync.
		/// </summary>
		private readonly IScanner mScanner;
		private readonly IServiceOrderService mServiceOrderService;
		private readonly IArticleService mArticleService;
		private readonly IPriceAgreementService mPriceAgreementService;
		/// <summary>
		/// Handed to the cart view model and to each article popup; the separate mPdaSettingService
		/// below is read only for the vervolgactie setting during initialization.
		/// </summary>
		private readonly IPdaSettingsService mPdaSettingsService;
		private readonly IGenericDataService<StamtabelArtikelGroep> mArticleGroupService;
		private readonly IGenericDataService<Keuzelijst> mKeuzelijstDataService;
		private readonly ICustomizationsService mCustomizationsService;
		private readonly IPdaSettingsService mPdaSettingService;
		public event PropertyChangingEventHandler? PropertyChanging;
		/// <summary>
		/// Expression-bodied, so every read builds a new Command; the same holds for the copy and
		/// paste commands, while SearchCommand is built once in the constructor.
		/// </summary>
		public Command ScanCommand => new Command(Scan);
		public ICommand SearchCommand { get; }
		/// <summary>
		/// CurrentShoppingCartViewModel and AdviesArtikelen raise a change for this name so
		/// bindings read a fresh command after either changes.
		/// </summary>
		public ICommand CopyArticlesCommand => new Command(CopyArticles);
		public ICommand PasteArticlesCommand => new AsyncCommand(PasteArticles);

		private ArticleGroupModel mSelectedGroup;
		public ArticleGroupModel SelectedGroup
		{
			get => mSelectedGroup;
			set
			{
				if (Equals(mSelectedGroup, value)) return;
				mSelectedGroup = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedGroup)));
			}
		}

		private ObservableCollection<ArticleModel> mArtikelen = new();
		public ObservableCollection<ArticleModel> Artikelen
		{
			get => mArtikelen;
			set
			{
				if (Equals(mArtikelen, value)) return;
				mArtikelen = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Artikelen)));
			}
		}

		private ObservableCollection<ArticleGroupModel> mGroepen = new();
		public ObservableCollection<ArticleGroupModel> Groepen
		{
			get => mGroepen;
			set
			{
				if (Equals(mGroepen, value)) return;
				mGroepen = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Groepen)));
			}
		}

		private List<KeuringsResultaatVervangenOnderdeel> mPreAddedShoppingCartItems;
		public List<KeuringsResultaatVervangenOnderdeel> PreAddedShoppingCartItems
		{
			get => mPreAddedShoppingCartItems;
			set
			{
				if (Equals(mPreAddedShoppingCartItems, value)) return;
				mPreAddedShoppingCartItems = value;
				// Runs before the change notification, so listeners see the items already appended
				// to the cart.
				OnPreAddedShoppingCartItemsChanged();
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(PreAddedShoppingCartItems)));
			}
		}

		private List<PartsRequest> mPreAddedShoppingCartPartsItems;
		public List<PartsRequest> PreAddedShoppingCartPartsItems
		{
			get => mPreAddedShoppingCartPartsItems;
			set
			{
				if (Equals(mPreAddedShoppingCartPartsItems, value)) return;
				mPreAddedShoppingCartPartsItems = value;
				OnPreAddedShoppingCartPartsItemsChanged();
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(PreAddedShoppingCartPartsItems)));
			}
		}

        private ArticleModel mArtikelSelectedItem;
		public ArticleModel ArtikelSelectedItem
		{
			get => mArtikelSelectedItem;
			set
			{
				if (Equals(mArtikelSelectedItem, value)) return;
				mArtikelSelectedItem = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ArtikelSelectedItem)));
			}
		}

        private string mCurrentFilter;
		public string CurrentFilter
		{
			get => mCurrentFilter;
			set
			{
				if (string.Equals(mCurrentFilter, value, StringComparison.Ordinal)) return;
				mCurrentFilter = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentFilter)));
			}
		}

        private string mFormTitle;
		public string FormTitle
		{
			get => mFormTitle;
			set
			{
				if (string.Equals(mFormTitle, value, StringComparison.Ordinal)) return;
				mFormTitle = value;
				// Title is computed from FormTitle, so both names are raised for the title to
				// refresh in the view.
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(FormTitle)));
			}
		}

		public override string Title => FormTitle;

        private bool mArticleRefreshLock;
		/// <summary>
		/// True while a list load runs; OnTimerOnElapsed returns at once while it is set, and each
		/// loader clears it when done.
		/// </summary>
		public bool ArticleRefreshLock
		{
			get => mArticleRefreshLock;
			set
			{
				if (mArticleRefreshLock == value) return;
				// RaiseAndSetIfChanged works through the IReactiveObject members at the end of the
				// class, which route to Caliburn's NotifyOfPropertyChange.
				this.RaiseAndSetIfChanged(ref mArticleRefreshLock, value);
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ArticleRefreshLock)));
			}
		}

		/// <summary>
		/// Read from device preferences on every get, defaulting to false when the key was never
		/// stored.
		/// </summary>
		public bool ShowSupplierArticleNumberInList => Preferences.Get("ShowSupplierArticleNumberInArticleList", false);

        private bool mShoppingCartVisible;
		public bool ShoppingCartVisible
		{
			get => mShoppingCartVisible;
			set
			{
				if (mShoppingCartVisible == value) return;
				mShoppingCartVisible = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ShoppingCartVisible)));
			}
		}

        private ShoppingCartViewModel mCurrentShoppingCartViewModel;
		public ShoppingCartViewModel CurrentShoppingCartViewModel
		{
			get => mCurrentShoppingCartViewModel;
			private set
			{
				if (Equals(mCurrentShoppingCartViewModel, value)) return;
				mCurrentShoppingCartViewModel = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CopyArticlesCommand)));
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentShoppingCartViewModel)));
			}
		}

		/// <summary>
		/// Base article predicate; it matches nothing until a caller assigns one, and it is used
		/// whenever no search text or group narrows the list.
		/// </summary>
		private Expression<Func<StamtabelArtikelen, bool>> mDataExpression = q => false;
		public Expression<Func<StamtabelArtikelen, bool>> DataExpression
		{
			get => mDataExpression;
			set
			{
				if (Equals(mDataExpression, value)) return;
				mDataExpression = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(DataExpression)));
			}
		}

		private bool mAdviesArtikelen;
		public bool AdviesArtikelen
		{
			get => mAdviesArtikelen;
			set
			{
				if (mAdviesArtikelen == value) return;
				mAdviesArtikelen = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CopyArticlesCommand)));
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AdviesArtikelen)));
			}
		}

		private int mCurrentPageIndex = 0;
		public int CurrentPageIndex
		{
			get => mCurrentPageIndex;
			set
			{
				if (mCurrentPageIndex == value) return;
				mCurrentPageIndex = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentPageIndex)));
			}
		}

		/// <summary>
		/// Supplies the order that the article popup's OnAddToSub callback writes to, by its
		/// ServiceOrderId and RelatieId.
		/// </summary>
		private Domain.Entities.ServiceOrder mSubServiceOrder;
		public Domain.Entities.ServiceOrder SubServiceOrder
		{
			get => mSubServiceOrder;
			set
			{
				if (Equals(mSubServiceOrder, value)) return;
				mSubServiceOrder = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SubServiceOrder)));
			}
		}

		/// <summary>
		/// Navigates first and then fills the popup's view model, so Artikel, IsNew and the
		/// callbacks are set on an instance already on the popup stack; UpdateArticle runs last,
		/// after Artikel is set.
		/// </summary>
		private async Task OpenPopup(ArticleModel artikel)
		{
			if (artikel?.Article == null)
            {
                return;
            }

			var artikelViewModel = new ArtikelViewModel(mPriceAgreementService, mPdaSettingsService, mArticleService, mCustomizationsService, mKeuzelijstDataService, SubServiceOrder);
			await PopupNavigation.NavigateToViewModelAsync<ArtikelViewModel>(artikelViewModel);

			artikelViewModel.Artikel = artikel.Article;
			artikelViewModel.IsNew = true;

			artikelViewModel.OnAdd = new Command<Artikel>(async sender =>
			{
				// A null sender falls back to quantity 1 and discount 0; the chosen vervolgactie
				// key comes from the popup itself.
				await CurrentShoppingCartViewModel.AddToShoppingCart(artikel.Article, sender?.Aantal ?? 1, sender?.Korting ?? 0, sender?.Verkoopprijs, artikelViewModel.SelectedVervolgActie.Key);
			});

			artikelViewModel.OnAddToSub = new Command<Artikel>(async sender =>
			{
				// Bypasses the local cart and writes through the article service, using the
				// current serviceman's default warehouse and id.
				await mArticleService.AddArticleToSubOrderShoppingCart(artikel.Article, SubServiceOrder.ServiceOrderId, this.CurrentServiceman.StandaardMagazijnid, this.CurrentServiceman.MedewerkerId, sender?.Aantal ?? 1, sender?.Korting ?? 0, sender?.Verkoopprijs, this.SubServiceOrder.RelatieId);
			});

			artikelViewModel.GoBack = new AsyncCommand(async () =>
			{
				// UpdateCounts runs before the pop, while the popup's view model is still on
				// screen.
				artikelViewModel.UpdateCounts();
				await PopupNavigation.PopAsync();
			});

			artikelViewModel.UpdateArticle();
		}

		/// <summary>
		/// Appends rather than replaces. OnInitializeAsync clears ShoppingCart and replaces
		/// ShoppingCartParts, so items assigned here before it runs do not remain; nothing is added
		/// when no cart view model exists.
		/// </summary>
		public void OnPreAddedShoppingCartItemsChanged()
		{
			if (PreAddedShoppingCartItems != null)
            {
                CurrentShoppingCartViewModel?.ShoppingCart?.AddRange(PreAddedShoppingCartItems);
			}
		}

        public void OnPreAddedShoppingCartPartsItemsChanged()
        {
            if (PreAddedShoppingCartPartsItems != null)
            {
                CurrentShoppingCartViewModel?.ShoppingCartParts?.AddRange(PreAddedShoppingCartPartsItems);
            }
        }

		public async Task ArticleTapped()
        {
	        if (ArtikelSelectedItem == null)
	        {
		        return;
	        }
	        // Kept in a local so the popup opens for the item selected at tap time, even if the
	        // selection changes during the await.
	        var artikel = ArtikelSelectedItem;
	        await OpenPopup(artikel);
        }

		private bool mIsDisposed = default;
		/// <summary>
		/// Every service except the scanner is required and throws on null. The cart view model is
		/// built from the same services, gets its remaining members from IoC.BuildUp, and
		/// ConductWith ties its activation and closing to this screen.
		/// </summary>
		public ArtikelenViewModel(IScanner scanner, IServiceOrderService serviceOrderService, IArticleService articleService, IPriceAgreementService priceAgreementService, IPdaSettingsService pdaSettingsService, IGenericDataService<StamtabelArtikelGroep> articleGroupService, ICustomizationsService customizationsService, IGenericDataService<Keuzelijst> keuzelijstDataService, IPdaSettingsService pdaSettingService)
		{
			mServiceOrderService = serviceOrderService ?? throw new ArgumentException(nameof(serviceOrderService));
			mArticleService = articleService ?? throw new ArgumentException(nameof(articleService));
			mPriceAgreementService = priceAgreementService ?? throw new ArgumentException(nameof(priceAgreementService));
			mPdaSettingsService = pdaSettingsService ?? throw new ArgumentException(nameof(pdaSettingsService));
            mArticleGroupService = articleGroupService ?? throw new ArgumentNullException(nameof(articleGroupService));
            mCustomizationsService = customizationsService ?? throw new ArgumentNullException(nameof(customizationsService));
            mKeuzelijstDataService = keuzelijstDataService ?? throw new ArgumentNullException(nameof(keuzelijstDataService));
            mPdaSettingService = pdaSettingService ?? throw new ArgumentNullException(nameof(pdaSettingService));

			mScanner = scanner;

			this.CurrentShoppingCartViewModel = new ShoppingCartViewModel(priceAgreementService, pdaSettingsService, articleService, customizationsService, keuzelijstDataService);
			IoC.BuildUp(CurrentShoppingCartViewModel);
			CurrentShoppingCartViewModel.ConductWith(this);
			// CurrentFilter is read when the command runs, not when it is created, so it searches
			// with whatever key presses have built up.
			this.SearchCommand = ReactiveCommand.CreateFromTask(c => OnTimerOnElapsed(this.CurrentFilter));
		}

		protected sealed override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			try
			{
				// Stops a screen that was disposed before initialization ran from touching the
				// cleared cart view model.
				if (mIsDisposed)
				{
					return;
				}

				//Lock the refresh while the articles are loaded
				this.ArticleRefreshLock = true;

				// Runs before the cart check, so the title is set even if that check later closes
				// the screen.
				FormTitle = AdviesArtikelen ? AppResources.ArtikelenViewModel_Advies_artikelen : AppResources.ArticlesLabel;
				
                Expression<Func<StamtabelArtikelGroep, string>> selectGroupOmschrijvingExpression;
                // The group list is sorted by the description field matching the active language;
                // only groups with Tonen set are loaded.
                if (Globals.UseThirdLanguage != true)
                {
                    selectGroupOmschrijvingExpression = x => x.Omschrijving;
                }
                else
                {
                    selectGroupOmschrijvingExpression = x => x.ThirdLanguageDescription;
                }
				
				DataExpression ??= q => false;
				// Narrows the caller's predicate to articles flagged Tonen through AndAll, so
				// later unfiltered reloads in search and group selection use this combined
				// predicate.
				DataExpression = DataExpression.AndAll(x => x.Tonen);

                // The rest of this method resumes on the calling thread, which owns the bound collections.
                var groepen = await mArticleGroupService.GetAllOrderByAsync(selectGroupOmschrijvingExpression, x => x.Tonen== true);
				Groepen.AddRange(groepen.Select(x => new ArticleGroupModel(x)));

				this.Artikelen.Clear();

                Expression<Func<StamtabelArtikelen, string>> selectArticleOmschrijvingExpression;
                if (Globals.UseThirdLanguage != true)
                {
                    selectArticleOmschrijvingExpression = x => x.Omschrijving;
                }
                else
                {
                    selectArticleOmschrijvingExpression = x => x.ThirdLanguageDescription;
                }

				var articles = await mArticleService.GetAllOrderByAsync(selectArticleOmschrijvingExpression, DataExpression);
                // The service sorts by description, but the list shown is re-sorted by article
                // number, the same order every reload uses.
                Artikelen.AddRange(articles.Select(q => new ArticleModel(q)).OrderBy(x => x.Article.Nummer));

				//Check if the shoppingcart model is loaded correctly
				if (CurrentShoppingCartViewModel?.ShoppingCart == null)
				{
					// Without a cart the screen is left, and ArticleRefreshLock stays set because
					// the return skips the line that clears it.
					UserDialogs.Alert(AppResources.ErrorLoadingShoppingBasket);
					await Navigator.PopAsync();
					return;
				}

				//Replaced parts is only for service order
				List<KeuringsResultaatVervangenOnderdeel> replacedParts;
				//Parts request is only for advice articles
				List<PartsRequest> partRequests;

				//When AdviesArtikelen is false we need all the replaced parts from the current inspection or service order
				//When AdviesArtikelen is true we need the parts from the shopping cart of the current inspection or service order
				if (AdviesArtikelen == false)
				{
					// In this mode no parts requests exist, so an empty list keeps the later Count
					// checks and the ShoppingCartParts assignment free of null.
					replacedParts = await mArticleService.GetReplacedPartsByInspectionIdOrServiceOrderId(StateManager.CurrentKeuringsResultaat, StateManager.CurrentServiceOrder);
					partRequests = new List<PartsRequest>();
				}
				else
				{
					var result = await mArticleService.GetPartsRequestForShoppingCartByInspectionIdOrServiceOrderId(StateManager.CurrentKeuringsResultaat, StateManager.CurrentServiceOrder);
					replacedParts = result.Item1;
					partRequests = result.Item2;
				}

				//Switch to the cart tab when advice parts are present, or when a service order without inspection already has replaced parts
				if ((AdviesArtikelen == true && partRequests.Count> 0) || (StateManager.CurrentKeuringsResultaat == null && replacedParts.Count > 0))
				{
					this.CurrentPageIndex = 2;
				}

                //Get the vervolgactiecode if the setting is true. Get the colorcode from the vervolgactie and convert it to a Xamarin color than a System.Drawing Color
                if (bool.TryParse((await mPdaSettingService.GetSetting("configEnableVervolgActieInCart"))?.Value, out bool mEnableActiePicker) && mEnableActiePicker == true)
                {
                    // Only active choice-list entries (NietActief false or null) in that group are
                    // loaded, once, and matched by LijstId for every part.
                    var actiePickerItems = await mKeuzelijstDataService.GetAllAsync(k => k.GroepId == 1039 && (k.NietActief == false || k.NietActief == null));

                    foreach (var item in replacedParts)
                    {
                        if(item.VervolgActieId == null)
                        {
                            continue;

                        }
                        var actie = actiePickerItems.FirstOrDefault(x => x.LijstId == item.VervolgActieId);
                        // The stored code is read as ARGB through Xamarin's FromUint; a missing
                        // entry or code gives 0, a fully transparent color.
                        item.VervolgActieColor = (System.Drawing.Color)Xamarin.Forms.Color.FromUint((uint)(actie?.ColorCode ?? 0));
                    }
                }

				CurrentShoppingCartViewModel.ShoppingCart.Clear();
				// Clear then AddRange keeps the same collection instance that the cart view is
				// bound to, while ShoppingCartParts gets a new collection.
				CurrentShoppingCartViewModel.ShoppingCart.AddRange(replacedParts);

				CurrentShoppingCartViewModel.ShoppingCartParts = new AsyncObservableCollection<PartsRequest>(partRequests);

				if (StateManager.CurrentKeuringsResultaat is null)
				{
					// With no current inspection the sale is standalone and a suffix is appended
					// to the title set at the start.
					this.FormTitle += AppResources.ArtikelenViewModel__losse_verkoop;
				}

				CurrentShoppingCartViewModel.AdviesArtikelen = AdviesArtikelen;
				// Raised explicitly because the cart was filled in place and the cart view model
				// itself did not change.
				CurrentShoppingCartViewModel.NotifyOfPropertyChange(() => CurrentShoppingCartViewModel.ShoppingCart);
				this.NotifyOfPropertyChange(() => this.CurrentShoppingCartViewModel);

				// Cleared only on the successful path; when an exception reaches the catch, the
				// lock stays set and later searches return early.
				this.ArticleRefreshLock = false;

				await base.OnInitializeAsync(cancellationToken);
			}
			catch (Exception e)
			{
				Logger.WriteError(e);
			}
		}

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			// Devices with SDK scanning receive whole scan results; others receive key presses
			// that build up the search text one piece at a time.
			if (mScanner.SdkScannerSupported)
			{
				var scan = mScanner.ScanObservable?.Subscribe(async scanResult =>
				{
					await OnScanResult(scanResult);
				});

				// Only a weak reference to the subscription is kept, and each activation
				// subscribes again. When the observable is null, the stored target is null.
				Disposables.Add(new WeakReference<IDisposable>(scan));
			}
			else
			{
				var subscription = mScanner.KeyPressObservable?.Subscribe(OnKeyPress);

				Disposables.Add(new WeakReference<IDisposable>(subscription));
			}

			await base.OnActivateAsync(cancellationToken);
		}

		/// <summary>
		/// Appends each press to the filter without searching; SearchCommand runs the search. For
		/// example presses "A" then "B" leave CurrentFilter as "AB".
		/// </summary>
		private void OnKeyPress(string input)
		{
			//Filter out the empty string
			if (string.IsNullOrWhiteSpace(input))
			{
				return;
			}

			//Filter out the null char
			//This char seemed to crash the application, and it wasn't needed in the Search filter so it is filtered out;
			if (input == "\0")
			{
				return;
			}

			CurrentFilter += input;
		}

		/// <summary>
		/// Opens a camera scanner popup and subscribes to its results only after navigation
		/// completes; errors are logged and rethrown.
		/// </summary>
		public async void Scan()
		{
            try
            {
                var model = new ScannerViewModel();
                await PopupNavigation.NavigateToViewModelAsync<ScannerViewModel>(model);

                model.ScanObservable.Subscribe(async scan =>
                {
                    await OnScanResult(scan);
                });
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
                throw;
            }
		}

        private async Task OnScanResult(string input)
        {
            //Filter out the empty string
            if (string.IsNullOrWhiteSpace(input))
            {
                return;
            }

            // A repeat of the current filter only closes open popups such as the scanner, without
            // searching again. The comparison is ordinal against the trimmed input.
            if (CurrentFilter?.Equals(input.Trim()) == true )
            {
                if (PopupNavigation.PopupStack.Count > 0)
                {
                    await PopupNavigation.PopAllAsync(false);
                }
                return;
            }

            CurrentFilter = input.Trim();

            // Nothing in this method runs after the search, and the search puts its own list
            // updates on the main thread.
            await OnTimerOnElapsed(CurrentFilter).ConfigureAwait(false);
        }

		/// <summary>
		/// The mandate check only warns: closing is allowed in every case.
		/// </summary>
		public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken)
		{
			await CheckAgainstMandateAmount();
			return true;
		}

		private async Task OnTimerOnElapsed(string filter)
		{
			// The filter is lowered once, and each field below is lowered before Contains, making
			// the match case-insensitive. For example "AB12" becomes "ab12" and matches number
			// "XAB123".
			var filterToLower = filter?.ToLower();
			// A request arriving during another load is discarded; a key press typed meanwhile is
			// only searched when the command runs again.
			if (this.ArticleRefreshLock)
			{
				return;
			}

			try
			{
				this.ArticleRefreshLock = true;
				Expression<Func<StamtabelArtikelen, string>> selectOmschrijvingExpression;

                if (Globals.UseThirdLanguage != true)
                {
                    selectOmschrijvingExpression = x => x.Omschrijving;
                }
                else
                {
                    selectOmschrijvingExpression = x => x.ThirdLanguageDescription;
                }

                List<StamtabelArtikelen> articles;

				// Blank or whitespace text falls back to the base predicate; any other text
				// ignores DataExpression and searches all visible, non-historic articles.
				if (string.IsNullOrWhiteSpace(filterToLower))
				{
                    var result = await mArticleService.GetAllOrderByAsync(selectOmschrijvingExpression, DataExpression);
					articles = result;
				}
				else if (Globals.UseThirdLanguage != true)
                {
                    var result = await mArticleService.GetAllOrderByAsync(selectOmschrijvingExpression, x => (x.Historie == null || x.Historie == false) && x.Tonen == true && ((x.Nummer != null && x.Nummer.ToLower().Contains(filterToLower) == true) || (x.Zoekcode != null && x.Zoekcode.ToLower().Contains(filterToLower) == true) || (x.Omschrijving != null && x.Omschrijving.ToLower().Contains(filterToLower) == true) || (x.ArtikelnummerFabrikant != null && x.ArtikelnummerFabrikant.ToLower().Contains(filterToLower))));
					articles = result;
				}
				else
				{
					// Same as the branch above with the third-language description added as a
					// searchable field.
					var result = await mArticleService.GetAllOrderByAsync(selectOmschrijvingExpression, x => (x.Historie == null || x.Historie == false) && x.Tonen == true && ((x.Nummer != null && x.Nummer.ToLower().Contains(filterToLower) == true) || (x.Zoekcode != null && x.Zoekcode.ToLower().Contains(filterToLower) == true) || (x.ThirdLanguageDescription != null && x.ThirdLanguageDescription.ToLower().Contains(filterToLower) == true) || (x.Omschrijving != null && x.Omschrijving.ToLower().Contains(filterToLower) == true) || (x.ArtikelnummerFabrikant != null && x.ArtikelnummerFabrikant.ToLower().Contains(filterToLower))));
					articles = result;
				}
                // The list and popup stack are changed on the main thread because this method may
                // continue on a worker thread after an earlier ConfigureAwait(false).
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    Artikelen.Clear();
                    Artikelen.AddRange(articles.Select(q => new ArticleModel(q)).OrderBy(x => x.Article.Nummer));

                    if (PopupNavigation.PopupStack.Count > 0)
                    {
                        await PopupNavigation.PopAllAsync(false);
                    }
                });
            }
            catch(Exception)
            {
                return;
            }
            finally
			{
				this.ArticleRefreshLock = false;
			}
		}

		private async Task CheckAgainstMandateAmount()
		{
			// The order is loaded fresh by the string form of the state manager's current id, so
			// the mandate and totals reflect stored data.
			var so = StateManager?.CurrentServiceOrder == null ? null : await mServiceOrderService.GetByIdAsync(StateManager.CurrentServiceOrder.ToString());

			// No mandate, or a mandate of zero or less, means there is nothing to check.
			if (so?.MandaatBedrag == null || so.MandaatBedrag <= 0m)
			{
				return;
			}

			var totalSum = (decimal)(await mServiceOrderService.GetUsedMaterialsAndServicesForServiceOrder(so.ServiceOrderId)).Sum(materialCount => materialCount.PriceTotal);

			// For example a mandate of 100 with used materials and services totalling 120 shows an
			// alert naming both amounts with the currency label.
			if (totalSum > so.MandaatBedrag)
			{
				var mandateAmountWarning = string.Format(AppResources.ExceededMandateAmount, $"{AppResources.Valuta} {so.MandaatBedrag}", $"{AppResources.Valuta} {totalSum}");
				UserDialogs.Alert(mandateAmountWarning);
			}
		}

		public async Task OnGroupSelected()
		{
			try
			{
				//disable sending filter to the listview
				this.ArticleRefreshLock = true;

                Expression<Func<StamtabelArtikelen, string>> selectOmschrijvingExpression;

                if (Globals.UseThirdLanguage != true)
                {
                    selectOmschrijvingExpression = x => x.Omschrijving;
                }
                else
                {
                    selectOmschrijvingExpression = x => x.ThirdLanguageDescription;
                }

                List<StamtabelArtikelen> articles;
                // No selected group, or one without an article group, restores the base predicate;
                // otherwise visible articles of that group are loaded, not filtered by
                // DataExpression.
                if (SelectedGroup?.ArticleGroup == null)
				{
					var result = await mArticleService.GetAllOrderByAsync(selectOmschrijvingExpression, DataExpression);
					articles = result;
                }
				else
				{
					var result = await mArticleService.GetAllOrderByAsync(selectOmschrijvingExpression, x => x.Tonen && x.Artikelgroep == SelectedGroup.ArticleGroup.ArtikelGroep);
					articles = result;
				}

                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // Returns to page index 0 along with the new list.
                    this.CurrentPageIndex = 0;
                    this.Artikelen.Clear();
                    this.Artikelen.AddRange(articles.Select(q => new ArticleModel(q)).OrderBy(x => x.Article.Nummer));
                });
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				this.ArticleRefreshLock = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The cart view model is disposed here because this screen created it; setting it
				// to null also raises the CopyArticlesCommand change.
				CurrentShoppingCartViewModel?.Dispose();
				CurrentShoppingCartViewModel = null;

				// Read by OnInitializeAsync so a later initialization does nothing.
				mIsDisposed = true;
			}

			base.Dispose(disposing);
		}

		public void CopyArticles()
		{
			// Copy and paste both require a loaded cart; in advice mode the copy reads
			// ShoppingCartParts.
			if (CurrentShoppingCartViewModel?.ShoppingCart == null)
            {
                return;
            }

			if (this.AdviesArtikelen == true)
			{
				// Remove before Add so Add never meets an existing key; a new copy replaces the
				// previous one for the same mode.
				this.StateManager.VolatileStateData.Remove("Articles_Advice");
				// Stores the Clone results of the items, not the cart's own items, as an array
				// under a key chosen by mode, so advice and regular copies are kept apart.
				this.StateManager.VolatileStateData.Add("Articles_Advice", CurrentShoppingCartViewModel.ShoppingCartParts.Select(c => c.Clone()).ToArray());
			}
			else
			{
				this.StateManager.VolatileStateData.Remove("Articles");
				this.StateManager.VolatileStateData.Add("Articles", CurrentShoppingCartViewModel.ShoppingCart.Select(c => c.Clone()).ToArray());
			}

            //Show message to inform the user that the articles have been copied
			UserDialogs.Toast(AppResources.ArtikelenViewModel__Copied_);
		}

		public async Task PasteArticles()
		{
            try
            {
                if (CurrentShoppingCartViewModel?.ShoppingCart == null)
                {
                    return;
                }

                var confirmCopy = await UserDialogs.ConfirmAsync(AppResources.ArtikelenViewModel__Weet_u_zeker_dat_u_deze_artikelen_wilt_kopiëren_);

                if (confirmCopy == true)
                {
                    //User selected to copy the articles from this order.
                    if (this.AdviesArtikelen == true)
                    {
                        // The type pattern below skips a missing key or an entry stored as another
                        // type, so nothing is added in those cases.
                        this.StateManager.VolatileStateData.TryGetValue("Articles_Advice", out var articles);

                        if (articles is PartsRequest[] newDefaultArticles)
                        {
                            var articleIds = newDefaultArticles.Where(x => x.ArtikelId.HasValue).Select(x => x.ArtikelId.Value).ToList();
                            // One query fetches every referenced article; an item whose id has no
                            // match gets null from FirstOrDefault.
                            var dbArticles = await mArticleService.GetAllAsync(x => articleIds.Contains(x.ArtikelId));

                            foreach (var item in newDefaultArticles)
                            {
                                var articleModel = CurrentShoppingCartViewModel;
                                // Advice items default to quantity 1 and always discount 0, while
                                // regular items below keep their stored discount and default
                                // quantity to 0.
                                await articleModel.AddToShoppingCart(dbArticles.FirstOrDefault(q => q.ArtikelId == item.ArtikelId), item.ArtAantal ?? 1, 0, pasteAction: true);
                            }
                        }
                    }                       
                    else
                    {
                        this.StateManager.VolatileStateData.TryGetValue("Articles", out var artikelen);

                        if (artikelen is KeuringsResultaatVervangenOnderdeel[] newDefaultArticles)
                        {
                            var articleIds = newDefaultArticles.Where(x => x.ArtikelId.HasValue).Select(x => x.ArtikelId.Value).ToList();
                            var dbArticles = await mArticleService.GetAllAsync(x => articleIds.Contains(x.ArtikelId));

                            foreach (var item in newDefaultArticles)
                            {
                                var articleModel = CurrentShoppingCartViewModel;
                                await articleModel.AddToShoppingCart(dbArticles.FirstOrDefault(q => q.ArtikelId == item.ArtikelId), item.Aantal ?? 0, item.Kortingspercentage ?? 0, pasteAction: true);
                            }
                        }

                    }

                    //Change the tab to show the items added
                    this.CurrentPageIndex = 2;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }


		/// <summary>
		/// These two members satisfy IReactiveObject so ReactiveUI helpers notify through
		/// Caliburn's change mechanism.
		/// </summary>
		public void RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

		public void RaisePropertyChanged(PropertyChangedEventArgs args) => this.NotifyOfPropertyChange(args.PropertyName);
	}
}
