/*
 * A Caliburn.Micro screen that exposes five bindable values: a string, a collection, a number, a
 * status-text pair and a flag. Each setter stores the new value and raises PropertyChanged only
 * when it differs from the stored one, so bound views refresh only on real changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public class KeuringsObjectBulkCopyViewModel
        : Screen
    {
        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                // Ordinal comparison is case-sensitive, so "abc" replaced by "ABC" still notifies.
                // Two nulls count as equal.
                if (string.Equals(serialNumber, value, StringComparison.Ordinal)) return;
                serialNumber = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SerialNumber)));
            }
        }

        public ObservableCollection<object> KrDataSource
        {
            get => krDataSource;
            set
            {
                // Assigning a different collection instance notifies. Adding or removing items is
                // reported by the collection itself, not by this property.
                if (Equals(krDataSource, value)) return;
                krDataSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(KrDataSource)));
            }
        }

        public int Count
        {
            get => count;
            set
            {
                if (count == value) return;
                count = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            }
        }

        public KeyValuePair<KeuringsStatus, string> KrStatus
        {
            get => krStatus;
            set
            {
                // The key and the text are both compared, so changing only the text still
                // notifies.
                if (EqualityComparer<KeyValuePair<KeuringsStatus, string>>.Default.Equals(krStatus, value)) return;
                krStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(KrStatus)));
            }
        }

        public bool OnBasisOfChecklist
        {
            get => onBasisOfChecklist;
            set
            {
                if (onBasisOfChecklist == value) return;
                onBasisOfChecklist = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OnBasisOfChecklist)));
            }
        }
        
        /// <summary>
        /// Until set, these hold null, 0, a default pair and false.
        /// </summary>
        private string serialNumber;
        private ObservableCollection<object> krDataSource;
        private int count;
        private KeyValuePair<KeuringsStatus, string> krStatus;
        private bool onBasisOfChecklist;
    }
}
