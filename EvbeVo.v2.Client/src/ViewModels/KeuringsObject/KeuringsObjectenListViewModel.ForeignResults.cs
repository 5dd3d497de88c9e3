/*
 * Builds list items for the inspection-object list from stored inspection results, and creates a
 * blank result and queues it for sync when the object has none for the current inspection type.
 * OpenResult gathers the object's results and sub-object categories, loads inspection values when
 * the object has none, and composes an exception/next-inspection note and a caption. The delete
 * and direct-OK members hand work to the data service. ReloadIfNoSchedules uses the selected
 * schedule to decide between reloading the whole list and creating and opening a new item.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation;
using Caliburn.Micro;
using Nito.AsyncEx;
using PropertyChanged;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;


namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    using KeuringsObject = EvbeVo.v2.Client.Domain.Entities.KeuringsObject;

    [AddINotifyPropertyChangedInterface]
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        #region Fields

        #endregion



        #region Properties
        public bool HasObjectChildren
        {
            set
            {

            }
            get
            {
                // True when the child-object source holds an object whose id equals the selected
                // item's parent id, so a selected item must be set before this is read.
                return InspectionChildObjectSource.Any(i => i.KeuringsObject.KeuringsObjectId == mSelectedItem.KeuringsObject.Parentid);
            }
        }
        #endregion

        /// <summary>
        /// Combines the object's result for the current inspection type with the sub-object
        /// categories for its object type and relation, plus the caption and note built below.
        /// </summary>
        private async Task<KeuringsObjectListItem> OpenResult(KeuringsObject inspectionObject)
        {


            var objectInspections = await DataService.GetObjectInspections(inspectionObject.KeuringsObjectId);

            var subCats = await DataService.GetSubObjectCategorieForObjectType(inspectionObject.ObjectTypeid, inspectionObject.RelatieId);

            // Only the first result whose type matches the current inspection type is used.
            var inspectionResult = objectInspections.FirstOrDefault(x => x.KeuringstypeId == mInspectionType.KeuringstypeId);

            if (inspectionResult == null)
            {
                //Create empty inspectionResult
                inspectionResult = new KeuringResult
                {
                    KeuringsObject = inspectionObject,
                    Keuringstype = mInspectionType,
                    KeuringResultId = Guid.NewGuid(),
                    KeuringDatum = DateTimeOffset.Now,
                    Medewerker = DataService.CurrentEngineer


                };
                // The blank result is inserted and submitted before the sync entry is written, so
                // the stored record exists by the time it is queued.
                KeuringResultDao.Instance.Insert(inspectionResult);
                KeuringResultDao.Instance.SubmitChanges();

                var queueItem = new KeuringResultSyncQueue
                {
                    MedewerkerId = DataService.CurrentEngineer.ServerGeneratedId.ToString(),
                    DateTime = DateTimeOffset.Now,
                    KeuringRelatieId = DataService.CurrentEngineer.RelatieId.ToString(),
                    KeuringResultId = inspectionResult.ServerGeneratedId.ToString(),
                    KeuringResultVersion = inspectionResult.Version,
                    KeuringsObjectId = inspectionResult.KeuringsObjectId.ToString(),
                    KeuringstypeId = inspectionResult.KeuringstypeId.ToString(),
                    Type = E2BSyncItemType.KeuringResult
                };
                // Only these values from the queue item go into the sync log; the object itself
                // just gathers them.
                await KeuringResultSyncQueueDao.Instance.InsertSyncLog(queueItem.Version, queueItem.MedewerkerId, queueItem.KeuringRelatieId, queueItem.KeuringResultId,
                    queueItem.KeuringsObjectId, queueItem.KeuringstypeId, queueItem.Type);

            }

            // Values are loaded only when the object has none, so values already on the object are
            // kept as they are.
            if (inspectionResult.KeuringsObject.InspectionValues == null || inspectionResult.KeuringsObject.InspectionValues.Count == 0)
            {
                int inspectionValueCount = DataService.LoadInspectionValues(inspectionResult.KeuringsObject, mInspectionType);
            }


            // exemtie melding
            string exMsg = string.Empty;
            if (inspectionObject != null)
            {
                if (inspectionObject.Exception == true)
                {
                    exMsg = AppResources.KeuringResultListitemExceptionMessage;
                }

                if (inspectionObject.DateNextInspection != null)
                {
                    var dateFormat = (string)DataService.GetDeviceSetting(DeviceConstants.DATE_FORMAT_KEY);

                    // The blank-line separator is added only when an exception note precedes the
                    // date note; an object with an exception and a next date gives "exception
                    // text, blank line, other-inspections text, newline, date".
                    if (exMsg != string.Empty)
                    {
                        exMsg = exMsg + "\n\n";
                    }

                    exMsg = exMsg + AppResources.KeuringResultListitemOtherInspectionMessages;

                    KeuringsObject docheck = (KeuringsObject)inspectionObject.Clone();

                    // The next inspection date is shown in local time, formatted with the date
                    // format stored in the device settings.
                    exMsg = exMsg + "\n " + DateTimeHelper.GetLocalDateTime(docheck.DateNextInspection).ToString(dateFormat);
                }
            }


            // The caption is the NEN number and the description joined by one space.
            var navMessage = inspectionObject.NenNummer + " " + inspectionObject.Description;

            return new KeuringsObjectListItem(inspectionResult, subCats, navMessage, exMsg);
        }

        /// <summary>
        /// Hands the direct-OK action for the parent of sub-objects to the data service and awaits
        /// it.
        /// </summary>
        private async Task DirectOkParentOfSubobjects(KeuringsObject inspectionObject)
        {
            await DataService.DirectOkParentOfSubobjects(inspectionObject);
        }

        /// <summary>
        /// Hands the delete to the data service and awaits it.
        /// </summary>
        private async Task DeleteAsync(KeuringsObject inspectionObject)
        {
            await DataService.DeleteAsync(inspectionObject);
        }

        public async Task ReloadIfNoSchedules()
        {

            long memoryBefore;
            // The working-set size is written to the console on a thread-pool task, and that task
            // finishes before the schedule check.
            await Task.Run(async () =>
            {
                memoryBefore = GC.GetAllocatedBytesForCurrentThread();
                await Console.Out.WriteLineAsync("GC Memory: " + System.Diagnostics.Process.GetCurrentProcess()?.WorkingSet64);
            });

            // With no schedule selected, the whole list reloads. A non-bulk schedule creates and
            // opens a new item. A bulk schedule leads to no further action.
            if (mSelectedSchedule == null)
            {
                await ReloadAll();
                return;
            }
            else
            {
                if (mSelectedSchedule.BulkSchedule == false)
                {
                    await DataService.CreateNewAndOpen();
                }
            }


        }

        #region construction
        public KeuringsObjectenListViewModel()
        {

        }
        #endregion

    }
}
