using System;
using System.IO;
using EvbeVo.v2.Client.Localization;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Inspecting an object from the start, on the host against the server stand-in (in-process, free
    /// 127.0.0.1 port): order SO-24001 → objects → BB-004 → Action with status Goedgekeurd; a rejected
    /// seal brings its follow-up question and an approved one takes it away; a rejection without a
    /// remark is refused with the code's message (configRemarkNotReadyForUse); an additional action, a
    /// replaced part, an advice part and a follow-up action later, the saved result with its checklist
    /// and parts reaches the server at the next sync.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class InspectionJobTests : HostJob
    {
        [Fact]
        public void InspectionWithChecklistAndPartsReachesTheServer()
        {
            var server = FirstSync();
            Run("back", "tap Work", "type 4 SO-24001", "tap SO-24001", "Detail", "tap Start service", "n", "back", "tap SO-24001", "Detail", "tap Cancel",
                "tap Inspection object list", "tap BB-004 |", "Detail", "tap BB-004 |", "Action", "Goedgekeurd", "tap 12", "type 14 2027-06-30");
            // The picked next inspection date is the one shown.
            Assert.Contains("[12] 30-06-2027", Last("KeuringsResultaatView"));
            Run("tap Checklist", "tap Verzegeling intact", "tap Afkeur", "tap Geen", "tap Save");
            Assert.Contains("Verzegeling: reden afkeur", Last("KeuringsResultaatView"));
            Run("tap Verzegeling intact", "tap Goed", "tap Save");
            Assert.DoesNotContain("Verzegeling: reden afkeur", Last("KeuringsResultaatView"));
            Run("tap Verzegeling intact", "tap Afkeur", "tap Geen", "tap Save", "tap 5 | Druk", "type 1 4", "tap Save", "back");
            Assert.Contains(AppResources.InspectionStatusNRUNoReason, mOutput.ToString());

            Run("", "tap Extra handelingen", "1", "y", "tap Artikelen", "tap 6", "type 8 a-100", "tap A-1003", "type 4 2", "tap 9", "back",
                "tap Adviesartikelen", "type 8 a-100", "tap A-1001", "tap 9", "back", "tap Resultaat", "type 9 Onderhoud uitvoeren");
            Assert.Contains(": Afgekeurd (choose)", Last("KeuringsResultaatView"));
            // The parts popup closed with back keeps the saved result open, as its Cancel does.
            Run("back", "back");
            Assert.False(mScreen.IsBusy, mOutput.ToString());
            Assert.Contains(": Afgekeurd (choose)", Last("KeuringsResultaatView"));
            Synced("back", "tap OK", "back", "back", "back", "menu", "tap Menu sync", "tap Sync");

            var store = Path.Combine(server, "server.db");
            const string resultaat = "(SELECT KeuringsResultaatId FROM KeuringsResultaat WHERE KeuringsObjectId = '2a53a5d9-0a4b-5f8a-98f7-d363b7271e05')";
            Assert.Equal(20L, Scalar(store, "SELECT StatusId FROM KeuringsResultaat WHERE KeuringsObjectId = '2a53a5d9-0a4b-5f8a-98f7-d363b7271e05'"));
            Assert.Equal("Afkeur", Scalar(store, $"SELECT Antwoord FROM KeuringsResultaatCheckList WHERE Vraag = 'Verzegeling intact' AND KeuringsResultaatId = {resultaat}"));
            Assert.Equal(6L, Scalar(store, $"SELECT COUNT(*) FROM KeuringsResultaatCheckList WHERE KeuringsResultaatId = {resultaat}"));
            // Druk below its >= 5 (its default answer replaced) is rejected.
            Assert.Equal("4|20", Scalar(store, $"SELECT Antwoord || '|' || StatusId FROM KeuringsResultaatCheckList WHERE Vraag = 'Druk' AND KeuringsResultaatId = {resultaat}"));
            Assert.Equal("A-1003", Scalar(store, $"SELECT Artikelnummer FROM KeuringsResultaatVervangenOnderdeel WHERE KeuringsResultaatId = {resultaat}"));
            Assert.Equal("A-1001", Scalar(store, $"SELECT ArtNummer FROM PartsRequest WHERE TypeId = 45 AND KrId = {resultaat}"));
        }
    }
}
