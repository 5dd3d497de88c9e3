/*
 * Stores a setting entry tied to a user and a device: an optional user id, a device identifier
 * string, a description, an optional integer setting key and a text value. Every setter returns
 * without side effects when the new value equals the stored one. Otherwise it stores the value and
 * passes an expression naming the property to the inherited OnPropertyChanged.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class PdaInstellingenGebr_device : EvbeVo.v2.Shared.Common.Models.CustomIdPdaEntity
    {
        private int privateId;
        private Guid? privateGebruikerId;
        private string privateDeviceId;
        private string privateOmschrijving;
        private int? privateSettingkey;
        private string privateValue;

        public int Id
        {
            get { return privateId;}
            set
            {
                if (privateId == value)
                    return;

                privateId = value;

                OnPropertyChanged(() => Id);
            }
        }

        public Guid? GebruikerId
        {
            get { return privateGebruikerId;}
            set
            {
                // Two nulls compare equal, so assigning null to an unset user id sends no
                // notification. Going from null to any Guid, including Guid.Empty, does notify.
                if (Nullable.Equals(privateGebruikerId, value))
                    return;

                privateGebruikerId = value;

                OnPropertyChanged(() => GebruikerId);
            }
        }

        public string DeviceId
        {
            get { return privateDeviceId;}
            set
            {
                // Ordinal comparison treats device ids that differ only in letter case as
                // different values, so such an assignment notifies.
                if (string.Equals(privateDeviceId, value, StringComparison.Ordinal))
                    return;

                privateDeviceId = value;

                OnPropertyChanged(() => DeviceId);
            }
        }

        public string Omschrijving
        {
            get { return privateOmschrijving;}
            set
            {
                if (string.Equals(privateOmschrijving, value, StringComparison.Ordinal))
                    return;

                privateOmschrijving = value;

                OnPropertyChanged(() => Omschrijving);
            }
        }

        public int? Settingkey
        {
            get { return privateSettingkey;}
            set
            {
                // Null and 0 are distinct values here, so changing one to the other counts as a
                // change and notifies.
                if (Nullable.Equals(privateSettingkey, value))
                    return;

                privateSettingkey = value;

                OnPropertyChanged(() => Settingkey);
            }
        }

        public string Value
        {
            get { return privateValue;}
            set
            {
                if (string.Equals(privateValue, value, StringComparison.Ordinal))
                    return;

                privateValue = value;

                OnPropertyChanged(() => Value);
            }
        }
    }
}
