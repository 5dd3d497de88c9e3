/*
 * Loads the photos of one inspection result from the mobile service and shows them as a tappable
 * gallery, opening a single photo in a viewer when tapped. The navigating code sets
 * KeuringsResultaatId first; activation then runs LoadPhotos, which calls the API once and turns
 * each Base64 payload into a stream-backed image in Photos. Errors are logged and reported to the
 * user with a localized alert rather than thrown. Tapping an item passes that PhotoListItem to
 * PhotoViewerViewModel through the navigator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using PropertyChanged;
using Xamarin.Forms;
using ILog = Caliburn.Micro.ILog;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public class KeuringsResultaatGalleryViewModel : CYSANOScreen
    {
        private readonly IPdaMobileServiceClient mPdaMobileServiceClient;
        /// <summary>
        /// Guid.Empty means no inspection result has been chosen yet, and LoadPhotos does nothing
        /// while it stays empty.
        /// </summary>
        private Guid _KeuringsResultaatId = Guid.Empty;
        private ObservableCollection<PhotoListItem> _Photos = new ObservableCollection<PhotoListItem>();
        private Command<object> _TapCommand;
        /// <summary>
        /// Raised for the duration of a fetch so the view can show a busy state.
        /// </summary>
        private bool mIsLoadingPhotos;

        public KeuringsResultaatGalleryViewModel(IPdaMobileServiceClient pdaMobileServiceClient)
        {
            mPdaMobileServiceClient = pdaMobileServiceClient;
            TapCommand = new Command<object>(ItemTapped);
        }

        public override string Title => AppResources.PhotoLabel;

        public Guid KeuringsResultaatId
        {
            get => _KeuringsResultaatId;
            set
            {
                if (_KeuringsResultaatId == value)
                {
                    return;
                }

                _KeuringsResultaatId = value;
                OnPropertyChanged(nameof(KeuringsResultaatId));
            }
        }

        public ObservableCollection<PhotoListItem> Photos
        {
            get => _Photos;
            set
            {
                if (Equals(_Photos, value))
                {
                    return;
                }

                _Photos = value;
                OnPropertyChanged(nameof(Photos));
            }
        }

        public Command<object> TapCommand
        {
            get => _TapCommand;
            set
            {
                if (Equals(_TapCommand, value))
                {
                    return;
                }

                _TapCommand = value;
                OnPropertyChanged(nameof(TapCommand));
            }
        }

        public bool IsLoadingPhotos
        {
            get => mIsLoadingPhotos;
            set
            {
                if (mIsLoadingPhotos == value)
                {
                    return;
                }

                mIsLoadingPhotos = value;
                NotifyOfPropertyChange();
            }
        }

        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Runs on every activation, but LoadPhotos skips the fetch once Photos holds items, so
            // returning from the viewer does not reload the gallery.
            await LoadPhotos();
        }

        private async Task LoadPhotos()
        {
            // With no id there is nothing to query, and a filled collection means an earlier
            // activation already loaded it.
            if (KeuringsResultaatId == Guid.Empty || Photos.Count > 0)
            {
                return;
            }

            IsLoadingPhotos = true;

            try
            {
                var query =
                    $"InspectionResult/GetPhotosFromInspection?inspectionResultId={KeuringsResultaatId}";
                var data =
                    await mPdaMobileServiceClient.GetApiAsync<List<InspectionResultPhoto>>(
                        query);
                // An empty result tells the user and pops this page, since an empty gallery has
                // nothing to show.
                if (data.Count == 0)
                {
                    await UserDialogs.AlertAsync(AppResources.NoPhotosFound);
                    await Navigator.PopAsync();
                    return;
                }

                foreach (var eq in data)
                {
                    // Invalid Base64 throws a FormatException, which the general catch handles;
                    // photos added before the bad one stay in the gallery.
                    var bytes = Convert.FromBase64String(eq.Base64);
                    // Each item keeps its own bytes, and the factory opens a new stream over them
                    // every time, so the image can be read more than once.

                    var photoListItem = new PhotoListItem
                    {
                        ImageTitle = eq.ImageTitle,
                        Image = ImageSource.FromStream(() => new MemoryStream(bytes)),
                        Base64 = eq.Base64
                    };

                    Photos.Add(photoListItem);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // An unauthorized error is reported as an expired token rather than a generic
                // fetch failure.
                Logger.Error(ex);
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                await UserDialogs.AlertAsync(AppResources.FailedFetchPhotos);
            }

            IsLoadingPhotos = false;
        }

        public void ItemTapped(object parameter)
        {
            try
            {
                // The check is for the exact type, so only a PhotoListItem itself is opened; a
                // null parameter throws here and is caught and logged below.
                if (parameter.GetType() != typeof(PhotoListItem))
                {
                    return;
                }

                var item = parameter as PhotoListItem;
                // The tapped item is handed to the viewer's Photo property before navigation.
                Navigator.For<PhotoViewerViewModel>().WithParam(x => x.Photo, item).Navigate();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }

    /// <summary>
    /// Carries one gallery entry: the displayable image, its title and the raw Base64 text it was
    /// built from.
    /// </summary>
    public class PhotoListItem : INotifyPropertyChanged
    {
        public ImageSource Image { get; set; }
        public string ImageTitle { get; set; }
        public string Base64 { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
