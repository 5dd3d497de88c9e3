/*
 * Holds one article line as a bindable model for a Syncfusion data form. Every setter compares the
 * new value with the stored one and raises PropertyChanged only when they differ, so re-assigning
 * the same value causes no UI refresh. The attributes decide how the form shows each property:
 * read-only fields, hidden labels, currency and percent formatting, and one property left out of
 * the form.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using EvbeVo.v2.Client.Extensions.Annotations;
using Syncfusion.XForms.DataForm;

namespace EvbeVo.v2.Client.ViewModels.Article
{
    public class Artikel : INotifyPropertyChanged
    {
        private string nummer;
        private string artikelnummerFabrikant;
        private string omschrijving;
        private decimal? verkoopprijs;
        private decimal aantal;
        private decimal? korting;
        private bool isPartRequest;

        /// <summary>
        /// Editable(false) makes the data form show the number as read-only, and ShowLabel = false
        /// shows the value without a caption.
        /// </summary>
        [Editable(false)]
        [DisplayOptions(ShowLabel = false)]
        public string Nummer
        {
            get { return this.nummer; }
            set
            {
                // Ordinal comparison is case-sensitive, so changing "abc" to "ABC" counts as a
                // change and raises the event; null to null does not.
                if (string.Equals(this.nummer, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.nummer = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Nummer)));
            }
        }

        [Editable(false)]
        [DisplayOptions(ShowLabel = false)]
        public string ArtikelnummerFabrikant
        {
            get { return this.artikelnummerFabrikant; }
            set
            {
                if (string.Equals(this.artikelnummerFabrikant, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.artikelnummerFabrikant = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ArtikelnummerFabrikant)));
            }
        }

        [Editable(false)]
        [DisplayOptions(ShowLabel = false, RowSpan = 2)]
        public string Omschrijving
        {
            get { return this.omschrijving; }
            set
            {
                if (string.Equals(this.omschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.omschrijving = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Omschrijving)));
            }
        }

        [Editable(false)]
        [DataType(DataType.Currency)]
        public decimal? Verkoopprijs
        {
            get { return this.verkoopprijs; }
            set
            {
                // The static Equals compares the boxed decimals by value, so 1.0m to 1.00m raises
                // no event, while null to 0 does.
                if (Equals(this.verkoopprijs, value))
                {
                    return;
                }

                this.verkoopprijs = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Verkoopprijs)));
            }
        }

        public decimal Aantal
        {
            get { return this.aantal; }
            set
            {
                if (Equals(this.aantal, value))
                {
                    return;
                }

                this.aantal = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Aantal)));
            }
        }

        /// <summary>
        /// "Percent" is a custom data type name, not a DataType enum member, and tells the form how
        /// to format the discount.
        /// </summary>
        [DataType("Percent")]
        public decimal? Korting
        {
            get { return this.korting; }
            set
            {
                if (Equals(this.korting, value))
                {
                    return;
                }

                this.korting = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Korting)));
            }
        }

        /// <summary>
        /// AutoGenerateField = false keeps this flag out of the generated form, but its setter
        /// still notifies listeners.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool IsPartRequest
        {
            get { return this.isPartRequest; }
            set
            {
                if (this.isPartRequest == value)
                {
                    return;
                }

                this.isPartRequest = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsPartRequest)));
            }
        }

        /// <summary>
        /// UsedImplicitly marks the event as used even though no code in this class subscribes to
        /// it.
        /// </summary>
        [UsedImplicitly]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional invoke reads the handler once and does nothing when no one is
            // subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
