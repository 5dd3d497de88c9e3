/*
 * View model for a screen where the user sets up an annotation map, which is a photo plus a
 * description tied to the current relation. On activation it builds a new map entity when needed,
 * then loads the map's image file if one exists. The two photo commands run a capture or pick
 * through PhotoHelper and copy the result into the map's own storage path. Closing with an empty
 * description asks whether to delete the map. Deactivating with a description saves the map, can
 * move annotations over from OldAnnotationMap, and hands the map to the latest
 * LayoutAnnotationViewModel on the navigation stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Xamarin.Forms;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.ViewModels.Shared.Shared;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;
using System.Threading;
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation
{
    /// <summary>
    /// State is kept in fields across activations, and OnActivateAsync only replaces
    /// CurrentAnnotationMap when CreateNewMap is true or no map is set. Callers therefore set
    /// CurrentAnnotationMap, CreateNewMap, OldAnnotationMap and MoveAnnotations before the screen
    /// activates.
    /// </summary>
    public class AnnotationMapViewModel : CYSANOScreen, IIsSingleton
    {
        private readonly IModalNavigationService mNavigator;
        private readonly IGenericDataService<AnnotationMaps> mAnnotationMapService;
        private readonly IGenericDataService<AnnotationIcons> mAnnotationIconService;
        private readonly IGenericDataService<Annotations> mAnnotationService;
        private readonly IFileHelper mFileHelper;

        public override string Title => "Annotation Map ViewModel";

        private AnnotationMaps currentAnnotationMap;

        public AnnotationMaps CurrentAnnotationMap
        {
            get { return currentAnnotationMap; }
            set
            {
                if (Equals(currentAnnotationMap, value))
                    return;
                currentAnnotationMap = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read twice: on activation, true forces a fresh map entity even if one is set; on
        /// deactivation, true makes the save call CreateAsync instead of UpdateAsync.
        /// </summary>
        private bool createNewMap;

        public bool CreateNewMap
        {
            get { return createNewMap; }
            set
            {
                if (createNewMap == value)
                    return;
                createNewMap = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only has an effect together with a non-null OldAnnotationMap that has annotations; then
        /// each of those annotations is re-pointed to the current map on save.
        /// </summary>
        private bool moveAnnotations;

        public bool MoveAnnotations
        {
            get { return moveAnnotations; }
            set
            {
                if (moveAnnotations == value)
                    return;
                moveAnnotations = value;
                OnPropertyChanged();
            }
        }

        private AnnotationMaps oldAnnotationMap;

        public AnnotationMaps OldAnnotationMap
        {
            get { return oldAnnotationMap; }
            set
            {
                if (Equals(oldAnnotationMap, value))
                    return;
                oldAnnotationMap = value;
                OnPropertyChanged();
            }
        }
        private ImageSource image;
        public ImageSource Image
        {
            get { return image; }
            set
            {
                if (Equals(image, value))
                    return;
                image = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Edited separately from CurrentAnnotationMap.Description and only copied back in
        /// OnDeactivateAsync. An empty value is what marks the map as not worth saving, both in
        /// CanCloseAsync and in OnDeactivateAsync.
        /// </summary>
        private string description = "";

        public string Description
        {
            get { return description; }
            set
            {
                if (string.Equals(description, value))
                    return;
                description = value;
                OnPropertyChanged();
            }
        }

        private bool showImage;

        public bool ShowImage
        {
            get { return showImage; }
            set
            {
                if (showImage == value)
                    return;
                showImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true so the loading message shows before activation finishes. It also stays true
        /// when no image is found, so the view keeps showing LoadingMessage, which then holds the
        /// failure text.
        /// </summary>
        private bool isloading = true;
        public bool Isloading
        {
            get
            {
                return isloading;
            }
            set
            {
                if (isloading == value) return;

                isloading = value;
                OnPropertyChanged();
            }
        }

        private string loadingMessage = "";
        public string LoadingMessage
        {
            get
            {
                return loadingMessage;
            }
            set
            {
                if (loadingMessage == value) return;

                loadingMessage = value;
                OnPropertyChanged();
            }
        }

        private ICommand takePhotoForMapCommand;
        public ICommand TakePhotoForMapCommand
        {
            get { return takePhotoForMapCommand; }
            private set
            {
                if (Equals(takePhotoForMapCommand, value))
                    return;
                takePhotoForMapCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand pickPhotoForMapCommand;
        public ICommand PickPhotoForMapCommand
        {
            get { return pickPhotoForMapCommand; }
            private set
            {
                if (Equals(pickPhotoForMapCommand, value))
                    return;
                pickPhotoForMapCommand = value;
                OnPropertyChanged();
            }
        }

        public AnnotationMapViewModel(IModalNavigationService navigator,
            IGenericDataService<AnnotationMaps> annotationMapService,
            IGenericDataService<Annotations> annotationService,
            IGenericDataService<AnnotationIcons> annotationIconService,
            IFileHelper fileHelper)
        {
            mNavigator = navigator;

            mAnnotationMapService = annotationMapService ?? throw new ArgumentNullException(nameof(annotationMapService));
            mAnnotationIconService = annotationIconService ?? throw new ArgumentNullException(nameof(annotationIconService));
            mAnnotationService = annotationService ?? throw new ArgumentNullException(nameof(annotationService));
            mFileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));

            // Both commands share TakePhotoForMap; the pick command only differs by passing true
            // for pickPhoto. The returned task is not awaited by the command.
            TakePhotoForMapCommand = new Command(() => { TakePhotoForMap(); });
            PickPhotoForMapCommand = new Command(() => { TakePhotoForMap(true); });
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            
            Isloading = true;
            LoadingMessage = AppResources.AnnotationMapLoading;

            if ((CreateNewMap || CurrentAnnotationMap == null))
            {                
                var newGuid = Guid.NewGuid();
                var newAnnotationMap = new AnnotationMaps()
                {
                    Id = newGuid.ToString(), //This is important to PDAEntities. Otherwise the Id will be different in the database apart from the AnnotationMapId GUID
                    AnnotationMapId = newGuid,
                    ImagePath = "",
                    Description = "",
                    RelatieId = StateManager.CurrentRelatie.Value
                };
                CurrentAnnotationMap = newAnnotationMap;
            }

            // Reloaded from the map on every activation, so unsaved edits from an earlier visit
            // are replaced by the entity's stored value.
            Description = CurrentAnnotationMap?.Description ?? "";

            // An empty or missing ImagePath is checked as an empty string, which lets a brand-new
            // map fall through to the no-image branch.
            Image = mFileHelper.Exists(CurrentAnnotationMap?.ImagePath ?? "") ? ImageSource.FromFile(CurrentAnnotationMap?.ImagePath ?? "") : null;

            if (Image != null)
            {
                Isloading = false;
                ShowImage = true;
                return;
            }

            // Reached when no image file exists. Isloading is left true on purpose so this message
            // stays visible in place of the image.
            LoadingMessage = AppResources.AnnotationMapLoadingFailedNoImageFound;
            ShowImage = false;
        }

        /// <summary>
        /// Returning false keeps the screen open. With an empty description the user either
        /// confirms, which deletes the map by its Id and allows closing, or goes back to edit. Any
        /// exception, including one from the dialog or the delete, is logged and closing is
        /// allowed.
        /// </summary>
        public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken)
        {
            try
            {
                //check if description is given
                if (string.IsNullOrEmpty(Description))
                {
                    var dialogResult = await UserDialogs.ConfirmAsync(AppResources.NewAnnotationMapInvalidToSaveDialogMessage,
                        AppResources.NewAnnotationMapInvalidToSaveDialogTitle,
                        AppResources.NewAnnotationMapInvalidToSaveDialogContinueAndDelete,
                        AppResources.NewAnnotationMapInvalidToSaveDialogGoBackAndEdit);

                    if (dialogResult)
                    {
                        await mAnnotationMapService.DeleteAsync(CurrentAnnotationMap.Id);
                    }

                    return dialogResult;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return true;
        }

        /// <summary>
        /// Dereferences CurrentAnnotationMap without a check, so it relies on OnActivateAsync
        /// having set it. Nothing is persisted when Description is empty; that case is left to the
        /// delete choice in CanCloseAsync.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            CurrentAnnotationMap.Description = Description;

            //save new map
            if (!string.IsNullOrEmpty(Description))
            {
                if (CreateNewMap)
                {
                    await mAnnotationMapService.CreateAsync(CurrentAnnotationMap);
                }
                else
                {
                    await mAnnotationMapService.UpdateAsync(CurrentAnnotationMap);
                }

                //update old map if needed
                if (MoveAnnotations && OldAnnotationMap != null && OldAnnotationMap.Annotations.Any())
                {
                    var annotationsToMove = OldAnnotationMap.Annotations;
                    foreach (var annotation in annotationsToMove)
                    {
                        annotation.AnnotationMapId = CurrentAnnotationMap.AnnotationMapId;
                        await mAnnotationService.UpdateAsync(annotation);
                    }
                }
                //update layout annotation viewmodel
                var viewModel = mNavigator.ListStack().LastOrDefault(c => c is LayoutAnnotationViewModel) as LayoutAnnotationViewModel;
                if (viewModel != null)
                {
                    viewModel.mCurrentAnnotationMap = CurrentAnnotationMap;
                    viewModel.UpdateLooplijstActiveAnnotationMapId(CurrentAnnotationMap.AnnotationMapId);
                    viewModel.AllowedToSave = true;
                }
            }
        }

        /// <summary>
        /// Shows the loading state first and hides any current image. Relation and map IDs are
        /// passed as strings to PhotoHelper, which returns a file path or throws.
        /// </summary>
        private async Task TakePhotoForMap(bool pickPhoto = false)
        {
            Isloading = true;
            ShowImage = false;
            LoadingMessage = AppResources.AnnotationMapLoadingImageMessage;
            var relationId = CurrentAnnotationMap.RelatieId.ToString();
            var annotationMapId = CurrentAnnotationMap.AnnotationMapId.ToString();
            // Stays empty if PhotoHelper throws or returns nothing, and the copy step below is
            // then skipped.
            string photoResponseFilePath = "";
            try
            {
                photoResponseFilePath = await PhotoHelper.TakePhotoForMap(relationId, annotationMapId, pickPhoto);
            }
            catch (Exception ex)
            {
                // TornevelManualException carries a message meant for the user and is shown. Other
                // errors are only logged.
                if (ex is TornevelManualException tornevelManualException) 
                {
                    await UserDialogs.AlertAsync(tornevelManualException.Message);
                }
                else 
                {
                    Logger.WriteError(ex);
                }
                
                // Restores the previous image view after a failure. With no earlier image,
                // Isloading stays true and the image-loading message remains on screen.
                if (Image != null)
                {
                    Isloading = false;
                    ShowImage = true;
                }
            }

            if (!string.IsNullOrEmpty(photoResponseFilePath))
            {
                // The destination is derived from the relation and map IDs, so taking another
                // photo for the same map copies to the same path again.
                var destinationPath = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectAnnotationMapPath(CurrentAnnotationMap.RelatieId, CurrentAnnotationMap.AnnotationMapId);
                mFileHelper.Copy(photoResponseFilePath, destinationPath);
                // ShowImage is set true below even if the copy produced no file and Image ends up
                // null here.
                Image = mFileHelper.Exists(destinationPath) ? ImageSource.FromFile(destinationPath) : null;

                // Stores only the file name built from the map ID, for example
                // "<AnnotationMapId>.jpg", not the full destinationPath. OnActivateAsync checks
                // this stored value with mFileHelper.Exists as it stands.
                CurrentAnnotationMap.ImagePath = $"{CurrentAnnotationMap.AnnotationMapId}.jpg";

                Isloading = false;
                ShowImage = true;
            }
        }
    }
}
