/*
 * Holds one profile line that pairs a question text with an answer string. Beside them sit a unit,
 * short numbers for ordering, group and line, optional links to an answer group and a checklist
 * question, three-state flags and an optional end date. Every setter follows the same pattern:
 * return when the value is equal, otherwise store it and pass the property name to the inherited
 * SendPropertyChanged. No setter reads, adjusts or checks any other property, so each field
 * changes on its own.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class KeuringsObjectProfiel : PdaEntity
    {
        #region Fields
        /// <summary>
        /// KoProfielId and KoObjectId are the only non-nullable Guid fields; the other Guid fields
        /// may be null.
        /// </summary>
        private Guid _koProfielId;
        private Guid _koObjectId;
        private string _vraag;
        private string _antwoord;
        private Guid? _antwoordGroepId;
        private string _eenheid;
        private short? _sortering;
        private short? _groepId;
        private short? _regelId;
        private Guid? _checkListVraagId;
        private bool? _antwIsDate;
        /// <summary>
        /// The answer-type flags are separate from _antwoord, which is always kept as a string
        /// whatever these flags say.
        /// </summary>
        private bool? _antwIsDecimal;
        private bool? _historie;
        private bool? _isEindDatum;
        private DateTime? _eindDatum;
        #endregion

        #region Mapped Properties
        public Guid KoProfielId
        {
            get => _koProfielId;
            set
            {
                if (_koProfielId == value) return;
                _koProfielId = value;
                SendPropertyChanged(nameof(KoProfielId));
            }
        }

        public Guid KoObjectId
        {
            get => _koObjectId;
            set
            {
                if (_koObjectId == value) return;
                _koObjectId = value;
                SendPropertyChanged(nameof(KoObjectId));
            }
        }

        public string Vraag
        {
            get => _vraag;
            set
            {
                if (_vraag == value) return;
                _vraag = value;
                SendPropertyChanged(nameof(Vraag));
            }
        }

        public string Antwoord
        {
            get => _antwoord;
            set
            {
                // The text is stored as given; the setter does not parse it or check it against
                // AntwIsDate or AntwIsDecimal.
                if (_antwoord == value) return;
                _antwoord = value;
                SendPropertyChanged(nameof(Antwoord));
            }
        }

        public Guid? AntwoordGroepId
        {
            get => _antwoordGroepId;
            set
            {
                if (_antwoordGroepId == value) return;
                _antwoordGroepId = value;
                SendPropertyChanged(nameof(AntwoordGroepId));
            }
        }

        public string Eenheid
        {
            get => _eenheid;
            set
            {
                if (_eenheid == value) return;
                _eenheid = value;
                SendPropertyChanged(nameof(Eenheid));
            }
        }

        /// <summary>
        /// short? holds values from -32768 to 32767, or null. Assigning 3 and then 3 again sends
        /// only one notification, and the same holds for null followed by null.
        /// </summary>
        public short? Sortering
        {
            get => _sortering;
            set
            {
                if (_sortering == value) return;
                _sortering = value;
                SendPropertyChanged(nameof(Sortering));
            }
        }

        public short? GroepId
        {
            get => _groepId;
            set
            {
                if (_groepId == value) return;
                _groepId = value;
                SendPropertyChanged(nameof(GroepId));
            }
        }

        public short? RegelId
        {
            get => _regelId;
            set
            {
                if (_regelId == value) return;
                _regelId = value;
                SendPropertyChanged(nameof(RegelId));
            }
        }

        public Guid? CheckListVraagId
        {
            get => _checkListVraagId;
            set
            {
                if (_checkListVraagId == value) return;
                _checkListVraagId = value;
                SendPropertyChanged(nameof(CheckListVraagId));
            }
        }

        /// <summary>
        /// The nullable bool has three states. Null is not equal to false here, so a change from
        /// null to false is reported as a change.
        /// </summary>
        public bool? AntwIsDate
        {
            get => _antwIsDate;
            set
            {
                if (_antwIsDate == value) return;
                _antwIsDate = value;
                SendPropertyChanged(nameof(AntwIsDate));
            }
        }

        public bool? AntwIsDecimal
        {
            get => _antwIsDecimal;
            set
            {
                if (_antwIsDecimal == value) return;
                _antwIsDecimal = value;
                SendPropertyChanged(nameof(AntwIsDecimal));
            }
        }

        public bool? Historie
        {
            get => _historie;
            set
            {
                if (_historie == value) return;
                _historie = value;
                SendPropertyChanged(nameof(Historie));
            }
        }

        /// <summary>
        /// IsEindDatum and EindDatum are set independently. Setting one neither sets nor clears the
        /// other, so either can hold a value while the other is null.
        /// </summary>
        public bool? IsEindDatum
        {
            get => _isEindDatum;
            set
            {
                if (_isEindDatum == value) return;
                _isEindDatum = value;
                SendPropertyChanged(nameof(IsEindDatum));
            }
        }

        public DateTime? EindDatum
        {
            get => _eindDatum;
            set
            {
                // Nullable DateTime equality compares Ticks only, so a change in DateTimeKind
                // alone is not reported.
                if (_eindDatum == value) return;
                _eindDatum = value;
                SendPropertyChanged(nameof(EindDatum));
            }
        }

        #endregion
    }
}
