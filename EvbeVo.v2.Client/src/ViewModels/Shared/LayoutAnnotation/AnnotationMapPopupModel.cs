/*
 * Holds an identifier and description for a map annotation popup, raising PropertyChanged only
 * when a stored value actually changes.
 */
using PropertyChanged;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation
{
    public class AnnotationMapPopupModel : INotifyPropertyChanged
    {
        Guid id;
        /// <summary>
        /// AutoGenerateField false keeps Id out of automatically generated display fields.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Guid Id
        {
            get => id;
            set
            {
                if (id == value) return;

                id = value;
                OnPropertyChanged();
            }
        }

        string description;
        public string Description
        {
            get => description;
            set
            {
                // Ordinal comparison counts a change in letter case as a change and treats two
                // nulls as equal.
                if (string.Equals(description, value, StringComparison.Ordinal)) return;

                description = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling setter's name, such as "Description"; the
            // null-conditional skips the call when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
