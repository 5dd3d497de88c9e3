using System;
using System.IO;
using EvbeVo.v2.Client.Localization;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The agenda, contacts, time and drive registration from the start, on the host against the
    /// server stand-in (in-process, free 127.0.0.1 port), each slip answered by the code's own message.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class PlanningTimeJobTests : HostJob
    {
        [Fact]
        public void AgendaContactsShiftAndDrivesRunFromTheStart()
        {
            Environment.SetEnvironmentVariable("EVBEVO_LOCATION", "52.1558,5.3872");
            var server = FirstSync();

            // Contacts: the relation of today's order gets a mobile number and its place; a contact
            // without e-mail is refused by the code's rule; the debtor's contacts are listed.
            Run("menu", "tap Agenda", "tap Day", "tap SO-24002", "Contact", "type 11 06-98765432", "tap 15", "y", "tap Contact", "tap Smit", "type 8  ", "back");
            Assert.Contains(string.Format(AppResources.XMayNotBeEmpty, AppResources.EmailLabel), mOutput.ToString());
            Run("n", "type 8 ria.smit@vandijk.example", "back");
            Assert.Contains("ria.smit@vandijk.example", Last("Contactpersonen"));
            Run("back", "tap 4", "tap Contact");
            Assert.Contains("Noordhuis", Last("Contactpersonen"));
            Run("back", "back");
            Assert.Equal("06-98765432", Local("SELECT Mobiel FROM Relatie WHERE Naam = 'Garage Van Dijk'"));

            // Agenda: the course two days ahead repeats on Monday to Saturday for a week: six dates,
            // none on a Sunday; a repeat date is not opened.
            Run("tap 7", "tap 7", "tap Cursus", "type 12 Cursus BHV deel 1", "tap Repeat appointment", "tap 4", "tap 6", "tap 8", "tap 10", "tap 12", "tap 18", "y", "back");
            Assert.Equal(6L, Local("SELECT COUNT(*) FROM AfspraakDatum WHERE AfspraakId LIKE '4f1e8a90-2c3b-5d7e-9f60-1a2b3c4d5e02' AND deleted = 0"));
            Assert.Equal(0L, Local("SELECT COUNT(*) FROM AfspraakDatum WHERE AfspraakId LIKE '4f1e8a90-2c3b-5d7e-9f60-1a2b3c4d5e02' AND strftime('%w', datumVan, 'unixepoch') = '0'"));
            Run("tap 7");
            if (!Last("CalendarView").Contains("Cursus"))
                Run("tap 7");
            Run("tap Cursus");
            Assert.Contains("_Dit is een herhaaldatum", mOutput.ToString());

            // A new appointment: a start after the end moves the end (the code's rule) and its editor
            // shows it; a time typed there afterwards is saved.
            Run("", "tap (toolbar) Add", "type 9 11:00", "type 8 12:00");
            Assert.Contains("[9] time 13:00", Last("Agenda item"));
            Run("type 9 14:00", "back");
            Assert.Contains("12:00 - 14:00", Last("CalendarView"));

            // Time registration: the shift starts with its drive; a drive without a from-address and
            // a shift stopped with an open activity get the code's messages; the stop syncs.
            Run("menu", "tap Time registration", "tap Start", "y", "tap OK");
            Assert.Contains("Van adres niet ingevuld!", mOutput.ToString());
            Run("ok", "tap 4", "Thuis Amersfoort", "type 7 12500", "tap OK", "tap 2", "tap 1", "Werk", "tap OK", "tap 6", "Stationsweg 5 Amersfoort", "type 10 12530", "tap OK", "tap 3");
            Assert.Contains(AppResources.TimetableOverviewViewModel_Eerst_activeiten_afronden_, mOutput.ToString());
            Synced("ok", "tap 6", "tap 3", "y", "type 10 12545", "tap OK");
            var store = Path.Combine(server, "server.db");
            Assert.Equal(1L, Scalar(store, "SELECT COUNT(*) FROM WorkShift WHERE StopTime IS NOT NULL"));
            Assert.Equal(3L, Scalar(store, "SELECT COUNT(*) FROM DriveRegistration"));
            Assert.Equal(6L, Scalar(store, "SELECT COUNT(*) FROM AfspraakDatum WHERE AfspraakId LIKE '4f1e8a90-2c3b-5d7e-9f60-1a2b3c4d5e02' AND deleted = 0"));

            // Drive registration: the day's drives, from home to the order and on.
            Run("menu", "tap Mileage registration");
            Assert.Contains("Thuis Amersfoort | Stationsweg 5 Amersfoort | 12500 | 12530", Last("DriveRegistrationOverviewView"));

            // The trip given the other car keeps it when only its note is edited.
            Run("tap | 12500 | 12530", "tap 1", "tap VZ-456-K", "tap OK", "tap | 12500 | 12530", "type 13 Via de groothandel", "tap OK");
            Assert.Equal("VZ-456-K", Local("SELECT LicensePlate FROM DriveRegistration WHERE Remarks = 'Via de groothandel'"));
        }
    }
}
