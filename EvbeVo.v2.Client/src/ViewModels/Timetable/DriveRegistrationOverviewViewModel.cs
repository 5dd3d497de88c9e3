/*
 * Lists the drive registrations dated today and lets the user add, edit or delete them. Activation
 * loads the list through DataService, wrapping each registration in a Drive, and only then creates
 * NewDriveCommand. Choosing a drive or running that command leads into OpenDrive. OpenDrive pushes
 * an edit popup and waits until it disappears; its OK button validates the entry, saves it and
 * reloads the list. A hold gesture offers deletion through an action sheet, with a confirmation
 * first.
 */
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.Data.Extensions;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Localization;
using NodaTime.Extensions;

namespace EvbeVo.v2.Client.ViewModels.Timetable
{
    public class DriveRegistrationOverviewViewModel : CYSANOScreen
    {
        /// <summary>
        /// Shared by the edit view model built in OpenDrive, the save in the OK button and
        /// DeleteDrive.
        /// </summary>
        private readonly IDriveRegistrationService mDriveRegistrationService;


        public DriveRegistrationOverviewViewModel(IDriveRegistrationService driveRegistrationService)
        {
            _disposable = new CompositeDisposable();
            mDriveRegistrationService = driveRegistrationService ?? throw new ArgumentNullException(nameof(driveRegistrationService));
        }

        #region IDispose

        private readonly CompositeDisposable _disposable;
        private bool _disposed;

        /// <summary>
        /// NewDriveCommand is assigned only after LoadAsync completes, so a binding sees the
        /// command through the property change rather than at construction.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await LoadAsync();

            NewDriveCommand = new AsyncCommand(
                async () => {
                    await OpenDrive();
                },
                errorHandler: Logger);

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// The _disposed flag makes a second call return at once, so base.Dispose runs only once;
        /// the composite disposable is released only on the managed path where disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
                _disposable.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Throws with the runtime type's full name once Dispose has set _disposed.
        /// </summary>
        protected virtual void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        #endregion

        private ObservableCollection<Drive> _drives = new ObservableCollection<Drive>();
        /// <summary>
        /// LoadAsync replaces the whole collection, so bound views follow the change notification
        /// from this setter; DeleteDrive instead removes from the existing instance.
        /// </summary>
        public ObservableCollection<Drive> Drives
        {
            get => _drives;
            set
            {
                if (Equals(_drives, value))
                    return;

                _drives = value;
                OnPropertyChanged(nameof(Drives));
            }
        }

        private async Task LoadAsync()
        {
            // Today's trips are matched by day, month and year of now in the zone DriveDate is
            // written in, so the time of day in DriveDate does not matter.
            var now = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
            var drives = await DataService.GetList<DriveRegistration>(x => x.DriveDate.Day == now.Day && x.DriveDate.Month == now.Month && x.DriveDate.Year == now.Year);

            // The wrappers load their dependencies concurrently, and Task.WhenAll returns them in
            // the same order as the fetched registrations.
            var machines = await Task.WhenAll(drives.Select(async x =>
            {
                var drive = new Drive(x);

                await drive.LoadDependencies(DataService);

                return drive;
            }));

            Drives = machines.ToObservableCollection();
        }

        #region Edit selected Drive
        private Drive mDetailDrive;
        /// <summary>
        /// Assigning a different non-null drive opens its popup through OnSelectedDriveChanged, and
        /// the setter returns before that popup closes. Assigning the drive already held does
        /// nothing because of the Equals check.
        /// </summary>
        public Drive SelectedDrive
        {
            get => mDetailDrive;
            set
            {
                if (Equals(mDetailDrive, value))
                    return;

                mDetailDrive = value;
                OnSelectedDriveChanged();
                OnPropertyChanged(nameof(SelectedDrive));
            }
        }

        /// <summary>
        /// Reads SelectedDrive at call time; a null selection opens nothing.
        /// </summary>
        public async void OnSelectedDriveChanged()
        {
            var drive = SelectedDrive;
            if (drive != null)
            {
                await OpenDrive(drive);
            }
        }
        #endregion

        private ICommand newDriveCommand;
        public ICommand NewDriveCommand
        {
            get => newDriveCommand;
            set
            {
                if (Equals(newDriveCommand, value))
                    return;

                newDriveCommand = value;
                OnPropertyChanged(nameof(NewDriveCommand));
            }
        }

        #region Hold Command
        private Command mHoldCommand;
        public Command HoldCommand
        {
            get => mHoldCommand;

            set
            {
                if (Equals(mHoldCommand, value))
                    return;

                mHoldCommand = value;
                OnPropertyChanged(nameof(HoldCommand));
            }
        }

        /// <summary>
        /// Any argument that is not a Drive is ignored. The action sheet has a single delete
        /// option, and the drive is removed only after the user confirms.
        /// </summary>
        public void Hold(object one)
        {
            if (!(one is Drive drive)) return;

            var destroy = drive;

            var options = new List<CustomActionSheetOption>
            {
                new CustomActionSheetOption(AppResources.DeleteButton, new AsyncCommand(async () =>
                {
                    if (await UserDialogs.ConfirmAsync(AppResources.CONFIRM_DELETE, null, AppResources.OK, AppResources.CANCEL))
                    {
                        await DeleteDrive(destroy);
                    }
                }, errorHandler: Logger), "fas-trash-alt")
            };

            UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Options = options
            });
        }
        #endregion

        /// <summary>
        /// The registration is built with the current serviceman's MedewerkerId. The drive leaves
        /// the list only after the service call returns; on failure the error is logged and the
        /// list stays unchanged.
        /// </summary>
        public async Task DeleteDrive(Drive drive)
        {
            try
            {
                await mDriveRegistrationService.DeleteAsync(drive.GetDriveRegistration(CurrentServiceman.MedewerkerId));
                Drives.Remove(drive);
            }
            catch (Exception e) 
            {
                Logger.WriteError(e);
            }
        }

        /// <summary>
        /// A null drive means a new entry. It is prefilled from the drive with the latest
        /// StartDate: for drives starting at 08:00 and 13:00, the 13:00 drive's Stop becomes the
        /// new Start. Its To becomes From, or the serviceman's NawDriveReg when To is null.
        /// </summary>
        public async Task OpenDrive(Drive drive = null)
        {
            var model = new DriveRegistrationEditViewModel(mDriveRegistrationService);
            IoC.BuildUp(model);

            // model.Drive is written in the prefill branch below, which follows this first load; a
            // second load runs after the drive has been assigned or prefilled.
            await model.LoadAsync();

            if (drive != null)
            {
                model.Drive = drive;
            }
            else if (Drives.Any())
            {
                var temp = Drives.OrderBy(x => x.StartDate).LastOrDefault();
                if (temp != null)
                {
                    model.Drive.Start = temp.Stop;
                    model.Drive.From = temp.To ?? CurrentServiceman.NawDriveReg;
                }
            }

            await model.LoadAsync();

            // Set when the popup disappears. OpenDrive therefore completes, and the using block
            // disposes the popup view model, only after the popup is gone.
            var labourEvent = new AsyncManualResetEvent();

            using (var vm = new PopupPageViewModel(model))
            {
                vm.OkButtonCommand = new AsyncCommand(async () =>
                {
                    const int MaxKilometers = 250;

                    var dr = model.Drive.GetDriveRegistration(CurrentServiceman.MedewerkerId);
                    // A registration without an Id or DriveId gets a fresh Guid, and its Id is
                    // that Guid's string form.
                    if (dr.Id == null || dr.DriveId == Guid.Empty)
                    {
                        dr.DriveId = Guid.NewGuid();
                        dr.Id = dr.DriveId.ToString();
                    }

                    // Each failed check shows an alert and returns, so the popup stays open with
                    // the entered data.
                    if (string.IsNullOrWhiteSpace(dr.StartAddress))
                    {
                        await UserDialogs.AlertAsync("Van adres niet ingevuld!");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(dr.StopAddress))
                    {
                        await UserDialogs.AlertAsync("Naar adres niet ingevuld!");
                        return;
                    }

                    // With odometer readings of 10000 and 10300 the total is 300, which exceeds
                    // 250 and asks for confirmation. Exactly 250 passes without a prompt.
                    var totalKilometers = dr.StopOdometer - dr.StartOdometer;

                    if (totalKilometers > MaxKilometers)
                    {
                        if (!await UserDialogs.ConfirmAsync("Aantal ingevoerde kilometers is meer dan 250, toch doorgaan?", null, AppResources.OK, AppResources.CANCEL))
                        {
                            return;
                        }
                    }

                    // The update is awaited before the popup is popped, so the page stays open with
                    // the entered data if UpdateAsync throws; the error is logged and shown.
                    try
                    {
                        await mDriveRegistrationService.UpdateAsync(dr);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e);
                        await UserDialogs.AlertAsync(e.Message);
                        return;
                    }

                    // The list is reloaded after the popup closes so that the saved drive appears
                    // with its dependencies loaded.
                    await PopupNavigation.PopAsync();

                    await LoadAsync();
                }, errorHandler: Logger);

                var popup = Navigator.GetPageForViewModel<PopupPageViewModel>(vm) as Rg.Plugins.Popup.Pages.PopupPage;

                // Fires on any way the popup closes, not only after a successful save.
                popup.Disappearing += (s, e) => labourEvent.Set();

                await PopupNavigation.PushAsync(popup);
                await labourEvent.WaitAsync();
            }
        }

        #region Title
        /// <summary>
        /// Taken from the localized resources.
        /// </summary>
        public override string Title => AppResources.DriveRegistrationOverviewViewModel_Title__Ritregistratie;
        #endregion
    }
}
