using System;
using System.IO;
using EvbeVo.v2.Client.Localization;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// An order's inspection objects from the start, on the host against the server stand-in
    /// (in-process, free 127.0.0.1 port): the list shows the order's relation's top-level objects,
    /// direct OK of a parent inspects it and its sub-object, and the characteristic picker steps
    /// kind, brand, type and back to the object, whose close saves it; new objects and sub-objects
    /// are made, located and synced.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class KeuringsObjectJobTests : HostJob
    {
        /// <summary>The first start: the sync address, login and first sync, then SO-24001's object list (its drive registration cancelled).</summary>
        void OpenObjectList()
        {
            FirstSync();
            Run("back");
            Until(() => Last().Contains("Work |"));
            Run("tap Work");
            Until(() => Last().Contains("SO-2400"));
            Run("type 4 SO-24001");
            Until(() => Last().Contains("SO-24001 |"));
            Run("tap SO-24001", "Detail", "tap Start service", "n", "back");
            Until(() => Last().Contains("SO-24001 |"));
            Run("tap SO-24001", "Detail", "tap Cancel", "tap Inspection object list");
            Until(() => Last().Contains("BB-004 |"));
        }

        [Fact]
        public void ObjectListDirectOkOfAParentAndTheCharacteristicPicker()
        {
            OpenObjectList();
            var lijst = Last();
            Assert.Contains("BB-001 |", lijst);
            Assert.Contains("BB-002 |", lijst);
            Assert.Contains("BB-004 |", lijst);
            Assert.DoesNotContain("BB-003", lijst);
            Assert.DoesNotContain("BB-001-1", lijst);

            // With LoadObjectsOnSearch on, the search loads from the store: "winkel" finds the location path Winkel.
            Xamarin.Essentials.Preferences.Set("LoadObjectsOnSearch", true);
            Run("type 5 winkel");
            Assert.Contains("BB-004 |", Last());
            Xamarin.Essentials.Preferences.Set("LoadObjectsOnSearch", false);

            Run("tap BB-001 |", AppResources.KoLvDirectOK + AppResources.KeuringsObjectenListViewModel___alles);
            Assert.Contains("BB-001-1", Last());
            Assert.Equal(2L, Local("SELECT COUNT(*) FROM KeuringsResultaat r JOIN KeuringsObject o ON o.KeuringsObjectId = r.KeuringsObjectId WHERE o.Nummmer IN ('BB-001', 'BB-001-1') AND r.ServiceOrderId = '2a6aff8a-384e-552f-9127-aa816746b31a'"));
            // Without faults Goedgekeurd (10); BB-001's five-yearly revision is due, which rejects it (20).
            Assert.Equal("BB-001 20, BB-001-1 10", Local("SELECT group_concat(s, ', ') FROM (SELECT o.Nummmer || ' ' || r.StatusId AS s FROM KeuringsResultaat r JOIN KeuringsObject o ON o.KeuringsObjectId = r.KeuringsObjectId WHERE o.Nummmer IN ('BB-001', 'BB-001-1') AND r.ServiceOrderId = '2a6aff8a-384e-552f-9127-aa816746b31a' ORDER BY o.Nummmer)"));

            Run("back", "tap BB-002 |", "Detail", "tap BB-002 |", "Detail", "tap Inspection object detail", "tap Poederblusser");
            Assert.Contains("=== KIND", Last());
            Run("tap CO2-blusser");
            Assert.Contains("=== BRAND", Last());
            Run("tap Sabo", "tap CO5", "back");
            Assert.Equal("CO2-blusser", Local("SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Soortid WHERE o.Nummmer = 'BB-002'"));
            Assert.Equal("CO5", Local("SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-002'"));
        }

        /// <summary>
        /// A new object and a sub-object from the start: closing a new object without characteristics
        /// gets the code's message; the picker steps category, kind, brand, type (no adding under the
        /// locked brand Sabo); a new sub-location is chosen; the objects are saved, listed and after a
        /// sync on the server; an object with inspection results is not deleted, with the code's message;
        /// a bulk copy makes numbered copies.
        /// </summary>
        [Fact]
        public void NewObjectAndSubObjectWithCharacteristicsAndLocationReachTheServer()
        {
            OpenObjectList();
            Run("tap BB-002 |", AppResources.NEW_OBJECT, "tap Inspection object detail", "type 6 BB-200", "back");
            Assert.Contains(string.Format(AppResources.XMayNotBeEmpty, AppResources.CategoryLabel), mOutput.ToString());
            Assert.Contains(AppResources.NotCompleteCancel, mOutput.ToString());

            Run("n", "tap 11");
            Assert.Contains("=== CATEGORY", Last());
            Run("tap Brandblusmiddelen");
            Assert.Contains("=== KIND", Last());
            Run("tap CO2-blusser");
            Assert.Contains("=== BRAND", Last());
            Assert.Contains("(toolbar) " + AppResources.AddButton, Last());
            Run("tap Sabo");
            Assert.Contains("=== TYPE", Last());
            Assert.DoesNotContain("(toolbar) " + AppResources.AddButton, Last());

            // Winkel unfolded, Kantoor added under it (its plus) and chosen (its arrow).
            Run("tap CO5", "tap Inspection object detail", "tap 22", "tap 4", "tap 8", "Kantoor", "tap 16", "back", "Close");
            Assert.Contains(@"BB-200 |", Last());
            Assert.Contains(@"| Winkel\Kantoor |", Last());
            // A new Slanghaspel on the floor plan: its category has no icon, the code's message.
            Run("tap BB-002 |", AppResources.NEW_OBJECT, "tap Inspection object detail", "type 6 BB-201", "tap 11", "tap Slanghaspel", "tap Wandhaspel", "tap Gloria", "tap HS20",
                "back", "Close", "tap BB-201 |", "Layout location", "tap 4", "Download map from document management");
            Until(() => mOutput.ToString().Contains("canvas 64x48"));
            Assert.Contains(string.Format(AppResources.AnnotationIconNotFoundErrorMessage, "Slanghaspel"), Screen("type 5 20,30"));
            Run("", "back", "Close");

            // y on the code's question leaves the incomplete new object.
            Run("tap BB-002 |", AppResources.NEW_OBJECT, "tap Inspection object detail", "type 6 BB-201", "back", "y", "Close");
            Assert.IsType<EvbeVo.v2.Client.Views.KeuringsObject.KeuringsObjectenListView>(mScreen.Top());

            Run("tap BB-002 |", AppResources.NEW_SUB_OBJECT, "tap Slanghaspel", "tap Wandhaspel", "tap Gloria", "tap HS20", "back", "Close");
            Assert.Contains("BB-002.1 |", Last());

            Run("back", "tap BB-001 |", AppResources.DELETE_OBJECT);
            Assert.Contains(AppResources.InspectionObjectCannotBeRemovedCauseItHasInspectionResults, mOutput.ToString());

            // Bulk copy: two copies of BB-004 numbered on from BB-010.
            Run("", "tap BB-004 |", AppResources.KeuringsObjectenListViewModel__Copybulk, "type 1 BB-010", "tap 4", "tap OK", "y");
            Assert.Contains("BB-011 |", Last());
            Assert.Contains("BB-012 |", Last());

            Synced("back", "back", "back", "menu", "tap Menu sync", "tap Sync");
            var server = Path.Combine(mFolder, "server", "server.db");
            Assert.Equal(@"Winkel\Kantoor", Scalar(server, "SELECT o.Lokatiepad FROM KeuringsObject o JOIN KeuringsObjectLokatie l ON l.LokatieId = o.LokatieId WHERE o.Nummmer = 'BB-200' AND l.Omschrijving = 'Kantoor'"));
            Assert.Equal("CO5", Scalar(server, "SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-200'"));
            Assert.Equal("HS20", Scalar(server, "SELECT k.Omschrijving FROM KeuringsObject o JOIN KeuringsObject p ON p.KeuringsObjectId = o.Parentid JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-002.1' AND p.Nummmer = 'BB-002'"));
        }
    }
}
