/*
 * A tree node for binding, whose SubItems hold child nodes of the same type so nodes nest to any
 * depth. Each setter compares the new value with the stored one, returns early when they match,
 * and otherwise stores it and raises PropertyChanged with the property's name.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.ViewModels.Documentbeheer
{
    public class DocumentBeheerTreeItemViewModel : INotifyPropertyChanged
    {
        private DocumentBeheer source;
        private DocumentBeheerSoort soort;
        /// <summary>
        /// Starts as an empty collection, so a new node has no children rather than null. Adding to
        /// or removing from it raises only the collection's own change events, while assigning a
        /// new collection raises PropertyChanged for SubItems.
        /// </summary>
        private ObservableCollection<DocumentBeheerTreeItemViewModel> subItems = new ObservableCollection<DocumentBeheerTreeItemViewModel>();
        private string name;
        private string icon;
        private System.DateTime date;
        private string group;
        private string key;
        private bool isDocument;

        public DocumentBeheer Source
        {
            get => source;
            set
            {
                // object.Equals treats two nulls as equal and otherwise defers to the type's own
                // Equals.
                if (Equals(source, value))
                    return;
                source = value;
                OnPropertyChanged();
            }
        }

        public DocumentBeheerSoort Soort
        {
            get => soort;
            set
            {
                if (Equals(soort, value))
                    return;
                soort = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<DocumentBeheerTreeItemViewModel> SubItems
        {
            get => subItems;
            set
            {
                if (Equals(subItems, value))
                    return;
                subItems = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => name;
            set
            {
                // Ordinal comparison is exact and case-sensitive, so changing "a" to "A" still
                // raises the event.
                if (string.Equals(name, value, System.StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged();
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                if (string.Equals(icon, value, System.StringComparison.Ordinal))
                    return;
                icon = value;
                OnPropertyChanged();
            }
        }

        public System.DateTime Date
        {
            get => date;
            set
            {
                // DateTime equality compares ticks only, so a value that differs only in Kind
                // counts as unchanged and raises nothing.
                if (System.DateTime.Equals(date, value))
                    return;
                date = value;
                OnPropertyChanged();
            }
        }

        public string Group
        {
            get => group;
            set
            {
                if (string.Equals(group, value, System.StringComparison.Ordinal))
                    return;
                group = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key
        {
            get => key;
            set
            {
                if (string.Equals(key, value, System.StringComparison.Ordinal))
                    return;
                key = value;
                OnPropertyChanged();
            }
        }

        public bool IsDocument
        {
            get => isDocument;
            set
            {
                if (isDocument == value)
                    return;
                isDocument = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, for example "Key" from the Key
        /// setter. Each setter calls this after assigning the field, so handlers read the new
        /// value. The null check skips raising when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
