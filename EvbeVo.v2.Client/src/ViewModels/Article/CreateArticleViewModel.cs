/*
 * Screen for making a temporary article while online. On activation it checks for internet, starts
 * loading the VAT and supplier picker lists in the background, and gives the new article a
 * generated temporary number. Save requires a chosen VAT and supplier, copies their keys and fixed
 * flags onto the article, and stores it through the article data service. Only after a successful
 * save is the form reset to a fresh article with a new number, so the user can enter the next one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Article
{
    public class CreateArticleViewModel : CYSANOScreen
    {
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        private readonly IGenericDataService<StamtabelArtikelen> mArticleService;

        /// <summary>
        /// The full VAT list feeds the picker, and mVat holds the user's choice, which Save needs.
        /// </summary>
        private List<Btw> mVats;
        private Btw mVat;

        /// <summary>
        /// The supplier list and the chosen supplier, whose Key1 becomes the article's supplier
        /// relation.
        /// </summary>
        private List<SourceItem> mSuppliers;
        private SourceItem mSupplier;

        public override string Title => AppResources.LabelCreateArticle;

        public List<Btw> Vats
        {
            get => mVats;
            private set
            {
                if (Equals(Vats, value))
                {
                    return;
                }

                mVats = value;
                NotifyOfPropertyChange(nameof(Vats));
            }
        }

        public Btw Vat
        {
            get => mVat;
            set
            {
                if (Equals(mVat, value))
                {
                    return;
                }

                mVat = value;
                NotifyOfPropertyChange(nameof(Vat));
            }
        }

        public List<SourceItem> Suppliers
        {
            get => mSuppliers;
            set
            {
                if (Equals(Suppliers, value))
                {
                    return;
                }

                mSuppliers = value;
                NotifyOfPropertyChange(nameof(Suppliers));
            }
        }

        public SourceItem Supplier
        {
            get => mSupplier;
            set
            {
                if (Equals(mSupplier, value))
                {
                    return;
                }

                mSupplier = value;
                NotifyOfPropertyChange(nameof(Supplier));
            }
        }

        /// <summary>
        /// The backing field is set where it is declared, so Article is not null before the first
        /// activation.
        /// </summary>
        public StamtabelArtikelen Article
        {
            get => mArticle;
            set
            {
                if (Equals(mArticle, value))
                {
                    return;
                }

                this.mArticle = value; this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Article)));
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command, which runs Save and awaits it.
        /// </summary>
        public ICommand SaveCommand => new Command(async () => await Save());
        private StamtabelArtikelen mArticle = new StamtabelArtikelen();

        public CreateArticleViewModel(IPdaMobileServiceClient mobileServiceClient, IGenericDataService<StamtabelArtikelen> articleService)
        {
            this.mMobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
            this.mArticleService = articleService ?? throw new ArgumentNullException(nameof(articleService));

            // Starting with empty lists gives the pickers a non-null source before the background
            // load replaces them.
            this.Vats = new List<Btw>();
            this.Suppliers = new List<SourceItem>();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // When offline the method returns before a number is generated, so the article keeps
            // whatever number it had.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.AlertAsync(AppResources.ConnectionUnavailable);
                return;
            }

            // The picker load runs on the thread pool without being awaited, so the number below
            // is set while the lists may still be loading.
            Task.Run(() => LoadPickerItems()).FireAndForgetSafeAsync(Logger);
            this.Article.Nummer = this.GenerateNumber();
        }

        private async void LoadPickerItems()
        {
            try
            {
                // The calls run one after the other, so if the VAT call throws, suppliers are not
                // fetched; a null reply becomes an empty list.
                var vats = await this.mMobileServiceClient.GetApiAsync<List<Btw>>("Btw");
                this.Vats = vats ?? new List<Btw>();

                var suppliers = await this.mMobileServiceClient.GetApiAsync<List<SourceItem>>("Supplier");
                this.Suppliers = suppliers ?? new List<SourceItem>();
            }
            catch (UnauthorizedAccessException unAuthorized)
            {
                Logger.Error(unAuthorized);
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                await UserDialogs.AlertAsync(AppResources.FailedFetchOnlineData);
            }
        }

        private async Task Save()
        {
            // VAT is checked before supplier, so when both are empty only the VAT message appears.
            if (this.Vat == null)
            {
                await UserDialogs.AlertAsync($"{AppResources.FailedFillField}: {AppResources.LabelVAT}");
                return;
            }

            if (this.Supplier == null)
            {
                await UserDialogs.AlertAsync($"{AppResources.FailedFillField}: {AppResources.LabelSupplier}");
                return;
            }

            var saved = false;
            try
            {
                // The new Guid also becomes the string Id in upper case, for example "3f2504e0-…"
                // becomes "3F2504E0-…".
                this.Article.ArtikelId = Guid.NewGuid();
                ((PdaEntity)this.Article).Id = this.Article.ArtikelId.ToString().ToUpper();
                this.Article.BtwId = this.Vat.BtwId;
                this.Article.LeverancierRelatieId = this.Supplier.Key1;
                this.Article.TempArticle = true;
                this.Article.Tonen = true;
                this.Article.VoorraadArtikel = true;

                await this.mArticleService.CreateAsync(this.Article);
                // The flag is set only after CreateAsync completes, so a throw leaves it false and
                // the finally block keeps the form as it is.
                saved = true;
            }
            catch (Exception ex)
            {
                await UserDialogs.AlertAsync(AppResources.FailedSaveData);
                Logger.Error(ex);
            }
            finally
            {
                // Only a saved article is cleared; after a failure the entered data stays so the
                // user can try again.
                if (saved)
                {
                    this.Article = new StamtabelArtikelen();
                    this.Article.Nummer = this.GenerateNumber();
                    this.Vat = null;
                    this.Supplier = null;
                }
            }
        }

        private string GenerateNumber()
        {
            // create temporary article id
            var length = 25;
            // With "TEMP-", two dashes and a ten-digit seconds value, a serviceman number of up to
            // 9 characters fits in 25; for example, a number "1234" gives 20 characters and is
            // kept.
            var id = $"TEMP-{this.CurrentServiceman.Nummer}-{DateTimeOffset.Now.ToUnixTimeSeconds().ToString()}";
            if (id.Length > length)
            {
                // A longer serviceman number drops out of the id, leaving 15 characters, and the
                // clock is read again for this value.
                return $"TEMP-{DateTimeOffset.Now.ToUnixTimeSeconds().ToString()}";
            }

            return id;
        }
    }
}
