/*
 * Holds bindable data for the planning calendar: `CalendarItem` describes one appointment as shown
 * in a Syncfusion schedule, and `dbCalendarItem`, reached through `CalendarItem.Afspraak`, holds
 * the appointment's stored fields. Both classes follow the same pattern. Each setter compares the
 * new value with the backing field, returns early when they are equal, and otherwise stores the
 * value and calls `OnPropertyChanged1`. `OnPropertyChanged1` fills in the property name from the
 * caller. As a result, a binding is notified only for real changes, and only for the property that
 * changed.
 */
using EvbeVo.v2.Client.Extensions.Annotations;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Planning
{
    /// <summary>
    /// Display model for one schedule appointment. It carries the text, time span, colour, style
    /// and recurrence data.
    /// </summary>
    public class CalendarItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _eventDesc;
        private DateTime _from;
        private DateTime _to;
        private Color _color;

        /// <summary>
        /// `_style` and `_calendar` hold references. Their setters compare with `object.Equals`, so
        /// equality follows the type's own `Equals`.
        /// </summary>
        private Syncfusion.SfSchedule.XForms.AppointmentStyle _style;
        private dbCalendarItem _calendar;
        private bool _isReccursive;
        private string _recurrenceRule;

        public string EventDesc
        {
            get { return _eventDesc; }
            set
            {
                // Static `string.Equals` compares ordinally and treats two nulls as equal, so
                // setting null over null raises nothing.
                if (string.Equals(_eventDesc, value))
                    return;

                _eventDesc = value;
                OnPropertyChanged1();

            }
        }

        public System.DateTime From
        {
            get { return _from; }
            set
            {
                // `DateTime` equality compares ticks only and ignores `Kind`. A UTC and a local
                // value with the same ticks count as equal, and no event is raised.
                if (DateTime.Equals(_from, value))
                    return;

                _from = value;
                OnPropertyChanged1();
            }
        }

        public DateTime To
        {
            get { return _to; }
            set
            {
                if (DateTime.Equals(_to, value))
                    return;

                _to = value;
                OnPropertyChanged1();
            }
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                // `Color` is a value type, so `==` compares the colour values rather than
                // references.
                if (_color == value)
                    return;

                _color = value;
                OnPropertyChanged1();
            }
        }

        public Syncfusion.SfSchedule.XForms.AppointmentStyle Style
        {
            get { return _style; }
            set
            {
                // `object.Equals` handles null on either side, so clearing an already-null style
                // raises nothing.
                if (object.Equals(_style, value))
                    return;

                _style = value;
                OnPropertyChanged1();
            }
        }

        /// <summary>
        /// `Afspraak` is backed by `_calendar`. Replacing it with a different instance raises a
        /// change for `Afspraak` only, not for the fields inside it.
        /// </summary>
        public dbCalendarItem Afspraak
        {
            get { return _calendar; }
            set
            {
                if (object.Equals(_calendar, value))
                    return;

                _calendar = value;
                OnPropertyChanged1();
            }
        }

        /// <summary>
        /// `IsRecursive` and `RecurrenceRule` are set separately. Nothing here keeps them
        /// consistent with each other.
        /// </summary>
        public bool IsRecursive
        {
            get
            {
                return _isReccursive;
            }
            set
            {
                if (_isReccursive == value)
                    return;

                _isReccursive = value;
                OnPropertyChanged1();
            }
        }

        public string RecurrenceRule
        {
            get { return _recurrenceRule; }
            set
            {
                if (string.Equals(_recurrenceRule, value))
                    return;

                _recurrenceRule = value;
                OnPropertyChanged1();
            }
        }

        /// <summary>
        /// Both time zone ids are fixed, read-only values, so every item reports the same zone for
        /// its start and end.
        /// </summary>
        public string FromTZ { get; } = "Central European Standard Time";

        public string ToTZ { get; } = "Central European Standard Time";



        /// <summary>
        /// Every field keeps its default. Strings and references start as null, `From` and `To`
        /// start as `DateTime.MinValue`, and the flag starts as false until the setters run.
        /// </summary>
        public CalendarItem()
        {
        }

        /// <summary>
        /// `CallerMemberName` supplies the calling setter's name, so for example the `From` setter
        /// raises "From". The null-conditional call skips raising when no handler is attached.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged1([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Stored appointment record. Most fields are nullable, so an absent date, id or colour stays
    /// null rather than taking a default value.
    /// </summary>
    public class dbCalendarItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These fields back the properties below one-to-one. Each one changes only through its
        /// setter, so every change is announced.
        /// </summary>
        private Guid? _afspraakId;
        private Guid? _itemID;
        private DateTime? _datumVan;
        private DateTime? _datumTot;
        private bool _geheleDag;
        private string _opmerking;
        private string _relatie;
        private string _adres;
        private string _postcode;
        private string _plaats;
        private string _activiteit;
        private int? _activiteitKleur;
        private string _status;
        private int? _statuskleur;
        private string _orderNr;
        private bool _isHerhaling;

        public Guid? afspraakId
        {
            get
            {
                return _afspraakId;
            }
            set
            {
                // `Nullable.Equals` treats two nulls as equal and null versus a value as
                // different. Null to null raises nothing, while null to a Guid raises a change.
                if (Nullable.Equals(_afspraakId, value)) 
                    return;

                _afspraakId = value;
                OnPropertyChanged1();
            }
        }


        public Guid? ItemID
        {
            get
            {
                return _itemID;
            }
            set
            {
                if (Nullable.Equals(_itemID, value)) 
                    return;

                _itemID = value;
                OnPropertyChanged1();
            }
        }


        public DateTime? datumVan
        {
            get
            {
                return _datumVan;
            }
            set
            {
                // Dates compare on ticks once both have values, so resetting the same moment
                // raises no event.
                if (Nullable.Equals(_datumVan, value)) 
                    return;

                _datumVan = value;
                OnPropertyChanged1();
            }
        }


        public DateTime? datumTot
        {
            get
            {
                return _datumTot;
            }
            set
            {
                if (Nullable.Equals(_datumTot, value)) 
                    return;

                _datumTot = value;
                OnPropertyChanged1();
            }
        }


        public bool geheleDag
        {
            get
            {
                return _geheleDag;
            }
            set
            {
                // Plain `bool` comparison, so repeating the same value is ignored.
                if (_geheleDag == value)
                    return;

                _geheleDag = value;
                OnPropertyChanged1();
            }
        }


        public string Opmerking
        {
            get
            {
                return _opmerking;
            }
            set
            {
                // The comparison is ordinal and case-sensitive, so changing "abc" to "Abc" raises
                // a change.
                if (string.Equals(_opmerking, value)) 
                    return;

                _opmerking = value;
                OnPropertyChanged1();
            }
        }

        public string Relatie
        {
            get
            {
                return _relatie;
            }
            set
            {
                if (string.Equals(_relatie, value)) 
                    return;

                _relatie = value;
                OnPropertyChanged1();
            }
        }


        public string Adres
        {
            get
            {
                return _adres;
            }
            set
            {
                if (string.Equals(_adres, value)) 
                    return;

                _adres = value;
                OnPropertyChanged1();
            }
        }


        public string Postcode
        {
            get
            {
                return _postcode;
            }
            set
            {
                if (string.Equals(_postcode, value)) 
                    return;

                _postcode = value;
                OnPropertyChanged1();
            }
        }


        public string Plaats
        {
            get
            {
                return _plaats;
            }
            set
            {
                if (string.Equals(_plaats, value)) 
                    return;

                _plaats = value;
                OnPropertyChanged1();
            }
        }


        public string Activiteit
        {
            get
            {
                return _activiteit;
            }
            set
            {
                if (string.Equals(_activiteit, value)) 
                    return;

                _activiteit = value;
                OnPropertyChanged1();
            }
        }


        public int? ActiviteitKleur
        {
            get
            {
                return _activiteitKleur;
            }
            set
            {
                // Colour numbers are nullable `int`. Null means no colour stored, and
                // `Nullable.Equals` handles both nulls and value changes.
                if (Nullable.Equals(_activiteitKleur, value)) 
                    return;

                _activiteitKleur = value;
                OnPropertyChanged1();
            }
        }


        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (string.Equals(_status, value)) 
                    return;

                _status = value;
                OnPropertyChanged1();
            }
        }


        public int? Statuskleur
        {
            get
            {
                return _statuskleur;
            }
            set
            {
                // Same nullable comparison as the activity colour. Null to 0 counts as a change.
                if (Nullable.Equals(_statuskleur, value)) 
                    return;

                _statuskleur = value;
                OnPropertyChanged1();
            }
        }


        public string OrderNr
        {
            get
            {
                return _orderNr;
            }
            set
            {
                // A null order number and an empty one differ under `string.Equals`, so switching
                // between them raises a change.
                if (string.Equals(_orderNr, value)) 
                    return;

                _orderNr = value;
                OnPropertyChanged1();
            }
        }

        public bool IsHerhaling
        {
            get
            {
                return _isHerhaling;
            }
            set
            {
                // Same `bool` guard as `geheleDag`. The value is independent of any other field in
                // this class.
                if (_isHerhaling == value)
                    return;

                _isHerhaling = value;
                OnPropertyChanged1();
            }
        }

        /// <summary>
        /// A separate copy of the helper from `CalendarItem`, so each class raises its own
        /// `PropertyChanged` event.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged1([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
