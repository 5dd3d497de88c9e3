/*
 * Each test drives the app on the host with typed steps. Run sends inputs, Screen sends them and
 * gives back the screen text, Last gives the latest screen, Until repeats a check, and Local runs
 * a query on the device database. xUnit builds a new instance for every test, so each test starts
 * with its own first sync, while one StandInServerFixture is shared by all tests of the class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Shared.Common;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Articles and cart, create an article and stock management, typed on the host's screen after
    /// a first login and sync against the server stand-in.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class ArticleJobsTests : HostJob, IClassFixture<StandInServerFixture>
    {
        /// <summary>
        /// Shared by all of the class's tests, so what one test saves on the server can still be
        /// there in a later test.
        /// </summary>
        readonly StandInServerFixture mServer;

        public ArticleJobsTests(StandInServerFixture server)
        {
            mServer = server;
            FirstSync(server.Url);
            Run("back");
        }

        /// <summary>A shift started, then SO-24001 (Bakkerij De Korenschoof, mandate 500) opened.</summary>
        void OpenOrderArticles() => Run("menu", "tap Time registration", "tap Start service", "n", "menu", "tap Service orders", "type 4 SO-24001", "tap SO-24001", "1", "tap Cancel", "tap Articles", "type 6 a-100");

        [Fact]
        public void StockMovesBetweenWarehousesOnTheServerAndShowsInTheHistory()
        {
            // The camera scanner's code fills the search; back closes the scanner.
            Run("menu", "tap Stock management", "tap Scan", "scan B-2001", "back");
            Assert.Contains("Search (search): [B-2001]", Last());
            Run("type 6 b-200");
            // The lower-case search b-200 also lists B-2002, and tapping it shows the
            // not-a-stock-article message.
            Assert.Contains("The article is not a stock article!", Screen("tap B-2002"));

            Run("", "tap B-2001", "2", "tap 1", "tap Centraal magazijn", "type 3 5", "tap Save");
            var history = Screen("tap History");
            // The move of 5 shows as two history rows for B-2001, one at +5.0 and one at -5.0.
            Assert.Contains("| 7.0 | 5.0 | B-2001 | Manometer 0-25 bar", history);
            Assert.Contains("| 20.0 | -5.0 | B-2001", history);
        }

        [Fact]
        public void OrderArticlesGoToTheCartAtTheAgreedPriceLookupAndWarnAboveTheMandate()
        {
            OpenOrderArticles();
            Assert.Contains("€ 19.95", Screen("tap A-1002", "tap 2"));
            // The follow-up action (Keuzelijst group 1039): the picker cancelled leaves none, then Bestellen.
            Assert.Contains("3) Offerte", Screen("tap 7"));
            Assert.Contains("[7] : - (choose)", Screen("cancel"));
            Run("tap 7", "Bestellen", "type 4 2", "tap 9", "tap A-1001", "type 4 6", "tap 9");
            // Choosing Bestellen is stored as follow-up action 2 on exactly one replaced-part row
            // for A-1002.
            Assert.Equal(1L, Local("SELECT COUNT(*) FROM KeuringsResultaatVervangenOnderdeel WHERE Artikelnummer = 'A-1002' AND VervolgActieId = 2"));

            Assert.Contains("[7] 6 | Poederblusser 6 kg ABC | € 89,50", Screen("tap Shopping cart"));
            // Leaving the articles warns once the cart total is above the order's mandate of 500.
            Assert.Contains("The mandate amount of € 500 is exceeded: total € 586.9", Screen("back"));
        }

        [Fact]
        public void PermissionsHidePriceAgreementAndDiscount()
        {
            OpenOrderArticles();
            Assert.Contains("Discount", Screen("tap A-1003"));
            Run("tap 8");

            // The permissions are set directly on the data service taken from IoC. A Value of true
            // for AgreementPrice and Discount is what hides both in the popup below.
            IoC.Get<IDataService>().PdaPermissionsModels = new List<PdaPermissionProperty>
            {
                new PdaPermissionProperty { Id = (int)PdaPermissionsEnum.AgreementPrice, Value = true },
                new PdaPermissionProperty { Id = (int)PdaPermissionsEnum.Discount, Value = true }
            };
            var popup = Screen("tap A-1003");
            Assert.DoesNotContain("Discount", popup);
            Assert.DoesNotContain("fas-money-check-alt", popup);
        }

        /// <summary>Menu, Create article: the server's VAT rates and suppliers, a missing VAT refused, the saved article on the server at the next sync.</summary>
        [Fact]
        public void CreateArticleLoadsVatAndSuppliersOnlineAndSavesANewArticle()
        {
            Run("menu", "tap Create article");
            // Until repeats the typing until the supplier list, loaded from the server, has the
            // name and the screen shows it chosen.
            Until(() => Screen("type 9 Technische Groothandel Noord").Contains("Supplier: Technische Groothandel Noord"));
            Assert.Contains($"{AppResources.FailedFillField}: {AppResources.LabelVAT}", Screen("tap Save"));
            Run("");
            // Field 8 lists the server's three VAT rates. Carriage returns are dropped so that the
            // check holds with either line ending.
            Assert.Contains("1) Nul\n  2) Laag\n  3) Hoog", Screen("tap 8").Replace("\r", ""));

            Run("3", "type 5 Brandslang 20 m", "tap Save");
            Synced("back", "menu", "tap Menu sync", "tap Sync");
            var artikel = mServer.Rows("SELECT BtwId, LeverancierRelatieId, TempArticle FROM StamtabelArtikelen WHERE Omschrijving = 'Brandslang 20 m'").Single();
            // Choosing Hoog, third in the list, stores BtwId 1, so a rate's position in the picker
            // is not its id.
            Assert.Equal("1 217b95ff-0d36-5476-8e8b-c52787b8498b 1", $"{artikel["BtwId"]} {artikel["LeverancierRelatieId"]} {artikel["TempArticle"]}");
        }
    }
}
