using System;
using System.IO;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.ViewModels.Conductors;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using Xunit;
using static EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The characteristic picker's editing blocks over the local store, as the picker computes them for
    /// each list it shows (configUseNewPdaConfiguration on).
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class KeuringsObjectKenmerkTests : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        readonly LocalMobileServiceClient mClient;
        readonly ActivityTracker mTracker = new ActivityTracker();
        readonly DomainServicesTests.HostLog mLog = new DomainServicesTests.HostLog();
        readonly Action<object> mBuildUp = Caliburn.Micro.IoC.BuildUp;

        public KeuringsObjectKenmerkTests()
        {
            // The picker builds up each list it shows: its logger, as the app's container injects it.
            Caliburn.Micro.IoC.BuildUp = lijst => ((KenmerkViewModel)lijst).Logger = mLog;
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
            mClient = new LocalMobileServiceClient(null, new DomainServicesTests.HostLog(), new DomainServicesTests.HostFiles());
            mClient.UpdateSyncUrl("http://localhost/").Wait();
            mTracker.Init().Wait();
        }

        public void Dispose()
        {
            Caliburn.Micro.IoC.BuildUp = mBuildUp;
            ((IDisposable)mClient.Store).Dispose();
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// A lock on a category blocks the lists below it (the lock is found walking up the parents),
        /// another category's lists stay open, and configBlockStamtabelKeuringsobjectKenmerkEditing
        /// blocks every list.
        /// </summary>
        [Fact]
        public void ALockedCategoryBlocksItsListsAndTheSwitchBlocksAll()
        {
            // The picker's property notices go to the main thread: this thread, pumped while waiting.
            AndroidHost.Headless.HeadlessForms.Init();
            AndroidHost.Headless.MainThreadLoop.Wait(Geblokkeerd());
        }

        async Task Geblokkeerd()
        {
            var kenmerken = new GenericDataService<StamtabelKeuringsObjectKenmerk>(mClient, mTracker);
            async Task<Guid> Kenmerk(Guid? parent)
            {
                var id = Guid.NewGuid();
                await kenmerken.CreateAsync(new StamtabelKeuringsObjectKenmerk { Id = id.ToString(), KenmerkId = id, ParentId = parent, Omschrijving = "k" + id });
                return id;
            }
            Guid blusser = await Kenmerk(null), poeder = await Kenmerk(blusser), haspel = await Kenmerk(null);
            var instellingen = new PdaSettingsService(mClient, mTracker);
            var nummer = 0;
            Task Instelling(string naam, string waarde) => instellingen.CreateAsync(new PdaInstellingen { EFId = (++nummer).ToString(), Id = nummer, Setting = naam, Value = waarde });
            await Instelling("configUseNewPdaConfiguration", "true");
            await Instelling("configStamtabelKeuringsobjectKenmerkLocks", $"{{\"{blusser.ToString().ToUpper()}\": true}}");

            var picker = new KeuringsObjectKenmerkenConductorViewModel(null, null, null, instellingen, null, kenmerken, null, null, mTracker);
            async Task<bool> Lijst(KenmerkSelectionStep stap, Guid parent)
            {
                var lijst = new KenmerkViewModel(null, kenmerken, stap, parent, null, picker.Filter);
                await picker.ActivateItemAsync(lijst, default);
                return lijst.BlockEditing;
            }
            Assert.True(await Lijst(KenmerkSelectionStep.Merk, poeder));
            Assert.False(await Lijst(KenmerkSelectionStep.Soort, haspel));

            await Instelling("configBlockStamtabelKeuringsobjectKenmerkEditing", "true");
            Assert.True(await Lijst(KenmerkSelectionStep.Soort, haspel));
        }
    }
}
