/*
 * Abstract base view model for service order lists: it opens map navigation to the current
 * relation, opens a contact call popup, and routes a selected service order to its detail screen.
 * When the timetable module is active, OpenDetail either reopens the order already being worked on
 * or calls StartServiceOrder. StartServiceOrder may ask whether to view or execute, closes another
 * order's open activity, starts time registration and launches the drive and GPS work in the
 * background. Relation and service order context come from StateManager, while ActiveModules,
 * Navigator and the loggers are inherited.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Contact;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.ViewModels.Timetable;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.ViewModels.BaseViewModels
{
    public abstract class ServiceOrderListBaseViewModel : CYSANOScreen
    {
        private bool mDisposed;
        private readonly IDevice mDevice;
        private readonly IGenericDataService<Relatie> mRelationService;
        private readonly IGenericDataService<ContactPersoon> mContactService;
        private readonly IServiceOrderService mServiceOrderService;
        private readonly IWorkShiftService mWorkshiftService;
        private readonly IDriveRegistrationService mDriveRegistrationService;
        /// <summary>
        /// Starts true so the first OnActivateAsync call clears it and skips base activation once;
        /// every later activation reaches the base.
        /// </summary>
        private bool mSingleInit = true;

        protected ServiceOrderListBaseViewModel(
            IDevice device,
            IGenericDataService<Relatie> relationService,
            IGenericDataService<ContactPersoon> contactService,
            IServiceOrderService serviceOrderService,
            IWorkShiftService workshiftService,
            IDriveRegistrationService driveRegistrationService)
        {
            // mDevice is used only in DriveToPopup, to hash the device id for the GPS log.
            mDevice = device;
            // Each service is required; a null argument throws ArgumentException carrying the
            // parameter name.
            mRelationService = relationService ?? throw new ArgumentException(nameof(relationService));
            mContactService = contactService ?? throw new ArgumentException(nameof(contactService));
            mServiceOrderService = serviceOrderService ?? throw new ArgumentException(nameof(serviceOrderService));
            mWorkshiftService = workshiftService ?? throw new ArgumentException(nameof(workshiftService));
            mDriveRegistrationService = driveRegistrationService ?? throw new ArgumentException(nameof(driveRegistrationService));
        }

        protected async Task OpenNavigation()
        {
            var relation = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);
            // Coordinates are used only when both are present; otherwise the maps helper gets an
            // address string such as "Street 1, 1234 AB, Town" built from visit address, postcode
            // and city.
            if (relation.Latitude.HasValue && relation.Longitude.HasValue)
            {
                await Map.OpenAsync((double)relation.Latitude.Value, (double)relation.Longitude.Value);
            }
            else
            {
                Extensions.Helper.Functions.OpenMaps($"{relation.Bezoekadres}, {relation.Bezoekpostcode}, {relation.Bezoekplaats}");
            }
        }

        protected async Task OpenCallContactList()
        {
            await CallContactPopup.OpenCallContactList(StateManager, mRelationService, mContactService, Navigator, PopupNavigation);
        }

        protected async Task OpenDetail(global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder serviceOrder)
        {
            // Without the timetable module the detail opens directly, with no ViewOnly parameter
            // and no time registration.
            if (ActiveModules.Contains(TornevelModules.TimetableGeneral))
            {
                var workShift = await mWorkshiftService.GetCurrentWorkshift(CurrentServiceman.MedewerkerId);
                WorkShiftActivity workShiftActivity = null;
                // A running activity is looked up only for a shift that has no stop time yet.
                if (workShift != null && !workShift.StopTime.HasValue)
                {
                    workShiftActivity = await mWorkshiftService.GetByLastActivityWithoutStoptime(workShift.WorkShiftId);
                    // If the last open activity already belongs to this order, the detail reopens
                    // in execute mode and no new registration is started.
                    if (workShiftActivity is { ServiceOrderId: not null } && workShiftActivity.ServiceOrderId == serviceOrder.ServiceOrderId)
                    {
                        Navigator.For<ServiceOrderViewModel>()
                            .WithParam(c => c.ViewOnly, false)
                            .WithParam(c => c.CurrentServiceOrderId, serviceOrder.ServiceOrderId)
                            .Navigate(true);

                        return;
                    }
                }

                // Here workShift may be null or stopped, and workShiftActivity null or tied to
                // another order.
                await StartServiceOrder(serviceOrder, workShift, workShiftActivity);
            }
            else
            {
                Navigator.For<ServiceOrderViewModel>()
                    .WithParam(c => c.CurrentServiceOrderId, serviceOrder.ServiceOrderId)
                    .Navigate(true);
            }
        }

        public async Task StartServiceOrder(global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder serviceOrder, WorkShift workShift, WorkShiftActivity workShiftActivity)
        {
            try
            {
                var viewOnly = false;
                // The view-or-execute prompt appears only for an order whose check is completed
                // and whose completion predates the last sync.
                if (serviceOrder.ControleVoltooid == true &&
                    (LastSyncDate > serviceOrder.DatumControleVoltooid))
                {
                    // ConfirmAsync returns true for the OK button (Execute), so viewOnly becomes
                    // true only when the user picks View.
                    viewOnly = !await UserDialogs.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.OptionViewOrExecute,
                        OkText = AppResources.OptionExecute,
                        CancelText = AppResources.OptionView
                    });
                }

                if (viewOnly)
                {
                    Navigator.For<ServiceOrderViewModel>()
                        .WithParam(c => c.ViewOnly, true)
                        .WithParam(c => c.CurrentServiceOrderId, serviceOrder.ServiceOrderId)
                        .Navigate(true);

                    return;
                }

                // An open activity for an order other than StateManager.CurrentServiceOrder gets
                // its stop time set to now before the new registration starts.
                if (workShift != null &&
                    workShift.StopTime == null &&
                    workShiftActivity is { ServiceOrderId: not null } &&
                    workShiftActivity.ServiceOrderId != StateManager.CurrentServiceOrder)
                {
                    workShiftActivity.StopTime = Extensions.Helper.Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
                    await mWorkshiftService.UpdateWorkshiftActivity(workShiftActivity);
                }

                // Guid.Empty is passed when no current order is set; a false result sends the user
                // to the timetable overview instead of the detail.
                var succesAction = await mWorkshiftService.TijdRegistratieStart(StateManager.CurrentServiceOrder ?? Guid.Empty,
                    CurrentServiceman.MedewerkerId, workShift, workShiftActivity);

                if (!succesAction)
                {
                    await Navigator.NavigateToViewModelAsync<TimetableOverviewViewModel>(parameter: null, animated: true);
                    return;
                }

                // The drive popup and GPS update run without being awaited and are handed to
                // FireAndForgetSafeAsync with Logger, so navigation continues at once.
                Task.Run(async () => { await DriveToPopup(); }).FireAndForgetSafeAsync(Logger);
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the navigation below, so the detail
                // still opens in execute mode when a step above throws.
                var talnoFenLogger = IoC.Get<IAPKLogger>();
                talnoFenLogger.WriteError(ex);
            }

            // Reached after a started registration or an exception, not after the view-only or
            // failed-registration returns.
            Navigator.For<ServiceOrderViewModel>()
                .WithParam(c => c.ViewOnly, false)
                .WithParam(c => c.CurrentServiceOrderId, serviceOrder.ServiceOrderId)
                .Navigate(true);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (mSingleInit)
                {
                    mSingleInit = false;
                    return;
                }
                await base.OnActivateAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        /// <summary>
        /// Drive registration and GPS logging are independent; each runs only when its module is
        /// active.
        /// </summary>
        async Task DriveToPopup()
        {
            if (ActiveModules.Contains(TornevelModules.DriveRegistration))
            {
                var relation = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);
                await DriveRegistrationEditViewModel.DriveToPopup(Logger, PopupNavigation, $"{relation.Bezoekadres} {relation.Bezoekplaats}", mDriveRegistrationService, CurrentServiceman, null, null);
            }

            if (ActiveModules.Contains(TornevelModules.GpsRegistration))
            {
                // The GPS log is keyed by the MD5 hash of the device id rather than the raw id.
                await GpsFunctions.UpdateGpsLog(DataService, Extensions.Helper.Functions.CalculateMD5Hash(mDevice.DeviceId()));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against repeated disposal so base.Dispose runs at most once.
            if (mDisposed)
            {
                return;
            }

            mDisposed = true; 
            
            base.Dispose(disposing);
        }
    }
}
