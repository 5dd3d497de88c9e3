/*
 * Shows one PhotoListItem with its title. On activation it decodes the item's Base64 text into
 * bytes, exposes them as an ImageSource, and copies ImageTitle into Opmerkingen. Photo must be set
 * before the screen is activated.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Generic
{
    public class PhotoViewerViewModel : CYSANOScreen
    {
        public override string Title => AppResources.PhotoLabel;

        private PhotoListItem photo;
        private ImageSource mImage;
        private string mOpmerkingen;

        public PhotoListItem Photo
        {
            get => photo;
            set
            {
                if (Equals(photo, value)) return;
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        public ImageSource Image
        {
            get => mImage;
            set
            {
                if (Equals(mImage, value)) return;
                mImage = value;
                NotifyOfPropertyChange("Image");
            }
        }

        public string Opmerkingen
        {
            get => mOpmerkingen;
            set
            {
                // Ordinal comparison skips the notification when the text is unchanged, including
                // when both values are null.
                if (String.Equals(mOpmerkingen, value, StringComparison.Ordinal)) return;
                mOpmerkingen = value;
                NotifyOfPropertyChange("Opmerkingen");
            }
        }
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {

            // Runs on every activation. A null Photo throws here, and malformed Base64 makes
            // Convert throw a FormatException.
            var bytes = Convert.FromBase64String(Photo.Base64);
            // The factory returns a new stream over the same bytes on each call.
            Image = ImageSource.FromStream(() => new MemoryStream(bytes));
            Opmerkingen = Photo.ImageTitle;

            return Task.CompletedTask;
        }
    }
}
