/*
 * Holds one int key and a description string as a PdaEntity, and notifies only on real changes.
 */
using EvbeVo.v2.Shared.Common.Models;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class BestelStatus : PdaEntity
    {
        private int _BestelStatusId;
        private string _Omschrijving;

        public int BestelStatusId
        {
            get => _BestelStatusId;
            set
            {
                // The int key defaults to 0 on a new instance, so assigning 0 first raises no
                // notification.
                if (_BestelStatusId == value)
                {
                    return;
                }

                _BestelStatusId = value;
                NotifyPropertyChanged();
            }
        }
        public string Omschrijving
        {
            get => _Omschrijving;
            set
            {
                if (_Omschrijving == value)
                {
                    return;
                }

                _Omschrijving = value;
                NotifyPropertyChanged();
            }
        }
    }
}
