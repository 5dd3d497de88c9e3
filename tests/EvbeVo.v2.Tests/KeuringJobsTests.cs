/*
 * Drives the checklist service directly over a local store in a temporary folder, with no screen.
 * The constructor points EVBEVO_DATA at that folder, then builds the client, sets its sync address
 * and starts the tracker. Dispose undoes each of these and deletes the folder. The test stores a
 * question with a follow-up question, then checks that the follow-up is added only for the answer
 * that triggers it, is not added twice, and is removed when another answer is given.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The rules under the inspection jobs (14-16), over the local store: the checklist services as
    /// the inspection screen calls them.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class KeuringJobsTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, so every test starts from an empty store.
        /// </summary>
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        readonly LocalMobileServiceClient mClient;
        readonly ActivityTracker mTracker = new ActivityTracker();

        public KeuringJobsTests()
        {
            // Set before the client is built, so the store the client makes lands in mFolder, the
            // folder Dispose deletes.
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
            mClient = new LocalMobileServiceClient(null, new DomainServicesTests.HostLog(), new DomainServicesTests.HostFiles());
            // A constructor cannot await, so these setup calls block until they finish.
            mClient.UpdateSyncUrl("http://localhost/").Wait();
            mTracker.Init().Wait();
        }

        public void Dispose()
        {
            ((IDisposable)mClient.Store).Dispose();
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// Each call makes a new service, but all of them share mClient and mTracker and so the
        /// same store.
        /// </summary>
        GenericDataService<T> Tabel<T>() where T : PdaEntity => new GenericDataService<T>(mClient, mTracker);

        /// <summary>
        /// A follow-up question of a top-level question comes with the answer that triggers it and
        /// goes with another answer (the checklist popup's CheckParentQuestions).
        /// </summary>
        [Fact]
        public async Task DependentQuestionAppearsWithItsAnswerAndGoesWithAnother()
        {
            Guid groep = Guid.NewGuid(), antwoorden = Guid.NewGuid(), slang = Guid.NewGuid(), reden = Guid.NewGuid(), resultaat = Guid.NewGuid();
            // Both answers belong to the answer group that both questions use.
            var goed = new KeuringsCheckListAntwoord { Id = Guid.NewGuid().ToString(), AntwoordId = Guid.NewGuid(), AntwoordGroepId = antwoorden, Omschrijving = "Goed" };
            var afkeur = new KeuringsCheckListAntwoord { Id = Guid.NewGuid().ToString(), AntwoordId = Guid.NewGuid(), AntwoordGroepId = antwoorden, Omschrijving = "Afkeur" };
            foreach (var antwoord in new[] { goed, afkeur }) await Tabel<KeuringsCheckListAntwoord>().CreateAsync(antwoord);
            var vragen = Tabel<KeuringsCheckListVraag>();
            await vragen.CreateAsync(new KeuringsCheckListVraag { Id = slang.ToString(), VraagId = slang, GroepId = groep, AntwoordGroepId = antwoorden, Volgorde = 1, Omschrijving = "Slang" });
            // A follow-up of slang, triggered only by the afkeur answer.
            await vragen.CreateAsync(new KeuringsCheckListVraag { Id = reden.ToString(), VraagId = reden, GroepId = groep, AntwoordGroepId = antwoorden, Volgorde = 2, Omschrijving = "Reden afkeur", ParentId = slang, ParentAnswerId = afkeur.AntwoordId });
            var checklist = new ChecklistService(vragen, Tabel<KeuringsCheckListGroep>(), Tabel<KeuringsCheckListAntwoord>(), Tabel<KeuringsCheckListAntwoordEenheid>(), null, Tabel<KeuringsCheckListExtraHandelingen>(), mClient, mTracker);
            var vraag = new KeuringsResultaatCheckList { CheckListVraagId = slang, KeuringsResultaatId = resultaat };

            // The set lists the question ids already on the checklist, here only slang. The afkeur
            // answer should add exactly one question, reden, for the same result.
            var erbij = Assert.Single(await checklist.AddQuestionsBasedOnAnswer(new() { slang }, vraag, afkeur));
            Assert.Equal(("Reden afkeur", reden, resultaat), (erbij.Vraag, erbij.CheckListVraagId.Value, erbij.KeuringsResultaatId));
            await checklist.CreateAsync(erbij);
            // Once reden is on the checklist, the same answer adds nothing, so no duplicate is
            // made.
            Assert.Empty(await checklist.AddQuestionsBasedOnAnswer(new() { slang, reden }, vraag, afkeur));

            // Changing the answer to goed gives back reden as the id to remove.
            Assert.Equal(new[] { reden }, await checklist.RemoveQuestionsBasedOnAnswer(new() { slang, reden }, vraag, goed));
            Assert.Empty(await checklist.AddQuestionsBasedOnAnswer(new() { slang }, vraag, goed));
        }
    }
}
