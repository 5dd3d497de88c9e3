/*
 * Stores a group code with its description, two display flags and two cost fields, and raises
 * OnPropertyChanged only when a value really changes. ArticleGroup and Description are read-only
 * aliases, so the setters they mirror also raise change events under the alias names.
 * ThirdLanguageDescription reads Omschrijving whenever its own stored text is null, empty or
 * whitespace, which is why the Omschrijving setter also notifies ThirdLanguageDescription.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelArtikelGroep : PdaEntity
    {
        #region Fields

        private string artikelGroep;
        private string omschrijving;
        private bool tonen;
        private bool? toonOpPickList;
        private string kostendrager;
        private string kostenplaats;

        /// <summary>
        /// Holds only the explicitly set text; callers read it through ThirdLanguageDescription,
        /// which may substitute Omschrijving.
        /// </summary>
        private string mThirdLanguageDescription;

        #endregion

        #region Properties

        public string ArtikelGroep
        {
            get => artikelGroep;
            set
            {
                // String != is an ordinal, case-sensitive comparison, so changing only letter case
                // counts as a change.
                if (artikelGroep != value)
                {
                    artikelGroep = value;
                    OnPropertyChanged(nameof(ArticleGroup));
                    OnPropertyChanged(nameof(ArtikelGroep));
                }
            }
        }

        public string ArticleGroup => ArtikelGroep;

        public string Omschrijving
        {
            get => omschrijving;
            set
            {
                if (omschrijving != value)
                {
                    omschrijving = value;
                    // The alias and the fallback property are notified as well, because both
                    // return Omschrijving and would otherwise show a stale value to bound
                    // listeners.
                    OnPropertyChanged(nameof(Description));
                    OnPropertyChanged(nameof(ThirdLanguageDescription));
                    OnPropertyChanged(nameof(Omschrijving));
                }
            }
        }

        public string Description => Omschrijving;

        public bool Tonen
        {
            get => tonen;
            set
            {
                if (tonen != value)
                {
                    tonen = value;
                    OnPropertyChanged(nameof(Tonen));
                }
            }
        }

        public bool? ToonOpPickList
        {
            get => toonOpPickList;
            set
            {
                // Nullable bool gives three states; null against false counts as a change.
                if (!Equals(toonOpPickList, value))
                {
                    toonOpPickList = value;
                    OnPropertyChanged(nameof(ToonOpPickList));
                }
            }
        }

        public string Kostendrager
        {
            get => kostendrager;
            set
            {
                if (kostendrager != value)
                {
                    kostendrager = value;
                    OnPropertyChanged(nameof(Kostendrager));
                }
            }
        }

        public string Kostenplaats
        {
            get => kostenplaats;
            set
            {
                if (kostenplaats != value)
                {
                    kostenplaats = value;
                    OnPropertyChanged(nameof(Kostenplaats));
                }
            }
        }

        /// <summary>
        /// Same fallback rule as on articles: blank stored text reads as Omschrijving.
        /// </summary>
        public string ThirdLanguageDescription
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
                {
                    return Omschrijving;
                }

                return mThirdLanguageDescription;
            }
            set
            {
                // The comparison uses the effective value, not the field: with Omschrijving "Pomp"
                // and nothing stored, assigning "Pomp" is treated as no change and leaves the
                // field blank, so a later Omschrijving of "Klep" makes this read "Klep". Assigning
                // null or whitespace while text "X" is stored clears it, and it then reads
                // Omschrijving again.
                if (ThirdLanguageDescription != value)
                {
                    mThirdLanguageDescription = value;

                    OnPropertyChanged(nameof(ThirdLanguageDescription));
                }
            }
        }

        #endregion
    }
}
