/*
 * Lets the user place keuringsobjecten as icons on an annotation map image and manage that map.
 * Activation logs in through the sync service and runs LoadAsync. LoadAsync picks a map: the one
 * holding the current object's first annotation, else the current, active or selected map id, else
 * a map of the current relatie, else a newly created one. It then loads the map's image and wraps
 * its annotations in AnnotationViewModels. IsSingleAnnotationMode decides whether the screen works
 * on KeuringsObjectListItem alone or on KeuringsObjectListItems, which changes filtering,
 * colouring, tapping and map switching. Most commands read mCurrentAnnotationMap, so they expect
 * LoadAsync to have set it, and deactivation saves the shown annotations unless AllowedToSave was
 * cleared.
 */
namespace EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using EvbeVo.v2.Client.BusinessLogic;
    using EvbeVo.v2.Client.BusinessLogic.Dialogs;
    using Caliburn.Micro.Xamarin.Forms;
    using EvbeVo.v2.Client.BusinessLogic.Interfaces;
    using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
    using EvbeVo.v2.Client.Data;
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using EvbeVo.v2.Client.Controls.Canvas;
    using EvbeVo.v2.Client.Controls.LayoutAnnotation;
    using EvbeVo.v2.Client.Extensions.Helper;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Client.ViewModels.Generic;
    using EvbeVo.v2.Client.ViewModels.KeuringsObject;
    using EvbeVo.v2.Client.ViewModels.Shared.Shared;
    using EvbeVo.v2.Shared.Common;
    using Microsoft.EntityFrameworkCore;
    using Plugin.Media;
    using ReactiveUI;
    using Rg.Plugins.Popup.Pages;
    using SkiaSharp;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using EvbeVo.v2.Client.Localization;
    using Page = Xamarin.Forms.Page;

    /// <summary>
    /// State lives across activations: LoadAsync rebuilds icons and annotations each time, but the
    /// map ids, the mode and the list items set by the caller are kept and steer the next load.
    /// </summary>
    public class LayoutAnnotationViewModel : CYSANOScreen, IIsSingleton
    {
        private readonly IModalNavigationService mNavigator;
        private readonly IGenericDataService<AnnotationMaps> mAnnotationMapService;
        private readonly IGenericDataService<AnnotationIcons> mAnnotationIconService;
        private readonly IGenericDataService<Annotations> mAnnotationService;
        private readonly IFileHelper mFileHelper;
        private readonly ISyncService mSyncService;
        /// <summary>
        /// Used for the file download and for its CollisionLock, which wraps each direct PdaContext
        /// query in this class.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        /// <summary>
        /// When true only KeuringsObjectListItem is shown and can be annotated; when false the
        /// annotations of all KeuringsObjectListItems are shown, and tapping one opens an action
        /// sheet instead.
        /// </summary>
        private bool isSingleAnnotationMode = true;
        private KeuringsObjectListItem keuringsObjectListItem;
        private List<KeuringsObjectListItem> keuringsObjectListItems = new List<KeuringsObjectListItem>();
        /// <summary>
        /// Map id for LoadAsync; copied from the parent list when empty at load time, and set when
        /// a map is chosen in multi mode.
        /// </summary>
        private Guid activeAnnotationMapId;
        /// <summary>
        /// Read only by Save, to find the parent list entry whose HasAnnotations flag gets set.
        /// </summary>
        private Guid currentKeuringsobjectId;
        private AnnotationMaps currentAnnotationMap;
        private List<AnnotationIcons> annotationIcons = new List<AnnotationIcons>();
        private ObservableCollection<AnnotationIconViewModel> annotationIconViewModels = new ObservableCollection<AnnotationIconViewModel>();
        private ObservableCollection<AnnotationViewModel> annotationViewModels = new ObservableCollection<AnnotationViewModel>();
        /// <summary>
        /// Map picked by Description in the change-map popup; LoadAsync also falls back to it when
        /// no other map id is known.
        /// </summary>
        private AnnotationMaps selectedAnnotationMap;
        private AnnotationIconViewModel selectedIcon;
        private SKBitmap layoutImage;
        private bool annotationMode;
        private float zoom;
        /// <summary>
        /// Cleared only by CreateNewAnnotationMapAndOpen and set back to true on every activation.
        /// </summary>
        private bool allowedToSave = true;
        private ImageSource image;
        private ICommand btnZoomInCommand;
        private ICommand btnZoomOutCommand;
        private ICommand takePhotoForMapCommand;
        private ICommand pickPhotoForMapCommand;
        private ICommand downloadAnnotationMapCommand;
        private ICommand changeAnnotationMapCommand;

        public LayoutAnnotationViewModel(
            IModalNavigationService navigator,
            IGenericDataService<AnnotationMaps> annotationMapService,
            IGenericDataService<Annotations> annotationService,
            IGenericDataService<AnnotationIcons> annotationIconService,
            IFileHelper fileHelper,
            ISyncService syncService,
            IPdaMobileServiceClient pdaMobileServiceClient)
        {
            // Each data, file, sync and mobile service argument must be non-null, or
            // ArgumentNullException is thrown before any command is built.
            this.mNavigator = navigator;
            this.mAnnotationMapService = annotationMapService ?? throw new ArgumentNullException(nameof(annotationMapService));
            this.mAnnotationIconService = annotationIconService ?? throw new ArgumentNullException(nameof(annotationIconService));
            this.mAnnotationService = annotationService ?? throw new ArgumentNullException(nameof(annotationService));
            this.mFileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
            this.mSyncService = syncService ?? throw new ArgumentNullException(nameof(syncService));
            this.mMobileServiceClient = pdaMobileServiceClient ?? throw new ArgumentNullException(nameof(pdaMobileServiceClient));

            // Starts in annotation mode at Zoom 1.0; UpdateZoom moves from this value in 0.1
            // steps.
            this.AnnotationMode = true;
            this.Zoom = 1.0f;

            foreach(var icon in this.AnnotationIconViewModels)
            {
                icon.CalculateBounds();
            }

            this.IconSelectedCommand = new Command<string>(this.OnIconSelected);

            this.OnAnnotateCommand = new Command<Coordinate>(this.OnAnnotate);

            this.OnAnnotationSelectedCommand = new Command<Guid>(this.OnAnnotationSelected);

            this.BtnZoomInCommand = new Command(() => this.UpdateZoom(true));
            this.BtnZoomOutCommand = new Command(() => this.UpdateZoom(false));

            this.DownloadAnnotationMapCommand = new Command(async () => await this.DownloadAnnotationMap());
            this.ChangeAnnotationMapCommand = new Command(async () => await this.ChangeAnnotationMap());
            this.TakePhotoForMapCommand = new Command(async () => await this.TakePhotoForMap());
            // Picking from the phone reuses TakePhotoForMap with pickPhoto set, so both paths
            // share the re-encoding, copying and saving steps.
            this.PickPhotoForMapCommand = new Command(async () => await this.TakePhotoForMap(true));

            // MenuToolbar's last option invokes PhotoMenuCommand, so the photo sheet opens from
            // within the main menu.
            this.PhotoMenuCommand = ReactiveCommand.Create(this.PhotoMenuToolbar);
            this.MenuCommand = ReactiveCommand.Create(this.MenuToolbar);
        }

        public override string Title => "Keurings object locatie";
        
        public bool IsSingleAnnotationMode
        {
            get => this.isSingleAnnotationMode;
            set
            {
                if(this.isSingleAnnotationMode == value)
                {
                    return;
                }

                this.isSingleAnnotationMode = value;
                this.OnPropertyChanged(nameof(this.IsSingleAnnotationMode));
            }
        }

        public KeuringsObjectListItem KeuringsObjectListItem
        {
            get => this.keuringsObjectListItem;
            set
            {
                if(object.Equals(this.keuringsObjectListItem, value))
                {
                    return;
                }

                this.keuringsObjectListItem = value;
                this.OnPropertyChanged(nameof(this.KeuringsObjectListItem));
            }
        }

        public List<KeuringsObjectListItem> KeuringsObjectListItems
        {
            get => this.keuringsObjectListItems;
            set
            {
                if(object.Equals(this.keuringsObjectListItems, value))
                {
                    return;
                }

                this.keuringsObjectListItems = value;
                this.OnPropertyChanged(nameof(this.KeuringsObjectListItems));
            }
        }

        public Guid ActiveAnnotationMapId
        {
            get => this.activeAnnotationMapId;
            set
            {
                if(this.activeAnnotationMapId == value)
                {
                    return;
                }

                this.activeAnnotationMapId = value;
                this.OnPropertyChanged(nameof(this.ActiveAnnotationMapId));
            }
        }

        public Guid CurrentKeuringsobjectId
        {
            get => this.currentKeuringsobjectId;
            set
            {
                if(this.currentKeuringsobjectId == value)
                {
                    return;
                }

                this.currentKeuringsobjectId = value;
                this.OnPropertyChanged(nameof(this.CurrentKeuringsobjectId));
            }
        }

        /// <summary>
        /// The map every command works on. LoadAsync reads its id before ActiveAnnotationMapId when
        /// choosing what to query, so ChangeAnnotationMapOk sets it to null to let the active id
        /// win.
        /// </summary>
        public AnnotationMaps mCurrentAnnotationMap
        {
            get => this.currentAnnotationMap;
            set
            {
                if(object.Equals(this.currentAnnotationMap, value))
                {
                    return;
                }

                this.currentAnnotationMap = value;
                this.OnPropertyChanged(nameof(this.mCurrentAnnotationMap));
            }
        }

        /// <summary>
        /// Raw icon rows from the icon service; LoadAsync wraps each one in an
        /// AnnotationIconViewModel.
        /// </summary>
        public List<AnnotationIcons> mAnnotationIcons
        {
            get => this.annotationIcons;
            set
            {
                if(object.Equals(this.annotationIcons, value))
                {
                    return;
                }

                this.annotationIcons = value;
                this.OnPropertyChanged(nameof(this.mAnnotationIcons));
            }
        }

        /// <summary>
        /// Palette for new annotations, rebuilt by LoadAsync; OnIconSelected and
        /// SetSelectedAnnotation pick from it.
        /// </summary>
        public ObservableCollection<AnnotationIconViewModel> AnnotationIconViewModels
        {
            get => this.annotationIconViewModels;
            set
            {
                if(object.Equals(this.annotationIconViewModels, value))
                {
                    return;
                }

                this.annotationIconViewModels = value;
                this.OnPropertyChanged(nameof(this.AnnotationIconViewModels));
            }
        }

        /// <summary>
        /// Annotations drawn on the map. Save writes each of them back, and OnAnnotate replaces the
        /// whole collection rather than adding to it.
        /// </summary>
        public ObservableCollection<AnnotationViewModel> AnnotationViewModels
        {
            get => this.annotationViewModels;
            set
            {
                if(object.Equals(this.annotationViewModels, value))
                {
                    return;
                }

                this.annotationViewModels = value;
                this.OnPropertyChanged(nameof(this.AnnotationViewModels));
            }
        }

        private AnnotationMaps SelectedAnnotationMap
        {
            get => this.selectedAnnotationMap;
            set
            {
                if(object.Equals(this.selectedAnnotationMap, value))
                {
                    return;
                }

                this.selectedAnnotationMap = value;
                this.OnPropertyChanged(nameof(this.SelectedAnnotationMap));
            }
        }

        /// <summary>
        /// Icon given to annotations created by OnAnnotate; while it is null, a tap that would be
        /// allowed shows the icon-not-found alert instead.
        /// </summary>
        public AnnotationIconViewModel SelectedAnnotationIcon
        {
            get => this.selectedIcon;
            set
            {
                if(object.Equals(this.selectedIcon, value))
                {
                    return;
                }
                this.NotifyPropertyChanged(ref this.selectedIcon, value);
            }
        }

        /// <summary>
        /// Decoded map image; null when the map has no image file on disk.
        /// </summary>
        public SKBitmap LayoutImage
        {
            get => this.layoutImage;
            set
            {
                if(object.Equals(this.layoutImage, value))
                {
                    return;
                }
                this.NotifyPropertyChanged(ref this.layoutImage, value);
            }
        }

        public bool AnnotationMode
        {
            get => this.annotationMode;
            set
            {
                if(this.annotationMode == value)
                {
                    return;
                }
                this.NotifyPropertyChanged(ref this.annotationMode, value);
            }
        }

        public float Zoom
        {
            get => this.zoom;
            set
            {
                if(this.zoom == value)
                {
                    return;
                }
                this.NotifyPropertyChanged(ref this.zoom, value);
            }
        }

        public bool AllowedToSave
        {
            get => this.allowedToSave;
            set
            {
                if(this.allowedToSave == value)
                {
                    return;
                }

                this.allowedToSave = value;
                this.OnPropertyChanged(nameof(this.AllowedToSave));
            }
        }

        /// <summary>
        /// Set only by DrawImageOnCanvas from the map's file path; LoadAsync updates LayoutImage
        /// but leaves this unchanged.
        /// </summary>
        public ImageSource Image
        {
            get => this.image;
            set
            {
                if(object.Equals(this.image, value))
                {
                    return;
                }

                this.image = value;
                this.OnPropertyChanged(nameof(this.Image));
            }
        }

        /// <summary>
        /// Takes the Name of the tapped icon; see OnIconSelected.
        /// </summary>
        public Command IconSelectedCommand { get; }

        /// <summary>
        /// Takes the tapped point, whose X and Y are stored unchanged on the new annotation.
        /// </summary>
        public Command<Coordinate> OnAnnotateCommand { get; }

        /// <summary>
        /// Takes the AnnotationId of a tapped annotation; ignored in single mode.
        /// </summary>
        public Command<Guid> OnAnnotationSelectedCommand { get; }

        #region commands
        public ICommand BtnZoomInCommand
        {
            get => this.btnZoomInCommand;
            private set
            {
                if(object.Equals(this.btnZoomInCommand, value))
                {
                    return;
                }
                this.btnZoomInCommand = value;
                this.OnPropertyChanged(nameof(this.BtnZoomInCommand));
            }
        }

        public ICommand BtnZoomOutCommand
        {
            get => this.btnZoomOutCommand;
            private set
            {
                if(object.Equals(this.btnZoomOutCommand, value))
                {
                    return;
                }
                this.btnZoomOutCommand = value;
                this.OnPropertyChanged(nameof(this.BtnZoomOutCommand));
            }
        }

        public ICommand TakePhotoForMapCommand
        {
            get => this.takePhotoForMapCommand;
            private set
            {
                if(object.Equals(this.takePhotoForMapCommand, value))
                {
                    return;
                }
                this.takePhotoForMapCommand = value;
                this.OnPropertyChanged(nameof(this.TakePhotoForMapCommand));
            }
        }
        public ICommand PickPhotoForMapCommand
        {
            get => this.pickPhotoForMapCommand;
            private set
            {
                if(object.Equals(this.pickPhotoForMapCommand, value))
                {
                    return;
                }
                this.pickPhotoForMapCommand = value;
                this.OnPropertyChanged(nameof(this.PickPhotoForMapCommand));
            }
        }

        public ICommand DownloadAnnotationMapCommand
        {
            get => this.downloadAnnotationMapCommand;
            private set
            {
                if(object.Equals(this.downloadAnnotationMapCommand, value))
                {
                    return;
                }
                this.downloadAnnotationMapCommand = value;
                this.OnPropertyChanged(nameof(this.DownloadAnnotationMapCommand));
            }
        }

        public ICommand ChangeAnnotationMapCommand
        {
            get => this.changeAnnotationMapCommand;
            private set
            {
                if(object.Equals(this.changeAnnotationMapCommand, value))
                {
                    return;
                }
                this.changeAnnotationMapCommand = value;
                this.OnPropertyChanged(nameof(this.ChangeAnnotationMapCommand));
            }
        }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> PhotoMenuCommand { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MenuCommand { get; }

        #endregion

        /// <summary>
        /// AllowedToSave is reset first so that returning from the new-map screen saves again.
        /// Login is awaited before LoadAsync runs, and the base activation runs only after loading
        /// has finished.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            this.AllowedToSave = true;
            await this.mSyncService.LoginAsync();
            await this.LoadAsync();
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Saves before the base deactivation, so annotations are written whenever the screen
        /// deactivates, except after CreateNewAnnotationMapAndOpen has cleared AllowedToSave.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if(this.AllowedToSave)
            {
                await this.Save();
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Writes every annotation in AnnotationViewModels through the annotation service, awaiting
        /// each update in turn. It then marks the parent list entry for CurrentKeuringsobjectId as
        /// having annotations. With no annotations shown it returns at once and the flag is left
        /// untouched.
        /// </summary>
        private async Task Save()
        {
            if(!this.AnnotationViewModels.Any())
            {
                return;
            }

            //Update all Annotations
            foreach(var annotation in this.AnnotationViewModels)
            {
                await this.mAnnotationService.UpdateAsync(annotation.Annotation);
            }

            // Update the HasAnnotations property on the listitem of the current KeurignsObjectId
            var kolijstViewModel = this.GetParent();
            // Without a parent list on the navigation stack, or with CurrentKeuringsobjectId
            // empty, only the annotation updates happen.
            if(kolijstViewModel != null)
            {
                if(this.CurrentKeuringsobjectId != Guid.Empty)
                {
                    // Keys are compared to the Guid's default hyphenated text in upper case, so a
                    // Key stored in lower case would not match and the flag would stay unset.
                    var currentKeuringsObject = kolijstViewModel.InspectionObjectSource.FirstOrDefault(x => x.Key == this.CurrentKeuringsobjectId.ToString().ToUpper());
                    if (currentKeuringsObject != null)
                    {
                        currentKeuringsObject.HasAnnotations = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only in single mode when no shown annotation belongs to the current object,
        /// which keeps that object to one annotation on the loaded map. In multi mode it is always
        /// false.
        /// </summary>
        public bool IsAllowedToAnnotate()
        {
            if(this.IsSingleAnnotationMode && !this.AnnotationViewModels.Any(x => x.Annotation.KeuringsobjectId == this.KeuringsObjectListItem.KeuringsObject.KeuringsObjectId))
            {
                //Allowed to add an annotation to the selectef kolijst ko
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the map id on the parent list so that a later LoadAsync with an empty
        /// ActiveAnnotationMapId picks it up; does nothing when there is no parent.
        /// </summary>
        public void UpdateLooplijstActiveAnnotationMapId(Guid annotationMapId)
        {
            var kolijst = this.GetParent();
            if(kolijst != null)
            {
                kolijst.ActiveAnnotationMapId = annotationMapId;
            }
        }

        /// <summary>
        /// Returns the last entry of the navigator's ListStack that is a
        /// KeuringsObjectenListViewModel, or null when there is none.
        /// </summary>
        private KeuringsObjectenListViewModel GetParent()
        {
            if(this.mNavigator.ListStack().LastOrDefault(c => c is KeuringsObjectenListViewModel) is KeuringsObjectenListViewModel parent)
            {
                return parent;
            }

            return null;
        }

        /// <summary>
        /// Fills the icons, resolves and loads the map, its image and its annotations, then
        /// preselects the icon. Exceptions from any step are caught with no further handling, so
        /// the steps done before a failure stay in effect.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                // The parent list's map id is copied in only when this screen has none of its own,
                // so an id set by ChangeAnnotationMapOk is kept.
                if(this.ActiveAnnotationMapId == Guid.Empty)
                {
                    var parent = this.GetParent();
                    if(parent != null && this.ActiveAnnotationMapId == Guid.Empty)
                    {
                        this.ActiveAnnotationMapId = parent.ActiveAnnotationMapId;
                    }
                }

                // Icons are reloaded on each call. Clearing the view models drops any selection,
                // which SetSelectedAnnotation restores at the end in single mode.
                this.mAnnotationIcons = await this.mAnnotationIconService.GetAllAsync();
                this.AnnotationIconViewModels.Clear();
                foreach(var icon in this.mAnnotationIcons)
                {
                    this.AnnotationIconViewModels.Add(new AnnotationIconViewModel { AnnotationIcon = icon });
                }

                // Resolved before the locked block below; GetMapForCurrentKO takes the same
                // CollisionLock for its own query.
                var currentKoMapId = await this.GetMapForCurrentKO();

                await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
                {
                    // Chooses which map to query. A map holding the current object's annotation
                    // comes first; otherwise an already known map id is used; when none is known,
                    // the first map of the current relatie is taken.
                    if(this.mCurrentAnnotationMap != null || this.ActiveAnnotationMapId != Guid.Empty || (this.SelectedAnnotationMap != null && this.SelectedAnnotationMap.AnnotationMapId != Guid.Empty) || currentKoMapId != null)
                    {
                        if(currentKoMapId != null)
                        {
                            Guid mapId = (Guid)currentKoMapId;
                            // Each query opens its own PdaContext and includes Annotations down to
                            // AnnotationIcon, because the annotation loop below reads
                            // anno.KeuringsObject.ObjectCategory.AnnotationIcon.
                            using (var mDbContext = new PdaContext())
                            {
                                var annotationMap = await mDbContext.AnnotationMaps
                                                .Include(x => x.Annotations)
                                                .ThenInclude(a => a.KeuringsObject)
                                                .ThenInclude(k => k.ObjectCategory)
                                                .ThenInclude(q => q.AnnotationIcon)
                                                .Where(x => x.AnnotationMapId == mapId).FirstOrDefaultAsync();

                                // FirstOrDefaultAsync gives null when the id has no row, and a
                                // null map leads to a new map being created below.
                                this.mCurrentAnnotationMap = annotationMap;
                            }
                        }
                        else
                        {
                            // Order of preference: mCurrentAnnotationMap's own id, then
                            // ActiveAnnotationMapId, then SelectedAnnotationMap's id. The outer
                            // condition guarantees the last one exists: with no current map, an
                            // empty active id and no KO map, it can only have passed because
                            // SelectedAnnotationMap is set with a non-empty id. Re-querying an
                            // already loaded map refreshes its annotations from the database.
                            var mapId = this.mCurrentAnnotationMap == null ? (this.ActiveAnnotationMapId == Guid.Empty ? this.SelectedAnnotationMap.AnnotationMapId : this.ActiveAnnotationMapId) : this.mCurrentAnnotationMap.AnnotationMapId;
                            using (var mDbContext = new PdaContext())
                            {
                                var annotationMap = await mDbContext.AnnotationMaps
                                                .Include(x => x.Annotations)
                                                .ThenInclude(a => a.KeuringsObject)
                                                .ThenInclude(k => k.ObjectCategory)
                                                .ThenInclude(q => q.AnnotationIcon)
                                                .Where(x => x.AnnotationMapId == mapId).FirstOrDefaultAsync();

                                this.mCurrentAnnotationMap = annotationMap;
                            }
                        }
                    }
                    else
                    {
                        // No map id is known at all, so the first map of
                        // StateManager.CurrentRelatie is taken, with no ordering applied to choose
                        // among several.
                        using(var mDbContext = new PdaContext())
                        {
                            var annotationMap = await mDbContext.AnnotationMaps
                                                    .Include(x => x.Annotations)
                                                    .ThenInclude(a => a.KeuringsObject)
                                                    .ThenInclude(k => k.ObjectCategory)
                                                    .ThenInclude(q => q.AnnotationIcon)
                                                    .Where(x => x.RelatieId == this.StateManager.CurrentRelatie).FirstOrDefaultAsync();

                            this.mCurrentAnnotationMap = annotationMap;
                        }
                    }
                });

                // if there is no annotation-map create one with the current relateId
                if(this.mCurrentAnnotationMap == null)
                {
                    // Id holds the same Guid as AnnotationMapId in string form, as annotations
                    // created in OnAnnotate do. ImagePath starts empty, so the map shows no image
                    // until a photo is taken or the image is downloaded.
                    var mapId = Guid.NewGuid();
                    var newAnnotationMap = new AnnotationMaps
                    {
                        Id = mapId.ToString(),
                        AnnotationMapId = mapId,
                        RelatieId = (Guid)this.StateManager.CurrentRelatie,
                        ImagePath = "",
                        Description = "Nieuwe plattegrond"
                    };

                    await this.mAnnotationMapService.CreateAsync(newAnnotationMap);
                    this.mCurrentAnnotationMap = newAnnotationMap;
                }

                // The image path is built from RelatieId and AnnotationMapId rather than read from
                // ImagePath; LayoutImage becomes null when that file does not exist.
                this.LoadAnnotationMapImage(await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectAnnotationMapPath(this.mCurrentAnnotationMap.RelatieId, this.mCurrentAnnotationMap.AnnotationMapId));


                // Get all the annotations for the current annotation map
                var annotation = this.GetAnnotations(this.mCurrentAnnotationMap);

                // Clear any existing annotations for a new map
                if(this.AnnotationViewModels.Any())
                {
                    // Clearing here means a reload never mixes annotations of the previously shown
                    // map with those of the new one.
                    this.AnnotationViewModels.Clear();
                }

                // Add annotions for current annotation map
                if(this.mCurrentAnnotationMap != null)
                {
                    if(annotation.Any())
                    {
                        // Each annotation's icon comes from its object's category, not from the
                        // selected icon, so annotations keep their category icon whichever icon is
                        // picked.
                        foreach(var anno in annotation)
                        {
                            // Get the icon for the annotation
                            var icon = anno.KeuringsObject.ObjectCategory.AnnotationIcon;

                            // StatusColor follows GetColor: the list item's ItemColor, or the
                            // fallback hex string when the object is not found in the list.
                            var annotationViewModel = new AnnotationViewModel
                            {
                                Annotation = anno,
                                StatusColor = this.GetColor(anno.KeuringsobjectId),
                                AnnotationIconViewModel = new AnnotationIconViewModel { AnnotationIcon = icon }
                            };

                            // Bounds are computed once for each new icon view model, as OnAnnotate
                            // also does before showing one.
                            annotationViewModel.AnnotationIconViewModel.CalculateBounds();

                            this.AnnotationViewModels.Add(annotationViewModel);
                        }
                    }
                }

                // Runs after the icon view models have been rebuilt, because it searches them.
                this.SetSelectedAnnotation();
            }
            catch(Exception)
            {
            }

        }

        /// <summary>
        /// Returns the id of a map to show when the current object already has at least one
        /// annotation, otherwise null. The map is the one that holds the object's first
        /// annotation.
        /// </summary>
        private async Task<Guid?> GetMapForCurrentKO()
        {
            // Any missing link from list item to object id yields null, as does an empty id below.
            if(this.KeuringsObjectListItem?.KeuringsObject?.KeuringsObjectId == null)
            {
                return null;
            }

            var koId = this.KeuringsObjectListItem.KeuringsObject.KeuringsObjectId;
            if(koId != Guid.Empty)
            {
                // Fetches all annotations of this object and uses only the first one's map, so
                // when the object has annotations on several maps, the service's order decides
                // which map is shown.
                var annotation = await this.mAnnotationService.GetAllAsync(x => x.KeuringsobjectId == koId);
                if(annotation.Any())
                {
                    var annotationMapId = annotation.First().AnnotationMapId;
                    // The map is queried again inside the lock, so an annotation whose map has no
                    // row gives null instead of that map id.
                    return await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
                    {
                        using(var mDbContext = new PdaContext())
                        {
                            var annotationMap = await mDbContext.AnnotationMaps
                                .Include(x => x.Annotations)
                                .ThenInclude(a => a.KeuringsObject)
                                .ThenInclude(k => k.ObjectCategory)
                                .ThenInclude(q => q.AnnotationIcon)
                                .Where(x => x.AnnotationMapId == annotationMapId).FirstOrDefaultAsync();

                            return annotationMap?.AnnotationMapId;
                        }
                    });
                }
            }

            return null;
        }

        #region Fill Dynamic Content

        /// <summary>
        /// In single mode the id argument is ignored and the single list item's colour is used; in
        /// multi mode the item is looked up by object id. The fallback hex string is returned when
        /// no item is found.
        /// </summary>
        private string GetColor(Guid keuringsObjectId)
        {
            KeuringsObjectListItem keuringsObject = null;

            if(this.IsSingleAnnotationMode)
            {
                keuringsObject = this.KeuringsObjectListItem;
            }
            else
            {
                keuringsObject = this.KeuringsObjectListItems.FirstOrDefault(x => x.KeuringsObject.KeuringsObjectId == keuringsObjectId);
            }

            return keuringsObject?.ItemColor.ToHex() ?? "#FF90EE90";
        }

        /// <summary>
        /// An empty path or a missing file clears LayoutImage, so a map without an image shows none
        /// instead of the previous map's image.
        /// </summary>
        private void LoadAnnotationMapImage(string path)
        {
            if(!string.IsNullOrEmpty(path) && this.mFileHelper.Exists(path))
            {
                using(var bitmap = SKBitmap.Decode(path))
                {
                    // The decoded bitmap is disposed at the end of the using block, so the
                    // property keeps a copy of it.
                    this.LayoutImage = bitmap.Copy();
                }
            }
            else
            {
                this.LayoutImage = null;
            }
        }

        /// <summary>
        /// A null map gives an empty list. Single mode keeps the annotations of
        /// KeuringsObjectListItem only; multi mode keeps those whose object is in
        /// KeuringsObjectListItems. Example: list items for objects A and B, and a map holding
        /// annotations for A, B and C, returns the A and B annotations.
        /// </summary>
        private List<Annotations> GetAnnotations(AnnotationMaps annotationMap)
        {
            if(annotationMap == null)
            {
                return new List<Annotations>();
            }

            if(this.IsSingleAnnotationMode)
            {
                return annotationMap.Annotations.Where(x => x.KeuringsobjectId == this.KeuringsObjectListItem.KeuringsObject.KeuringsObjectId).ToList();
            }
            else
            {
                var keuringsObjectListItemIds = this.KeuringsObjectListItems.Select(x => x.KeuringsObject.KeuringsObjectId);
                return annotationMap.Annotations.Where(x => keuringsObjectListItemIds.Contains(x.KeuringsobjectId)).ToList();
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Only single mode preselects: the icon whose KenmerkId equals the object's Categorieid,
        /// or null when none matches, which makes OnAnnotate show the icon-not-found alert. Multi
        /// mode leaves the selection as it is.
        /// </summary>
        private void SetSelectedAnnotation()
        {
            if(this.IsSingleAnnotationMode)
            {
                //Select the icon based on KO categorie
                this.SelectedAnnotationIcon = this.AnnotationIconViewModels.FirstOrDefault(x => x.AnnotationIcon.KenmerkId == this.KeuringsObjectListItem.KeuringsObject.Categorieid);
            }
        }

        /// <summary>
        /// Adds an annotation only when single mode, a selected icon and IsAllowedToAnnotate all
        /// hold. Otherwise, if an annotation would be allowed but no icon is selected, an alert
        /// names the object's category. A tap on an already annotated object, or any tap in multi
        /// mode, does nothing.
        /// </summary>
        private void OnAnnotate(Coordinate coordinate)
        {
            if(this.IsSingleAnnotationMode && this.SelectedAnnotationIcon != null && this.IsAllowedToAnnotate())
            {
                // The work is queued on the main thread because it replaces the bound
                // AnnotationViewModels collection.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Check KO Id
                    var keuringsObjectId = this.KeuringsObjectListItem?.KeuringsObject?.KeuringsObjectId;
                    // Checked again inside the queued action, which runs after the guard above has
                    // returned.
                    if(keuringsObjectId == null)
                    {
                        return;
                    }

                    // Create new annotation
                    var annotationId = Guid.NewGuid();

                    // The new annotation uses the current map's id and the tap coordinates; its
                    // icon is the selected icon, while StatusColor comes from GetColor.
                    var annotationViewModel = new AnnotationViewModel
                    {
                        StatusColor = this.GetColor((Guid)keuringsObjectId),
                        Annotation = new Annotations
                        {
                            Id = annotationId.ToString(),
                            AnnotationId = annotationId,
                            AnnotationMapId = this.mCurrentAnnotationMap.AnnotationMapId,
                            KeuringsobjectId = (Guid)keuringsObjectId,
                            X = coordinate.X,
                            Y = coordinate.Y
                        },
                        AnnotationIconViewModel = new AnnotationIconViewModel { AnnotationIcon = this.SelectedAnnotationIcon.AnnotationIcon }
                    };

                    annotationViewModel.AnnotationIconViewModel.CalculateBounds();

                    //Add and show icon on map 
                    var anotationViewModels = new ObservableCollection<AnnotationViewModel>();
                    anotationViewModels.Add(annotationViewModel);
                    // Assigning a new one-item collection replaces whatever was shown and raises
                    // PropertyChanged for AnnotationViewModels through its setter.
                    this.AnnotationViewModels = anotationViewModels;

                    //Save annotion to database
                    this.mAnnotationService.CreateAsync(annotationViewModel.Annotation);
                });
            }
            else
            {
                // Also reached in multi mode, where IsAllowedToAnnotate is false, so no alert
                // appears there.
                if(this.SelectedAnnotationIcon == null && this.IsAllowedToAnnotate())
                {
                    string categorieOmschrijving = this.KeuringsObjectListItem.KeuringsObject.ObjectCategory.Omschrijving;
                    UserDialogs.Alert(string.Format(AppResources.AnnotationIconNotFoundErrorMessage, categorieOmschrijving), AppResources.AnnotationIconNotFoundErrorTitle);
                }
            }
        }

        /// <summary>
        /// Multi mode only: shows an action sheet for the tapped annotation's object, with detail,
        /// result, action and history options.
        /// </summary>
        private void OnAnnotationSelected(Guid annotationId)
        {
            if(this.IsSingleAnnotationMode)
            {
                return;
            }

            Console.WriteLine($"Selected annotation with id ${annotationId}");

            // Both lookups expect the annotation to be shown and its object to be in
            // KeuringsObjectListItems. The second reads Annotation.KeuringsObject, which
            // LoadAsync's includes fill for the annotations it loaded.
            var anotationViewModel = this.AnnotationViewModels.FirstOrDefault(x => x.Annotation.AnnotationId == annotationId);
            var keuringsObjectListItem = this.KeuringsObjectListItems.FirstOrDefault(x => x.KeuringsObject.KeuringsObjectId == anotationViewModel.Annotation.KeuringsObject.KeuringsObjectId);

            // The second option reads LastInspectionResult when the object has a
            // LastKeuringsResultaat, otherwise KoLvDirectOK. All four options are built with null
            // commands.
            var actionSheetOption = new List<CustomActionSheetOption>
            {
                new CustomActionSheetOption(AppResources.DetailLabel, null, "fas-info-circle"),
                new CustomActionSheetOption(keuringsObjectListItem.LastKeuringsResultaat != null ? AppResources.LastInspectionResult : AppResources.KoLvDirectOK, null, "fas-check"),
                new CustomActionSheetOption(AppResources.ActionButton, null, "fas-tasks"),
                new CustomActionSheetOption(AppResources.HistoryButton, null, "fas-history")
            };

            // The title joins Nummmer, Soort and Type, then on a new line Bouwjaar and Lokatiepad;
            // cancelling clears StateManager.CurrentKeuringsObject.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
                {
                    Title = keuringsObjectListItem.KeuringsObject?.Nummmer
                            + ": " + keuringsObjectListItem.Soort
                            + "-" + keuringsObjectListItem.Type + "\r\n"
                            + keuringsObjectListItem.KeuringsObject?.Bouwjaar
                            + " - " + keuringsObjectListItem.KeuringsObject?.Lokatiepad,

                    Options = actionSheetOption,
                    OnCancel = new Command(() => this.StateManager.CurrentKeuringsObject = null)
                });
            });
        }

        /// <summary>
        /// Clears IsSelected on every icon and then marks the selection, so at most one icon shows
        /// as selected. Single throws when no icon, or more than one, has the given Name.
        /// </summary>
        private void OnIconSelected(string name)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach(var iconViewModel in this.AnnotationIconViewModels)
                {
                    iconViewModel.IsSelected = false;
                }

                var icon = this.AnnotationIconViewModels.Single(i => i.AnnotationIcon.Name.Equals(name));

                this.SelectedAnnotationIcon = icon.IsSelected ? null : icon;
                icon.IsSelected = this.SelectedAnnotationIcon == icon;
            });
        }

        /// <summary>
        /// A null current value is always replaced and announced, even when the new value is null
        /// too; otherwise the value is assigned and announced only when Equals reports a change.
        /// CallerMemberName fills in the calling property, so Zoom's setter announces Zoom.
        /// </summary>
        protected void NotifyPropertyChanged<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            if(property == null)
            {
                property = value;
            }
            else if(!property.Equals(value))
            {
                property = value;
            }
            else
            {
                return;
            }
            this.NotifyOfPropertyChange(propertyName);
        }

        /// <summary>
        /// Steps Zoom by 0.1. Zooming in stops once Zoom is 4.0 or more, and zooming out once it is
        /// 0.0 or less; the bound is checked before stepping. From the start value 1.0, about 30
        /// steps in or 10 steps out reach the bounds.
        /// </summary>
        private void UpdateZoom(bool zoomIn)
        {
            if(zoomIn)
            {
                if(this.Zoom >= 4.0f)
                {
                    return;
                }
                this.Zoom += 0.1f;
            }
            else
            {
                if(this.Zoom <= 0.0f)
                {
                    return;
                }
                this.Zoom += -0.1f;
            }
        }

        /// <summary>
        /// Downloads the image of mCurrentAnnotationMap from the files API as base64 text, writes
        /// it to a local file, records ImagePath and reloads LayoutImage. Nothing happens when the
        /// current object has no relatie id.
        /// </summary>
        private async Task DownloadAnnotationMap()
        {
            var relatieId = this.KeuringsObjectListItem?.KeuringsObject?.RelatieId;
            if(relatieId == null)
            {
                return;
            }
            // The same folder string is used for the API FilePath parameter and for the local
            // path, so the downloaded file lands in the matching local folder.
            string fileFolderPath = Path.Combine($"Documentbeheer/({relatieId})", "Foto - Annotationmaps");
            var fileName = this.mCurrentAnnotationMap.AnnotationMapId.ToString() + ".jpg";
            var progress = UserDialogs.Progress(AppResources.DocumentBeheerTreeViewModel_Loading___, null, null, true, null);
            // OnUIThread copies the UI thread's context into sContext, so the progress updates
            // below are observed on that thread.
            var sContext = SynchronizationContext.Current;

            this.OnUIThread(() => sContext = SynchronizationContext.Current);
            // Ticks every 50 ms and sets PercentComplete to the tick count (0, 1, 2, ...), so the
            // value rises with time rather than with data received: about 19 after one second.
            var processDispoasable = Observable.Interval(TimeSpan.FromMilliseconds(50)).ObserveOn(sContext).Subscribe((c) => progress.PercentComplete = Convert.ToInt32(c));

            try
            {
                var url = $"/api/files?FileName={fileName}&FilePath={fileFolderPath}";
                string response = await this.mMobileServiceClient.GetApiAsync<string>(url);

                // An empty response leaves the map and its image unchanged and shows no message.
                if(!string.IsNullOrEmpty(response))
                {
                    try
                    {
                        // Double quotes are stripped before decoding; any other non-base64 text
                        // makes FromBase64String throw, and the inner catch logs it and reports
                        // it.
                        response = response.Replace("\"", String.Empty);
                        byte[] b64Res = System.Convert.FromBase64String(response);

                        var filePath = await this.mFileHelper.GetLocalFilePath(fileFolderPath + "/" + fileName);

                        this.mFileHelper.WriteBytes(filePath, b64Res);

                        //set annotion map image path
                        this.mCurrentAnnotationMap.ImagePath = $"{this.mCurrentAnnotationMap.AnnotationMapId}.jpg";
                        // ImagePath holds only the file name, the map id plus .jpg; the full path
                        // is rebuilt by GetKeuringsObjectAnnotationMapPath.
                        await this.mAnnotationMapService.UpdateAsync(this.mCurrentAnnotationMap);

                        var path = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectAnnotationMapPath(this.mCurrentAnnotationMap.RelatieId, this.mCurrentAnnotationMap.AnnotationMapId);
                        this.LoadAnnotationMapImage(path);
                    }
                    catch(Exception ex)
                    {
                        Logger.WriteError(ex);
                        await UserDialogs.AlertAsync(AppResources.FailedFetchAnnotationMap);
                    }
                }
            }
            catch(UnauthorizedAccessException unauthorized)
            {
                // An UnauthorizedAccessException from the request shows the token-expired alert;
                // any other exception shows the generic failure alert.
                this.Logger.Error(unauthorized);
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
                return;
            }
            catch(Exception exc)
            {
                this.Logger.Error(exc);
                await UserDialogs.AlertAsync(AppResources.FailedFetchAnnotationMap);
                return;
            }
            finally
            {
                // Runs on every path, including the early returns in the catch blocks, so both the
                // dialog and the timer are stopped.
                progress.Hide();
                progress?.Dispose();
                processDispoasable?.Dispose();
            }
        }

        /// <summary>
        /// In single mode, when the current map already has annotations (any object's, not just
        /// this one's), the user must confirm first.
        /// </summary>
        private async Task ChangeAnnotationMap()
        {
            if(this.IsSingleAnnotationMode && this.mCurrentAnnotationMap.Annotations.Any())
            {
                if(!await this.UserDialogs.ConfirmAsync(
                                AppResources.CreateNewAnnotationMapWarningMessage,
                                AppResources.CreateNewAnnotationMapWarningTitle,
                                AppResources.EmptyBasketOnNewKeuringWarningContinue,
                                AppResources.CreateNewAnnotationMapWarningCancel))
                {
                    return;
                }
            }

            // The dropdown lists the descriptions of the relatie's maps except the current one;
            // with no map loaded, the empty Guid filter keeps them all.
            var annotationmaps = await this.mAnnotationMapService.GetAllAsync(x => x.RelatieId == this.StateManager.CurrentRelatie);
            var annotationMapIdToFilter = this.mCurrentAnnotationMap?.AnnotationMapId ?? Guid.Empty;
            var actvi = new AnnotationMapPopupModel();
            var dg = new DataGridViewModel<AnnotationMapPopupModel>(actvi)
            {
                UpdateEditor = (s, u) => { },
                SourceProvider = new ItemSourceProvider
                {
                    Sources = new Dictionary<string, List<string>>
                    {
                        { nameof(AnnotationMapPopupModel.Description), annotationmaps.Where(am => am.AnnotationMapId != annotationMapIdToFilter).Select(x => x.Description).ToList() }
                    }
                },
                EditorMappings = new Dictionary<string, string>
                {
                    { nameof(AnnotationMapPopupModel.Description), "DropDown" }
                }
            };

            // Both the grid's Updated event and the model's PropertyChanged lead to the handler,
            // which turns the chosen Description back into a map. Matching is by text against all
            // maps, including the current one, so with duplicate descriptions the first match
            // wins. If that match is the current map, UpdateAnnotationMapAnnotations does nothing.
            dg.Updated += UpdatePropertyChanged;
            actvi.PropertyChanged += UpdatePropertyChanged;
            void UpdatePropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if(args.PropertyName == nameof(AnnotationMapPopupModel.Description))
                {
                    this.SelectedAnnotationMap = annotationmaps.FirstOrDefault(x => x.Description == actvi.Description);
                }
            }

            // OK runs ChangeAnnotationMapOk, with the Logger passed as error handler; that method
            // closes the popup itself.
            using(var pvm = new PopupPageViewModel(dg)
            {
                OkButtonCommand = new AsyncCommand(this.ChangeAnnotationMapOk, errorHandler: this.Logger)
            })
            {
                await this.PopupNavigation.PushAsync(this.Navigator.GetPageForViewModel<PopupPageViewModel>(pvm) as PopupPage, true);
            }
        }

        /// <summary>
        /// Single mode moves the object's annotations to the chosen map. Multi mode switches the
        /// whole screen: the current map is cleared so LoadAsync takes ActiveAnnotationMapId, the
        /// parent list is told the new id, the map is reloaded and the popup is closed.
        /// </summary>
        private async Task ChangeAnnotationMapOk()
        {
            if(this.IsSingleAnnotationMode)
            {
                await this.UpdateAnnotationMapAnnotations();
                return;
            }

            //Clear current loaded annotation map to force reload with new id
            this.mCurrentAnnotationMap = null;
            this.ActiveAnnotationMapId = this.SelectedAnnotationMap.AnnotationMapId;
            this.UpdateLooplijstActiveAnnotationMapId(this.SelectedAnnotationMap.AnnotationMapId);
            await this.LoadAsync();
            await this.PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Returns without closing the popup when nothing is selected or the selected map is
        /// already the current one.
        /// </summary>
        private async Task UpdateAnnotationMapAnnotations()
        {
            if(this.SelectedAnnotationMap == null || this.mCurrentAnnotationMap.AnnotationMapId == this.SelectedAnnotationMap.AnnotationMapId)
            {
                return;
            }

            // Update the annotations annotationmapId to new selected and clear all other annotations
            var annotations = this.GetAnnotations(this.mCurrentAnnotationMap);
            // In single mode GetAnnotations yields only the current object's annotations. For a
            // map loaded by LoadAsync these are the same Annotation objects the shown view models
            // hold, so a later Save writes the new map id again.
            foreach(var annotation in annotations)
            {
                annotation.AnnotationMapId = this.SelectedAnnotationMap.AnnotationMapId;
                await this.mAnnotationService.UpdateAsync(annotation);
            }

            //Load selected annotationmap
            this.mCurrentAnnotationMap = this.SelectedAnnotationMap;

            // The image shown becomes the selected map's, while AnnotationViewModels is not
            // rebuilt, so the moved annotations stay on screen.
            var path = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectAnnotationMapPath(this.SelectedAnnotationMap.RelatieId, this.SelectedAnnotationMap.AnnotationMapId);
            await this.DrawImageOnCanvas(path);

            this.UpdateLooplijstActiveAnnotationMapId(this.mCurrentAnnotationMap.AnnotationMapId);
            await this.PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Takes or picks a photo, re-encodes it as JPEG at quality 90, copies it to the map's
        /// local path and shows it. A TornevelManualException is shown to the user; any other
        /// failure is only logged. No file path means the user cancelled or an error occurred, and
        /// nothing is changed.
        /// </summary>
        private async Task TakePhotoForMap(bool pickPhoto = false)
        {
            // The relatie comes from the current object, not from the map.
            var relatieId = this.KeuringsObjectListItem?.KeuringsObject?.RelatieId;
            if(relatieId == null)
            {
                return;
            }

            var relatieIdString = this.KeuringsObjectListItem.KeuringsObject.RelatieId.ToString();
            var mapIdString = this.mCurrentAnnotationMap.AnnotationMapId.ToString();
            string photoResponseFilePath = "";
            try
            {
                photoResponseFilePath = await PhotoHelper.TakePhotoForMap(relatieIdString, mapIdString, pickPhoto);
            }
            catch(Exception e)
            {
                // After either kind of failure photoResponseFilePath stays empty, so the method
                // returns below without changes.
                if(e is TornevelManualException)
                {
                    await UserDialogs.AlertAsync(e.Message);
                }
                else
                {
                    Logger.WriteError(e);
                }
            }

            // CrossMedia is initialised after the capture attempt, on every path, including
            // failures.
            await CrossMedia.Current.Initialize();

            if(string.IsNullOrEmpty(photoResponseFilePath))
            {
                return;
            }

            try
            {
                // The photo is decoded and re-encoded in place, so the file at
                // photoResponseFilePath is a JPEG before it is copied.
                using(var bitmap = SKBitmap.Decode(photoResponseFilePath))
                {
                    using(var image = SKImage.FromBitmap(bitmap))
                    {
                        using(SKData output = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                        {
                            //save the file to dist
                            mFileHelper.WriteBytes(photoResponseFilePath, output.ToArray());
                        }
                    }
                }

                // save the file to the local annotationmap directory
                var path = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectAnnotationMapPath((Guid)relatieId, this.mCurrentAnnotationMap.AnnotationMapId);

                // The copy goes to the map's path built from relatie and map id, the same path
                // LoadAsync loads the image from.
                this.mFileHelper.Copy(photoResponseFilePath, path);

                // Load annotation map image from path, for showing on the canvas
                await this.DrawImageOnCanvas(path);

                //set Annotion map image path
                this.mCurrentAnnotationMap.ImagePath = $"{this.mCurrentAnnotationMap.AnnotationMapId}.jpg";
                // Saved last, so a failure earlier in this block leaves ImagePath as it was and
                // shows ErrorTakingPhoto.
                await this.mAnnotationMapService.UpdateAsync(this.mCurrentAnnotationMap);
            }
            catch(Exception e)
            {
                Logger.WriteError(e);
                await UserDialogs.AlertAsync(AppResources.ErrorTakingPhoto);
            }
        }

        /// <summary>
        /// Image always points at the path built from the object's relatie and the current map id,
        /// whatever filePath is. LayoutImage is replaced only when filePath exists, and otherwise
        /// keeps its previous bitmap.
        /// </summary>
        private async Task DrawImageOnCanvas(string filePath)
        {
            var relatieId = this.KeuringsObjectListItem?.KeuringsObject?.RelatieId;
            if(relatieId == null)
            {
                return;
            }

            this.Image =  ImageSource.FromFile(await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectAnnotationMapPath((Guid)relatieId, this.mCurrentAnnotationMap.AnnotationMapId));

            if(this.mFileHelper.Exists(filePath))
            {
                using(var bitmap = SKBitmap.Decode(filePath))
                {
                    this.LayoutImage = bitmap.Copy();
                }
            }
        }

        /// <summary>
        /// Main menu with download, change map, create map and change map image; the last option
        /// opens PhotoMenuToolbar, and cancelling does nothing.
        /// </summary>
        public void MenuToolbar()
        {
            this.UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Title = AppResources.MENU,
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.DownloadMapFromDocumentBeheer, this.DownloadAnnotationMapCommand, "fas-cloud-download-alt"),
                    new CustomActionSheetOption(AppResources.ChangeMap, this.ChangeAnnotationMapCommand, "far-edit"),
                    new CustomActionSheetOption(AppResources.CreateNewAnnotationMap, new AsyncCommand(async () => await this.CreateNewAnnotationMapAndOpen()), "fas-plus"),
                    new CustomActionSheetOption(AppResources.ChangeAnnotationMapImage, this.PhotoMenuCommand, "fas-camera"),
                },
                OnCancel = new Command(() => { })
            });
        }

        /// <summary>
        /// Both options run TakePhotoForMap, with pickPhoto false for the camera and true for the
        /// phone's images.
        /// </summary>
        public void PhotoMenuToolbar()
        {
            this.UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Title = AppResources.MENU,
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.TakePicture, this.TakePhotoForMapCommand, "fas-camera"),
                    new CustomActionSheetOption(AppResources.SelectImageFromPhone, this.PickPhotoForMapCommand, "fas-file-archive")
                },
                OnCancel = new Command(() => { })
            });
        }

        #endregion 

        /// <summary>
        /// Opens AnnotationMapViewModel to create a map. In single mode it asks for confirmation
        /// when the current map has annotations, and passes the current map with MoveAnnotations
        /// set; in multi mode nothing is moved.
        /// </summary>
        private async Task CreateNewAnnotationMapAndOpen()
        {
            if (this.IsSingleAnnotationMode)
            {
                if (this.mCurrentAnnotationMap.Annotations.Any())
                {
                    if (!await this.UserDialogs.ConfirmAsync(
                                    AppResources.CreateNewAnnotationMapWarningMessage,
                                    AppResources.CreateNewAnnotationMapWarningTitle,
                                    AppResources.EmptyBasketOnNewKeuringWarningContinue,
                                    AppResources.CreateNewAnnotationMapWarningCancel))
                    {
                        return;
                    }
                }
                this.Navigator.For<AnnotationMapViewModel>().WithParam(x => x.CreateNewMap, true).WithParam(x => x.MoveAnnotations, true).WithParam(x => x.OldAnnotationMap, this.mCurrentAnnotationMap).Navigate();
            }
            else
            {
                // create new map
                this.Navigator.For<AnnotationMapViewModel>().WithParam(x => x.CreateNewMap, true).WithParam(x => x.MoveAnnotations, false).Navigate();
            }
            // Reached only after navigating, not after a refused confirmation, so Save is skipped
            // when this screen deactivates; the next activation sets the flag back.
            this.AllowedToSave = false;
        }
    }
}
