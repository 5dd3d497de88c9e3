/*
 * Holds four bindable values for a parent object entry (an optional id, a number, a description
 * and a location path) and raises PropertyChanged for a property only when its value really
 * changes. Each setter compares the old and new value first, so assigning the same value again
 * sends no notification.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reactive;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public class ParentObjectListItem : INotifyPropertyChanged
    {
        private Guid? itemId;
        private string nummer;
        private string omschrijving;
        private string lokatiePad;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid? ItemId
        {
            get { return itemId; }
            set
            {
                // Nullable.Equals treats two nulls as equal, so null over null stays silent, while
                // null against a Guid counts as a change.
                if (Nullable.Equals(itemId, value))
                    return;
                itemId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ItemId)));
            }
        }

        public string Nummer
        {
            get { return nummer; }
            set
            {
                // The ordinal comparison is case-sensitive, so "a1" to "A1" notifies, and null to
                // an empty string also counts as a change.
                if (string.Equals(nummer, value, StringComparison.Ordinal))
                    return;
                nummer = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Nummer)));
            }
        }

        public string Omschrijving
        {
            get { return omschrijving; }
            set
            {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal))
                    return;
                omschrijving = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Omschrijving)));
            }
        }

        public string LokatiePad
        {
            get { return lokatiePad; }
            set
            {
                if (string.Equals(lokatiePad, value, StringComparison.Ordinal))
                    return;
                lokatiePad = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LokatiePad)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional call lets setters run before any binding has subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
