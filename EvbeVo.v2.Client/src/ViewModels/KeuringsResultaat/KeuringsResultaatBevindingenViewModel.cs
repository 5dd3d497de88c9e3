/*
 * Manages one finding (bevinding) for the current inspection result, with its photo and its
 * remarks. On activation it either shows the stored photo of an existing finding, or creates and
 * numbers a new finding and starts Photo at once. LoadHints builds an action sheet of master-table
 * texts that append to the remarks. CanCloseAsync saves the finding and, when no photo file exists
 * at PhotoPath, asks the user and may delete the record. CurrentKeuringsResultaatBevinding must be
 * set before PhotoPath, Photo or CanCloseAsync run, because they all dereference it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public class KeuringsResultaatBevindingenViewModel : CYSANOScreen
    {
        public readonly IFileHelper FileHelper;
        private readonly IGenericDataService<Domain.Entities.KeuringsResultaatBevindingen> mInspectionResultActionService;
        private Domain.Entities.KeuringsResultaatBevindingen htt;
        /// <summary>
        /// Setting the finding also raises Opmerkingen, because that property reads through the
        /// current finding and its shown value changes with it.
        /// </summary>
        public Domain.Entities.KeuringsResultaatBevindingen CurrentKeuringsResultaatBevinding { 
            get => htt;
            set
            {
                if (Equals(htt, value)) return;
                htt = value;
                OnPropertyChanged(nameof(Opmerkingen));
                OnPropertyChanged(nameof(CurrentKeuringsResultaatBevinding));
            }
        }
        private Guid? htu;
        /// <summary>
        /// Filters the hints in LoadHints; it must be set before activation, because changing it
        /// afterwards does not reload the hint sheet.
        /// </summary>
        public Guid? CategorieId
        {
            get => htu;
            set
            {
                if (htu == value) return;
                htu = value;
                OnPropertyChanged(nameof(CategorieId));
            }
        }
        private Guid? htv;
        public Guid? SoortId
        {
            get => htv;
            set
            {
                if (htv == value) return;
                htv = value;
                OnPropertyChanged(nameof(SoortId));
            }
        }
        private ImageSource htw;
        public ImageSource Image { 
            get => htw;
            set
            {
                if (Equals(htw, value)) return;
                htw = value;
                OnPropertyChanged(nameof(Image));
            }
        }
        /// <summary>
        /// Each read of this property builds a new AsyncCommand around Photo.
        /// </summary>
        public ICommand PhotoCommand => new AsyncCommand(Photo, null, Logger);
        private bool htx;

        /// <summary>
        /// When true, Photo picks an image from the gallery; when false, it takes a new photo with
        /// the camera.
        /// </summary>
        public bool PickPhoto
        {
            get => htx;
            set
            {
                if(htx == value) return;
                htx = value;
                OnPropertyChanged(nameof(PickPhoto));
            }
        }

        public override string Title => AppResources.KeuringsResultaatBevindingenViewModel__Keuringsresultaat_bevindingen;

        public KeuringsResultaatBevindingenViewModel(IGenericDataService<Domain.Entities.KeuringsResultaatBevindingen> inspectionResultActionService,
            IFileHelper fileHelper)
        {
            this.mInspectionResultActionService = inspectionResultActionService;
            this.FileHelper = fileHelper;
        }

        /// <summary>
        /// Rebuilds the hint sheet from scratch on each call, and hintsvisible is only ever set to
        /// true here. For CategorieId A and SoortId B, the query returns rows (A,B), (A,null) and
        /// (null,null), and leaves out (A,C).
        /// </summary>
        async Task LoadHints()
        {
            hintActionSheet = new TALNOFENActionSheetConfig
            {
                OnCancel = new Command(() =>
                {
                    
                }),
                Options = new List<CustomActionSheetOption>()
            };

            List<StamtabelKeuringsResultaatWerkzaamheden> hints;

            // Returning here still leaves the empty sheet in place, so showHints opens a sheet
            // with no options.
            if (!CategorieId.HasValue)
                return;

            hints = await DataService.GetList<StamtabelKeuringsResultaatWerkzaamheden>(q =>
                (q.CategorieId == CategorieId && (q.SoortId == SoortId || q.SoortId == null))
                || (q.CategorieId == null && q.SoortId == null));

            foreach (var hint in hints.OrderBy(c => c.Omschrijving))
            {
                // Each option's command captures its own hint and appends that text plus CR LF to
                // the remarks, so repeated picks add one line each.
                hintActionSheet.Options.Add(new CustomActionSheetOption(hint.Omschrijving,
                    new Command(() => { Opmerkingen = Opmerkingen + hint.Omschrijving + '\r' + '\n'; }), "fas-plus"));
            }

            if (hints.Count > 0)
                hintsvisible = true;
        }

        private bool hty;
        private TALNOFENActionSheetConfig hintActionSheet;
        /// <summary>
        /// Each read returns a new command that shows whatever hintActionSheet holds when it runs;
        /// this is null until LoadHints has run.
        /// </summary>
        public Command showHints
        {
            get
            {
                return new Command(() => { UserDialogs.ActionSheet(hintActionSheet); });
            }
        }
        public bool hintsvisible
        {
            get => hty;
            set
            {
                if (hty == value) return;
                hty = value;
                OnPropertyChanged(nameof(hintsvisible));
            }
        }

        /// <summary>
        /// Proxies the finding's Opmerking. With no current finding, a new value is not stored, yet
        /// the change is still raised and the getter keeps returning null.
        /// </summary>
        public string Opmerkingen
        {
            get => CurrentKeuringsResultaatBevinding?.Opmerking;
            set
            {
                if (string.Equals(Opmerkingen, value, StringComparison.Ordinal)) return;
                if (CurrentKeuringsResultaatBevinding != null)
                    CurrentKeuringsResultaatBevinding.Opmerking = value;
                OnPropertyChanged(nameof(Opmerkingen));
            }
        }

        /// <summary>
        /// Tracks the number used for FotoNr; it stays 1 for an existing finding, where it is not
        /// used.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var i = 1;
            if (CurrentKeuringsResultaatBevinding != null)
            {
                if (FileHelper.Exists(await PhotoPath()))
                    Image = ImageSource.FromFile(await  PhotoPath());
            }
            else
            {
                // The new finding's number is one past the count of findings already stored for
                // the current result; with 3 stored, FotoNr becomes 4.
                i = (await DataService.GetList<Domain.Entities.KeuringsResultaatBevindingen>(x =>
                        x.KeuringsResultaatId == StateManager.CurrentKeuringsResultaat)).Count + 1;

                // One Guid serves as the string Id, the BevindingId and the relative photo file
                // name, so the three always match.
                var g = Guid.NewGuid();

                var bevinding = new Domain.Entities.KeuringsResultaatBevindingen
                {
                    Id = g.ToString(),
                    BevindingId = g,
                    KeuringsResultaatId = StateManager.CurrentKeuringsResultaat ?? Guid.Empty,
                    FotoLokatie = Path.Combine("Foto - KeuringsResultaat",$"{g}.{"jpg"}"),
                    FotoNr = (short)i
                };

                // The record is stored before the photo is taken, so CanCloseAsync can delete it
                // if the user leaves without a photo.
                await mInspectionResultActionService.CreateAsync(bevinding);

                // Assigned before Photo runs, because PhotoPath and the date stamp read this
                // finding.
                CurrentKeuringsResultaatBevinding = bevinding;

                await Photo();
            }

            await LoadHints();

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Builds the photo location from the current relation (Guid.Empty if none) and the
        /// finding's BevindingId, so a null current finding throws here.
        /// </summary>
        async Task<string> PhotoPath()
        {
            return await BusinessLogic.ModelFunctions.KeuringsObject.GetBevindingPhotoPath(FileHelper,
                StateManager.CurrentRelatie ?? Guid.Empty, CurrentKeuringsResultaatBevinding.BevindingId);
        }

        /// <summary>
        /// Saves first so remarks are kept on every path. Every path returns true, so the screen
        /// never refuses to close; the photo check uses System.IO.File directly.
        /// </summary>
        public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            await mInspectionResultActionService.UpdateAsync(CurrentKeuringsResultaatBevinding);

            if (File.Exists(await PhotoPath()))
                return true;

            var result = await UserDialogs.ConfirmAsync(AppResources.NotCompleteCancel, null, AppResources.Yes,
                AppResources.No);

            // Answering yes deletes the stored finding; answering no keeps it without a photo.
            if (result)
                await mInspectionResultActionService.DeleteAsync(x =>
                    x.BevindingId == CurrentKeuringsResultaatBevinding.BevindingId);

            await base.CanCloseAsync(cancellationToken);

            return true;
        }

        /// <summary>
        /// The camera and permission check applies to both modes, so even gallery picking needs a
        /// usable camera.
        /// </summary>
        public async Task Photo()
        {
            await CrossMedia.Current.Initialize();
            MediaFile file = null;

            // Both modes stop here unless the camera is available and its permission is granted;
            // the camera permission is requested when it is not yet granted.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported ||
                (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted &&
                 await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted))
            {
                Logger.WriteError(new TornevelManualException(AppResources.NoCamera));
                return;
            }

            if (PickPhoto)
            {
                // When picking is not supported, it requests each missing permission and then
                // checks again below.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    var isCamera = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    var isMedia = await Permissions.CheckStatusAsync<Permissions.Media>();
                    var isStorageRead = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                    var isStorageWrite = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                    if (isCamera != PermissionStatus.Granted)
                        await Permissions.RequestAsync<Permissions.Camera>();
                    if (isMedia != PermissionStatus.Granted)
                        await Permissions.RequestAsync<Permissions.Media>();
                    if (isStorageRead != PermissionStatus.Granted)
                        await Permissions.RequestAsync<Permissions.StorageRead>();
                    if (isStorageWrite != PermissionStatus.Granted)
                        await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                // Still unsupported after the requests means file stays null and the method ends
                // at the path check.
                if (CrossMedia.Current.IsPickPhotoSupported)
                {
                    file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions(){ CompressionQuality = 30});
                }
            }
            else
            {
                // The camera file is named after the current inspection result and placed in a
                // directory named after the current relation.
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    CompressionQuality = 30,
                    Directory = StateManager.CurrentRelatie?.ToString() ?? "",
                    Name = StateManager.CurrentKeuringsResultaat + ".jpg"
                });
            }

            // A cancelled capture or pick yields no path, and nothing is changed.
            if (file?.Path == null) return;

            var inspectionResult = await DataService.Get<Domain.Entities.KeuringsResultaat>(StateManager.CurrentKeuringsResultaat);
            var inspectionObject = await DataService.Get<Domain.Entities.KeuringsObject>(StateManager.CurrentKeuringsObject);

            // Only with a known inspection date is the image stamped with the object number,
            // FotoNr and that date, and the file overwritten in place before copying.
            if (inspectionResult?.Keuringsdatum != null)
            {
                FileHelper.WriteBytes(file.Path,
                    Functions.EditImage(file.Path, string.Format("Obj:{0} Nr:{1} {2:dd-MM-yyyy HH:mm)}",
                        inspectionObject.Nummmer, CurrentKeuringsResultaatBevinding.FotoNr, inspectionResult.Keuringsdatum.Value)));
            }

            var path = await PhotoPath();

            // Copies the captured or picked file to the finding's own path, which is what
            // CanCloseAsync and OnActivateAsync later check for.
            FileHelper.Copy(file.Path, path);

            Image = ImageSource.FromFile(path);

            NotifyOfPropertyChange(() => Image);
        }
    }
}
