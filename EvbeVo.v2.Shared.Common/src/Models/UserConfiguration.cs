/*
 * Persists per-user settings in Xamarin.Essentials Preferences, reading storage on every get.
 * Guids are stored as strings and the user object as JSON text, and two keys differ from their
 * property names. UserConfigurationLegacy holds the same kinds of fields in memory only, with no
 * storage behind them.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class UserConfiguration
    {
        #pragma warning disable 8620 
        public Guid MedewerkerGuid
        {
            // Defaults to the text of Guid.Empty. Stored text that is not a Guid makes Guid.Parse
            // throw.
            get => System.Guid.Parse(Preferences.Get(nameof(MedewerkerGuid), Guid.Empty.ToString()));
            set => Preferences.Set(nameof(MedewerkerGuid), value.ToString());
        }

        public string InlogNaam
        {
            get => Preferences.Get(nameof(InlogNaam), string.Empty);
            set => Preferences.Set(nameof(InlogNaam), value);
        }

        public Guid MagazijnGuid
        {
            get => System.Guid.Parse(Preferences.Get(nameof(MagazijnGuid),Guid.Empty.ToString()));
            set => Preferences.Set(nameof(MagazijnGuid), value.ToString());
        }

        public string UserId
        {
            get => Preferences.Get(nameof(UserId), string.Empty);
            set => Preferences.Set(nameof(UserId), value);
        }

        public string Token
        {
            get => Preferences.Get(nameof(Token), string.Empty);
            set => Preferences.Set(nameof(Token), value);
        }

        public MobileServiceUser User
        {
            // With nothing stored, the default empty string deserializes to null.
            get => Newtonsoft.Json.JsonConvert.DeserializeObject<MobileServiceUser>(Preferences.Get("LoggedUser", ""));
            set => Preferences.Set("LoggedUser", Newtonsoft.Json.JsonConvert.SerializeObject(value));
        }

        public string Password
        {
            get => Preferences.Get("ww-tornevel", string.Empty);
            set => Preferences.Set("ww-tornevel", value);
        }

        public DateTimeOffset LastSyncDateTime
        {
            // Only value.DateTime is stored, so the offset is dropped. The getter rebuilds a
            // DateTimeOffset through the implicit conversion from DateTime.
            get => (DateTimeOffset)Preferences.Get(nameof(LastSyncDateTime), new DateTime(1970, 1, 1));
            set => Preferences.Set(nameof(LastSyncDateTime), value.DateTime);
        }
    }

    public class UserConfigurationLegacy
    {
        public Guid MedewerkerGuid { get; set; }
        public string InlogNaam { get; set; } = "";
        public Guid MagazijnGuid { get; set; }
        public MobileServiceUser User { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Starts at DateTimeOffset.MinValue, unlike the default of the stored version.
        /// </summary>
        public DateTimeOffset LastSyncDateTime { get; set; } = DateTimeOffset.MinValue;
    }
}
