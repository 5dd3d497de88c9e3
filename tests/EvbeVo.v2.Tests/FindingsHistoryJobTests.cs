using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost.Screen;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common.Models;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Findings and an object's history with its photos from the start, on the host
    /// against the server stand-in (in-process, free 127.0.0.1 port); then the copy of a result.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class FindingsHistoryJobTests : HostJob
    {
        public override void Dispose()
        {
            base.Dispose();
            Environment.SetEnvironmentVariable("EVBEVO_CAMERA_IMAGE", null);
        }

        /// <summary>First start, sync as jan, then the object list of SO-24001.</summary>
        string NaarObjectenlijst()
        {
            var server = FirstSync();
            Run("back");
            Until(() => Last().Contains("Work |"));
            Run("tap Work", "type 4 SO-24001", "tap SO-24001", "Detail", "tap Start service", "n", "back", "tap SO-24001", "Detail", "tap Cancel", "tap Inspection object list");
            return server;
        }

        /// <summary>
        /// A finding left without a photo gets the code's question and goes. A finding on BB-004's
        /// inspection: the camera's photo stamped with object, number and date,
        /// a hint text, the image editor's save; at the next sync its jpg reaches the server's files
        /// and leaves the device, and the finding its table.
        /// </summary>
        [Fact]
        public void FindingWithStampedPhotoIsUploadedAtSync()
        {
            var camera = Path.Combine(mFolder, "camera.png");
            Directory.CreateDirectory(mFolder);
            using (var beeld = new SkiaSharp.SKBitmap(320, 240))
            using (var bestand = File.Create(camera))
            {
                beeld.Erase(SkiaSharp.SKColors.SkyBlue);
                beeld.Encode(bestand, SkiaSharp.SKEncodedImageFormat.Png, 100);
            }
            var server = NaarObjectenlijst();

            Run("tap BB-004 |", "Detail", "tap BB-004 |", "Action", "Goedgekeurd");
            KeuringGeladen();
            Run("tap Bevindingen", "tap Nieuwe bevinding", "back");
            Assert.Contains(AppResources.NotCompleteCancel, mOutput.ToString());
            Run("y");
            Assert.Equal(0L, Local("SELECT COUNT(*) FROM KeuringsResultaatBevindingen WHERE deleted = 0 AND KeuringsResultaatId IN (SELECT KeuringsResultaatId FROM KeuringsResultaat WHERE KeuringsObjectId = '2a53a5d9-0a4b-5f8a-98f7-d363b7271e05')"));

            Environment.SetEnvironmentVariable("EVBEVO_CAMERA_IMAGE", camera);
            Run("tap Nieuwe bevinding", "tap (fas-comment)", "Plombe vervangen");
            Assert.Contains("[Plombe vervangen", Last());
            Run("type 4 Plombe vervangen, wijzer in het rood", "tap Save", "back");
            Assert.Contains("Plombe vervangen, wijzer in het rood", Last());
            var id = Local("SELECT BevindingId FROM KeuringsResultaatBevindingen WHERE Opmerking LIKE 'Plombe%'");
            var foto = Directory.GetFiles(Path.Combine(mFolder, "Documentbeheer"), id + ".jpg", SearchOption.AllDirectories).Single();
            using (var gestempeld = SkiaSharp.SKBitmap.Decode(foto))
                Assert.Equal((160, 120), (gestempeld.Width, gestempeld.Height));

            KeuringSluiten();
            Run("menu", "tap Menu sync", "tap Sync");
            Until(() => !File.Exists(foto));
            Assert.Single(Directory.GetFiles(Path.Combine(server, "files"), id + ".jpg", SearchOption.AllDirectories));
            Assert.False(File.Exists(foto));
            Until(() => Scalar(Path.Combine(server, "server.db"), $"SELECT Opmerking FROM KeuringsResultaatBevindingen WHERE BevindingId = '{id}'") != null);
            Assert.Equal("Plombe vervangen, wijzer in het rood", Scalar(Path.Combine(server, "server.db"), $"SELECT Opmerking FROM KeuringsResultaatBevindingen WHERE BevindingId = '{id}'"));
        }

        /// <summary>
        /// BB-002's history: an additional action planned in a year before the build year gets the
        /// code's message, in a later one it makes a result; the earlier result's photo comes from the
        /// server; only a result of this order can be deleted (a copy, which goes with its checklist). The
        /// copy's cleared remark must be filled before its rejected status closes (configRemarkNotReadyForUse).
        /// </summary>
        [Fact]
        public void HistoryPlansAnActionShowsPhotosCopiesAndDeletes()
        {
            NaarObjectenlijst();
            Run("tap BB-002 |", "Detail", "tap BB-002 |", "History", "tap Extra actions", "tap Revisie", "type 2 2015", "tap Save");
            Assert.Contains(AppResources.ActionYearLowerThenBuildYear, mOutput.ToString());
            Run("", "type 2 2024", "tap Save", "tap Inspection");
            Assert.Contains("01-01-2024", Last());

            Run("tap Manometer in het rood");
            Assert.DoesNotContain("Verwijder keuring", Last());
            Run(AppResources.FetchInspectionPhotos, "tap 2");
            Assert.Contains("208894b0-060f-51ee-beee-98d5f492e59f.jpg", Last());

            Run("back", "back", "tap Manometer in het rood", "Kopieer keuring", "y");
            KeuringGeladen();
            Run("back");
            Assert.Contains(AppResources.InspectionStatusNRUNoReason, mOutput.ToString());
            Run("", "type 15 Manometer nog in het rood");
            KeuringSluiten();
            Assert.Contains("Manometer nog in het rood", Last());
            var krId = Local("SELECT KeuringsResultaatId FROM KeuringsResultaat WHERE ServiceOrderId = '2a6aff8a-384e-552f-9127-aa816746b31a' AND StatusId = 20");
            Assert.Equal(2L, Local($"SELECT COUNT(*) FROM KeuringsResultaatCheckList WHERE KeuringsResultaatId = '{krId}'"));
            Run("tap Manometer nog", "Verwijder keuring", "y");
            Assert.DoesNotContain("Manometer nog", Last());
            Assert.Equal(0L, Local($"SELECT COUNT(*) FROM KeuringsResultaatCheckList WHERE KeuringsResultaatId = '{krId}' AND deleted = 0"));
        }

        /// <summary>
        /// The copy of a result: a new result on this order, numbered after the object's highest, dated
        /// now with the next date a frequency on, its remark cleared, status and checklist answers
        /// carried over; its findings stay with the original.
        /// </summary>
        [Fact]
        public async Task CopyOfAResultTakesItsChecklistButNotItsFindings()
        {
            var client = new LocalMobileServiceClient(null, new DomainServicesTests.HostLog(), new DomainServicesTests.HostFiles());
            await client.UpdateSyncUrl("http://localhost/");
            var tracker = new ActivityTracker();
            await tracker.Init();
            GenericDataService<T> Tabel<T>() where T : PdaEntity => new GenericDataService<T>(client, tracker);
            try
            {
                var checklist = new ChecklistService(Tabel<KeuringsCheckListVraag>(), Tabel<KeuringsCheckListGroep>(), Tabel<KeuringsCheckListAntwoord>(), Tabel<KeuringsCheckListAntwoordEenheid>(), null, Tabel<KeuringsCheckListExtraHandelingen>(), client, tracker);
                var service = new InspectionResultService(client, tracker, Tabel<Keuzelijst>(), null, checklist, null, null, null, null, null, null, null, null);
                var ko = new KeuringsObject { KeuringsObjectId = Guid.NewGuid(), KeuringsFrequentie = 24 };
                Guid order = Guid.NewGuid(), origineel = Guid.NewGuid();
                var resultaat = new KeuringsResultaat { Id = origineel.ToString(), KeuringsResultaatId = origineel, KeuringsObjectId = ko.KeuringsObjectId, Nummer = 3, StatusId = 20, Opmerkingen = "Manometer in het rood", Keuringsdatum = DateTime.Today.AddYears(-1) };
                await service.CreateAsync(resultaat);
                foreach (var antwoord in new[] { "Goed", "Afkeur" })
                    await checklist.CreateAsync(new KeuringsResultaatCheckList { Id = Guid.NewGuid().ToString(), KeuringsResultaatId = origineel, Vraag = "V " + antwoord, Antwoord = antwoord });
                await Tabel<KeuringsResultaatBevindingen>().CreateAsync(new KeuringsResultaatBevindingen { Id = Guid.NewGuid().ToString(), BevindingId = Guid.NewGuid(), KeuringsResultaatId = origineel, Opmerking = "Foto" });

                var kopie = await service.Copy(resultaat, ko, order);

                Assert.NotEqual(origineel, kopie.KeuringsResultaatId);
                Assert.Equal((order, 4, (short?)20, ""), (kopie.ServiceOrderId.Value, kopie.Nummer, kopie.StatusId, kopie.Opmerkingen));
                Assert.Equal(DateTime.Today.AddMonths(24), kopie.Volgendekeuringsdatum.Value.Date);
                Assert.Equal(new[] { "Afkeur", "Goed" }, (await checklist.GetAllAsync(x => x.KeuringsResultaatId == kopie.KeuringsResultaatId)).Select(x => x.Antwoord).OrderBy(x => x));
                Assert.Equal(2, (await checklist.GetAllAsync(x => x.KeuringsResultaatId == origineel)).Count);
                Assert.Empty(await Tabel<KeuringsResultaatBevindingen>().GetAllAsync(x => x.KeuringsResultaatId == kopie.KeuringsResultaatId));
            }
            finally
            {
                ((IDisposable)client.Store).Dispose();
            }
        }

        /// <summary>The inspection screen is up before its load ends (the next date is its last field).</summary>
        void KeuringGeladen()
        {
            Until(() => Last().Contains(DateTime.Today.AddYears(1).ToString("dd-MM-yyyy")));
            Assert.Contains("=== KeuringsResultaatView", Last());
        }

        /// <summary>Back from the inspection, again while it still refuses (its close waits for its load).</summary>
        void KeuringSluiten()
        {
            for (var poging = 0; poging < 10 && Last().StartsWith("=== KeuringsResultaatView"); poging++) Run("back");
        }
    }
}
