/*
 * Exposes app settings as properties that read and write Xamarin.Essentials Preferences on every
 * access, holding no state of their own. Values with no native Preferences type are stored in
 * converted form: enums as ints, dictionaries as JSON text. Each get re-reads storage, so the
 * collections returned are newly deserialized objects. Changing one persists nothing until it is
 * assigned back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BruTile.Predefined;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class ConfigfileV2
    {
        public string SyncUrl
        {
            // Stored under a key other than the property name. Returns null when never set.
            get => Preferences.Get("TornevelSyncUrl", null);
            set => Preferences.Set("TornevelSyncUrl", value);
        }

        /// <summary>
        /// These nullable bools never read back null, and assigning null stores false.
        /// </summary>
        public bool? KeuringDirectOKAltijdTonen
        {
            get => Preferences.Get(nameof(KeuringDirectOKAltijdTonen), false);
            set => Preferences.Set(nameof(KeuringDirectOKAltijdTonen), value ?? false);
        }

        public bool? MailAfterSigningOff
        {
            get => Preferences.Get(nameof(MailAfterSigningOff), false);
            set => Preferences.Set(nameof(MailAfterSigningOff), value ?? false);
        }

        public KnownTileSource? MaptileSource
        {
            // The stored int is cast back without range checks. The setter reads value.Value, so
            // it needs a non-null value.
            get => (KnownTileSource)Preferences.Get(nameof(MaptileSource), 0);
            set => Preferences.Set(nameof(MaptileSource), (int)value.Value);
        }

        public bool? SaveMapToKeuringsObject
        {
            get => Preferences.Get(nameof(SaveMapToKeuringsObject), false);
            set => Preferences.Set(nameof(SaveMapToKeuringsObject), value ?? false);
        }

        public bool? AddBOMItemsOnExecuteProposal
        {
            get => Preferences.Get(nameof(AddBOMItemsOnExecuteProposal), false);
            set => Preferences.Set(nameof(AddBOMItemsOnExecuteProposal), value ?? false);
        }

        public Dictionary<string, List<PdaEntity>> Favorites
        {
            // A missing key falls back to an empty dictionary's JSON, so the first read gives an
            // empty dictionary. Assigning null stores the text null, which reads back as null.
            get => JsonConvert.DeserializeObject<Dictionary<string, List<PdaEntity>>>(Preferences.Get(nameof(Favorites), JsonConvert.SerializeObject(new Dictionary<string, List<PdaEntity>>())));
            set => Preferences.Set(nameof(Favorites), JsonConvert.SerializeObject(value));
        }

        public Dictionary<string, Dictionary<string, bool>> Blockades
        {
            // Same storage scheme as Favorites, with a bool per inner key.
            get => JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, bool>>>(Preferences.Get(nameof(Blockades), JsonConvert.SerializeObject(new Dictionary<string, Dictionary<string, bool>>())));
            set => Preferences.Set(nameof(Blockades), JsonConvert.SerializeObject(value));
        }

        public bool UseCache
        {
            get => Preferences.Get(nameof(UseCache), true);
            set => Preferences.Set(nameof(UseCache), value);
        }

        public bool ShowAnimations
        {
            get => Preferences.Get(nameof(ShowAnimations), true);
            set => Preferences.Set(nameof(ShowAnimations), value);
        }

        public bool CompletelyBlockEditingKenmerken{
            get => Preferences.Get(nameof(CompletelyBlockEditingKenmerken), false);
            set => Preferences.Set(nameof(CompletelyBlockEditingKenmerken), value);
        }

        [DefaultValue("")]
        public string BarcodeRegex
        {
            get => Preferences.Get(nameof(BarcodeRegex), string.Empty);
            set => Preferences.Set(nameof(BarcodeRegex), value);
        }

        public System.DateTime MergeDateTime
        {
            // Defaults to DateTime.MinValue when no merge time was ever stored.
            get => Preferences.Get(nameof(MergeDateTime), System.DateTime.MinValue);
            set => Preferences.Set(nameof(MergeDateTime), value);
        }

        public ServiceOrderListDefaultView ServiceOrderListDefaultView
        {
            // Kept as the enum's int, with 0 as the default when nothing is stored.
            get => (ServiceOrderListDefaultView)Preferences.Get(nameof(ServiceOrderListDefaultView), 0);
            set => Preferences.Set(nameof(ServiceOrderListDefaultView), (int)value);
        }
    }
}
