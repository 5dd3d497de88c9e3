/*
 * Holds a version number and an optional second version number as shorts. Each setter skips equal
 * values; otherwise it stores the value and reports the change through the inherited
 * OnPropertyChanged.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class Versie : PdaEntity
    {
        public short Versienummer
        {
            get => _versienummer;
            set
            {
                if (_versienummer == value)
                {
                    return;
                }

                _versienummer = value;
                OnPropertyChanged(nameof(Versienummer));
            }
        }
        private short _versienummer;

        public short? VersienummerDbserver
        {
            get => _versienummerDbserver;
            set
            {
                // Lifted short? comparison: null and 0 differ, so moving between them notifies.
                // The non-nullable Versienummer instead starts at 0.
                if (_versienummerDbserver == value)
                {
                    return;
                }

                _versienummerDbserver = value;
                OnPropertyChanged(nameof(VersienummerDbserver));
            }
        }
        private short? _versienummerDbserver;
    }
}
