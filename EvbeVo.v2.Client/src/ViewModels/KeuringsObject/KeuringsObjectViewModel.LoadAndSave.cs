/*
 * Loads an existing inspection object's picker selections, photo and scanner feed into the view
 * model, and saves edits back, carrying number and location changes down to its child objects.
 * LoadKeuringsObjectData resolves the category, brand, kind and type selections from the ids
 * stored on CurrentKeuringsObject, runs CheckCharacteristics and then CheckValidation, stores a
 * photo handed over through StateManager's volatile state, and subscribes to scan results. Save
 * stores the object first, then compares it with InitialKeuringsObject to decide which child
 * objects need rewriting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Localization;

using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Views.KeuringsObject;
using Microsoft.EntityFrameworkCore.Internal;
using NodaTime;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
    {

        private async Task LoadKeuringsObjectData()
        {
            // With no current object there is nothing to load, so no selection, photo or scanner
            // subscription changes.
            if (CurrentKeuringsObject == null)
                return;

            // The category is fetched only when the object has a category id that differs from the
            // one already selected, so a repeated load skips the lookup.
            if (CurrentKeuringsObject is { Categorieid: not null } && SelectedCategorie?.KenmerkId != CurrentKeuringsObject.Categorieid)
                SelectedCategorie =
                    await DataService.Get<StamtabelKeuringsObjectKenmerk>(CurrentKeuringsObject.Categorieid);

            // An existing object whose category could not be loaded gets a placeholder showing the
            // not-found text. With a null Categorieid, its Id is null and its KenmerkId is
            // Guid.Empty.
            if (SelectedCategorie == null && !IsNew)
                SelectedCategorie = new StamtabelKeuringsObjectKenmerk
                {
                    Id = CurrentKeuringsObject.Categorieid?.ToString().ToUpper(),
                    KenmerkId = CurrentKeuringsObject.Categorieid ?? Guid.Empty,
                    Omschrijving = AppResources.KeuringsObjectViewModel__not_found
                };

            // Brand, kind and type follow the same rule: fetch only when the id is set and differs
            // from the current selection. Otherwise the previous selection stays.
            if (CurrentKeuringsObject.Merkid is { } merkId && merkId != SelectedMerk?.KenmerkId)
                SelectedMerk = await mStamtabelKeuringsObjectKenmerkService.GetAsync(e =>
                    e.KenmerkId == CurrentKeuringsObject.Merkid);

            if (CurrentKeuringsObject.Soortid is { } soortId && soortId != SelectedSoort?.KenmerkId)
                SelectedSoort = await mStamtabelKeuringsObjectKenmerkService.GetAsync(e =>
                    e.KenmerkId == CurrentKeuringsObject.Soortid);

            // Only the type lookup also loads its StamtabelKeuringsObjectKenmerkConfig navigation.
            if (CurrentKeuringsObject.Typeid is { } typeId && typeId != SelectedType?.KenmerkId)
                SelectedType = await mStamtabelKeuringsObjectKenmerkService.GetAsync(e =>
                    e.KenmerkId == CurrentKeuringsObject.Typeid, i => i.StamtabelKeuringsObjectKenmerkConfig);

            // Runs after all four selections are resolved, and before validation.
            CheckCharacteristics();

            await CheckValidation();

            // A photo passed in under the "SVDMAPVIEW" key is used only when the stored value is a
            // byte array.
            if (StateManager.VolatileStateData.TryGetValue("SVDMAPVIEW", out var imageBytes) &&
                imageBytes is byte[] bytes)
            {
                // Removing the entry means the same bytes are written once, not again on the next
                // load.
                StateManager.VolatileStateData.Remove("SVDMAPVIEW");

                var fileName = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
                    CurrentKeuringsObject.KeuringsObjectId);

                _filehelper.WriteBytes(fileName, bytes);

                // Setting FotoLokatie makes the non-blank check below pass, so LoadImageAsync also
                // runs for the photo just written.
                CurrentKeuringsObject.FotoLokatie =
                    $"Foto - KeuringsObjecten/{CurrentKeuringsObject.KeuringsObjectId}.jpg";

                var imagePath = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
                    CurrentKeuringsObject.KeuringsObjectId);

                Image = ImageSource.FromFile(imagePath);
            }

            // Task.Run moves the path lookup off the calling thread. The Image assignment then
            // happens on that worker.
            if (!string.IsNullOrWhiteSpace(CurrentKeuringsObject.FotoLokatie))
                await Task.Run(LoadImageAsync);

            if (_scanner.SdkScannerSupported)
            {
                // The old subscription is disposed before a new one is made, so repeated loads do
                // not stack OnScanResult handlers.
                _scannerDisposable?.Dispose();

                // If ScanObservable is null, _scannerDisposable ends up null and no scan handler
                // is attached.
                _scannerDisposable = _scanner.ScanObservable?.Subscribe(OnScanResult);
            }
        }
        /// <summary>
        /// Shows the object's stored photo.
        /// </summary>
        private async Task LoadImageAsync()
        {
            var imagePath = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
                CurrentKeuringsObject.KeuringsObjectId);

            Image = ImageSource.FromFile(imagePath);
        }

        public async Task Save()
        {
            try
            {
                // Nothing is saved while validation reports an error, and the caller is not told.
                if (CurrentKeuringsObject == null || HasError)
                    return;

                // Surrounding spaces are trimmed before storing, so the prefix comparison with
                // child numbers below works on trimmed values.
                if (!string.IsNullOrWhiteSpace(CurrentKeuringsObject.Nummmer))
                    CurrentKeuringsObject.Nummmer = CurrentKeuringsObject.Nummmer.Trim();

                if (!string.IsNullOrWhiteSpace(CurrentKeuringsObject.Serienummer))
                    CurrentKeuringsObject.Serienummer = CurrentKeuringsObject.Serienummer.Trim();

                if (SelectedParentObjectListItem != null)
                    CurrentKeuringsObject.Parentid = SelectedParentObjectListItem.ItemId;

                await mInspectionObjectService.UpdateAsync(CurrentKeuringsObject);

                // Without the snapshot taken at load there is nothing to compare, so child objects
                // and the activity record are skipped.
                if (InitialKeuringsObject == null)
                    return;

                if (BusinessLogic.ModelFunctions.KeuringsObject.IsParentObject(DataService, CurrentKeuringsObject))
                {
                    var childObjects = await DataService.GetList<Domain.Entities.KeuringsObject>(q =>
                        q.Parentid == CurrentKeuringsObject.KeuringsObjectId);

                    // A parent with no children returns here, which also skips the activity
                    // record.
                    if (!childObjects.Any())
                        return;

                    // Set by either change below, and decides whether any child is written back.
                    var locationUpdate = false;
                    if (InitialKeuringsObject.Nummmer != CurrentKeuringsObject.Nummmer &&
                        !string.IsNullOrWhiteSpace(InitialKeuringsObject.Nummmer) &&
                        !string.IsNullOrWhiteSpace(CurrentKeuringsObject.Nummmer))
                    {
                        // The old number is replaced where it starts each child's number, so a
                        // child "A1-03" under parent "A1" becomes "B7-03" when the parent changes
                        // from "A1" to "B7". The change only runs when both old and new numbers
                        // are non-blank.
                        childObjects.ForEach(q =>
                        {
                            if (q.Nummmer?.StartsWith(InitialKeuringsObject.Nummmer, StringComparison.Ordinal) == true)
                                q.Nummmer = CurrentKeuringsObject.Nummmer + q.Nummmer.Substring(InitialKeuringsObject.Nummmer.Length);
                        }
                        );

                        locationUpdate = true;
                    }

                    // The location and its path are copied to every child unless
                    // CategoryConfigException holds for the current object.
                    if (InitialKeuringsObject.LokatieId != CurrentKeuringsObject.LokatieId && !CategoryConfigException(CurrentKeuringsObject))
                    {
                        childObjects.ForEach(q =>
                        {
                            q.LokatieId = CurrentKeuringsObject.LokatieId;
                            q.Lokatiepad = CurrentKeuringsObject.Lokatiepad;
                        });

                        locationUpdate = true;
                    }

                    if (locationUpdate)
                    {
                        // When a flag is set, every child is updated, including those whose number
                        // did not match the old prefix.
                        foreach (var childObject in childObjects)
                            await mInspectionObjectService.UpdateAsync(childObject);
                    }
                }


                //Tracking geven
                Tracker.AddActivity(new ActivityItem(ActivityType.KeuringsObject | ActivityType.Update, DateTimeOffset.UtcNow, CurrentKeuringsObject.Id,
                    (RelatedObjectType.ServiceOrder, StateManager.CurrentServiceOrder?.ToString()),
                    (RelatedObjectType.Relatie, StateManager.CurrentRelatie?.ToString())));

            }
            catch (Exception exc)
            {
                // The error is logged and rethrown, so the caller still sees the failure after the
                // parent may already have been saved.
                Logger.WriteError(exc, "Save");
                throw;
            }
        }

    }
}
