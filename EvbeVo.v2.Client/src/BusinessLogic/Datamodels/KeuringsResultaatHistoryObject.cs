/*
 * A bindable snapshot of one inspection result for history lists. The constructor copies the
 * scalar fields from a KeuringsResultaat, and each setter raises PropertyChanged only when its
 * value actually changes. AdviesList and AdviesArtikelen are not filled by the constructor and
 * stay empty or null until a caller sets them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Annotations;

namespace EvbeVo.v2.Client.BusinessLogic.Datamodels
{
    public class KeuringsResultaatHistoryObject : INotifyPropertyChanged
    {
        private List<string> _adviesList = new List<string>();
        public List<string> AdviesList { get => _adviesList; 
            set
            {
                // Equals on two lists compares references, so assigning a new list with the same
                // content still raises change events.
                if (Equals(_adviesList, value))
                {
                    return;
                }

                _adviesList = value;
                // Raises a change for AdviesArtikelen as well, although that field itself is not
                // updated here; bound text is simply re-read.
                OnPropertyChanged(nameof(AdviesArtikelen));
                OnPropertyChanged(nameof(AdviesList));
            } }
        private Guid _keuringsResultaatId;

        public Guid KeuringsResultaatId { get => _keuringsResultaatId; set { if (_keuringsResultaatId == value) { return; } _keuringsResultaatId = value; OnPropertyChanged(); } }


        private DateTime? _keuringsdatum;
        public DateTime? Keuringsdatum { get => _keuringsdatum; set
            {
                // Static Equals on boxed nullable dates compares values, so two nulls or two equal
                // dates skip the notification.
                if (Equals(_keuringsdatum, value))
                {
                    return;
                }

                _keuringsdatum = value;
                OnPropertyChanged();
            }
        }

        private string _status;

        public string Status
        {
            get => _status;
            set
            {
                // A culture-invariant comparison treats null and null as equal but null and "" as
                // different, so a change between them still raises an event.
                if (string.Equals(_status, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _status = value;
                OnPropertyChanged();
            }
        }

        private string _keurmeester;

        public string Keurmeester
        {
            get => _keurmeester;
            set
            {
                if (string.Equals(_keurmeester, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _keurmeester = value;
                OnPropertyChanged();
            }
        }

        private string _vervolgaktie;

        public string Vervolgaktie
        {
            get => _vervolgaktie;
            set
            {
                if (string.Equals(_vervolgaktie, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _vervolgaktie = value;
                OnPropertyChanged();
            }
        }

        private string _opmerkingen;

        public string Opmerkingen
        {
            get => _opmerkingen;
            set
            {
                if (string.Equals(_opmerkingen, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _opmerkingen = value;
                OnPropertyChanged();
            }
        }

        private string _adviesArtikelen;

        public string AdviesArtikelen
        {
            get => _adviesArtikelen;
            set
            {
                if (string.Equals(_adviesArtikelen, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _adviesArtikelen = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting the properties here raises PropertyChanged, but nobody can be subscribed yet, so
        /// the event is null and nothing is invoked.
        /// </summary>
        public KeuringsResultaatHistoryObject(KeuringsResultaat OriginalKR)
        {
            KeuringsResultaatId = OriginalKR.KeuringsResultaatId;
            Keuringsdatum = OriginalKR.Keuringsdatum;
            Status = OriginalKR.Status;
            Keurmeester = OriginalKR.Keurmeester;
            Opmerkingen = OriginalKR.Opmerkingen;
            Vervolgaktie = OriginalKR.Vervolgaktie;
                 
            
        }
        
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the setter's property name when no name is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
