/*
 * Loads the inspection object chosen in the shared state into this view model, and handles
 * cancelling an edit of it. InitData fetches the object with its category, kind, brand and type,
 * and keeps a clone of it. If no object is found, it shows an alert and closes the page. On the
 * first load it builds the list collections on a background task. On later loads it re-selects the
 * accu, lamp, pictogram and quality code entries from those lists. CancelClick deletes a new
 * object that has no inspection results yet, then pops the page.
 */
namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    using System;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Threading.Tasks;
    using EvbeVo.v2.Client.BusinessLogic;
    using EvbeVo.v2.Client.BusinessLogic.Interfaces;
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using EvbeVo.v2.Client.Localization;
    using static EvbeVo.v2.Shared.Common.Constantes;
    using EvbeVo.v2.Client.Extensions.Helper;
    using EvbeVo.v2.Shared.Common.Helpers;
    using EvbeVo.v2.Shared.Common.Models;
    using NLog;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
    {
        #region Methods

        private async Task CancelClick(bool cancel)
        {
            // A false argument means the cancel was declined, so nothing is changed or closed.
            if (!cancel) return;

            // True only when no KeuringsResultaat references this object's id; together with IsNew
            // this decides whether the record is deleted.
            bool previousEntryIsNew = await DataService.Any<KeuringsResultaat>(x => x.KeuringsObjectId == CurrentKeuringsObject.KeuringsObjectId) == false;

            if (previousEntryIsNew && IsNew)
            {
                await mInspectionObjectService.DeleteAsync(CurrentKeuringsObject);

                // Both StateManager references are cleared so the shared state no longer holds the
                // deleted object.
                StateManager.CurrentKeuringsObject = null;
                StateManager.PreviousKeuringsObject = null;

                CurrentKeuringsObject = null;
            }

            OverrideError = true;

            // Cleared on every confirmed cancel, whether or not the object was deleted.
            LoadedKeuringsObject = null;

            await Navigator.PopAsync();
        }
        #endregion

        #region Methods

        public async Task InitData()
        {
            // StateManager.CurrentKeuringsObject supplies the id; the four included relations are
            // what fill the Selected fields further down.
            CurrentKeuringsObject = await mInspectionObjectService.GetAsync(
                x => x.KeuringsObjectId == StateManager.CurrentKeuringsObject,
                i => i.ObjectCategory, i => i.ObjectKind, i => i.ObjectBrand, i => i.ObjectType);

            if (CurrentKeuringsObject != null)
            {
                // Every change reported through ValidationAction goes to OnValidationAction and
                // from there to CheckValidation with the property name.
                CurrentKeuringsObject.ValidationAction = new Command<string>(OnValidationAction);

                InitialKeuringsObject = CurrentKeuringsObject.Clone();
            }

            if (CurrentKeuringsObject == null)
            {
                string alertMessage = AppResources.KeuringsObjectViewModel__Fout_bij_laden_Keurings_object__scherm_wordt_nu_gesloten_;
                _disposable.Add(UserDialogs.Alert(alertMessage));

                Logger.WriteError(new NullReferenceException(alertMessage), "InitData");

                OverrideError = true;

                await Navigator.PopAsync();

                // Stops here because every later step dereferences CurrentKeuringsObject.
                return;
            }

            SelectedCategorie = CurrentKeuringsObject.ObjectCategory;
            SelectedSoort = CurrentKeuringsObject.ObjectKind;
            SelectedMerk = CurrentKeuringsObject.ObjectBrand;
            SelectedType = CurrentKeuringsObject.ObjectType;

            // Bij opstarten van deze viewmodel kan de user interface hierna snel gerenderd worden
            await Task.Yield();

            if (_firstLoad)
            {
                _firstLoad = false;

                ShowMapViewButton = ConfigFile.SaveMapToKeuringsObject ?? false;

                // ConfigureAwait(false) lets the rest of InitData continue on a thread-pool thread
                // rather than the UI thread.
                await Task.Run(InitListCollections).ConfigureAwait(false);
            }
            else
            {
                // SingleOrDefault gives null when no entry matches the stored id, and throws if
                // two entries share that LijstId.
                Accu = AccuKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.TypeAccuId);
                Lamp = LampKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.TypeLampId);
                Picto = PictogramKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.PictogramId);

                // For mIsAnsul the quality code is looked up in the Accu list instead of the
                // quality code list.
                if (mIsAnsul)
                {
                    QualityCode = AccuKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.TypeAccuId);
                }
                else
                {
                    QualityCode = QualityCodeKeuzelijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.QualityCode);
                }
            }

            InPageTitle = AppResources.InspectionObjectDetailLabel;

            await LoadParentObjectList(false).ConfigureAwait(false);

            // A non-null Parentid marks a sub-object, which gets the "Sub - " title prefix.
            if (CurrentKeuringsObject.Parentid != null)
            {
                InPageTitle = "Sub - " + AppResources.InspectionObjectDetailLabel;

                // A new sub-object with no category counts as unset for both null and Guid.Empty,
                // so category selection opens at once.
                if (IsNew && (CurrentKeuringsObject.Categorieid == null ||
                              CurrentKeuringsObject.Categorieid == Guid.Empty))
                {
                    await OpenKenmerk(KenmerkSelectionStep.Categorie);
                }
            }

            await SetOptionalLabelsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs on every property change of the current object (its ValidationAction).
        /// </summary>
        private async void OnValidationAction(string property)
        {
            // The changed property name is passed straight to CheckValidation; the command that
            // invokes this does not await it.
            await CheckValidation(property);
        }
        #endregion
    }
}
