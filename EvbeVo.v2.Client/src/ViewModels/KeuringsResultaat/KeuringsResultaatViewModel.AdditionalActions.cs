/*
 * Drives the inspection-result screen's closing, its ReactiveUI property notifications and its
 * optional extra checklist actions. LoadAdditionalActions fetches the extra actions for the
 * current object's category and type, drops those already in the checklist, and offers the rest in
 * an action sheet. Picking an option calls AddAdditionalActionToCheckList, which asks for
 * confirmation, creates the checklist entry through the service, loads its answers and hands both
 * to the checklist view model. Helpers also store the next inspection date and turn a three-part
 * date picker selection into a DateTime.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using Caliburn.Micro;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PropertyChangingEventArgs = System.ComponentModel.PropertyChangingEventArgs;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public partial class KeuringsResultaatViewModel : Client.BusinessLogic.CYSANOScreen, IReactiveObject
    {
        public class EnumWrapper<T> where T : Enum
        {
            public string Text { get; set; }
            public T EnumValue { get; set; }
        }

        public override async Task CloseAsync()
        {
            // The screen is cleared and closed only when CheckVervolgactie(true) returns false;
            // otherwise it stays open and the current object and result are kept.
            if (!await CheckVervolgactie(true))
            {
                StateManager.CurrentKeuringsObject = null;
                StateManager.CurrentKeuringsResultaat = null;
                // After re-enabling the menu, the change is raised so that listeners update.
                IoC.Get<IStateManager>().IsMenuEnabled = true;
                StateManager.OnIsMenuEnabledChanged();
                await base.CloseAsync();
            }
        }

        /// <summary>
        /// The changing and changed hooks both go to Caliburn's NotifyOfPropertyChange, so a
        /// ReactiveUI changing notification is raised as a change.
        /// </summary>
        public void RaisePropertyChanging(PropertyChangingEventArgs args)
        {
            NotifyOfPropertyChange(args.PropertyName);
        }

        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyOfPropertyChange(args.PropertyName);
        }

        private async Task LoadAdditionalActions()
        {

            if (mCurrentKeuringsobject == null)
            {
                return;
            }

            // Categorieid and Soortid are read with .Value, so a null on either throws here.
            List<KeuringsCheckListExtraHandelingen> root = await mInspectionChecklistService.GetAdditionalActionsByCategoryAndType(mCurrentKeuringsobject.Categorieid.Value, mCurrentKeuringsobject.Soortid.Value);

            var menuItems = new List<ActionSheetOption>();
            // Options already in the checklist are left out, so each extra action can be added
            // once.
            var usedAdditionalActions = KeuringsResultaatChecklistViewModel.ChecklistDataSource.Where(x => (x.Item.ExtraHandelingId.HasValue)).Select(x => x.Item.ExtraHandelingId.Value);

            foreach (KeuringsCheckListExtraHandelingen additionalAction in root
                .Where(x => !usedAdditionalActions.Contains(x.Id)).ToList())
            {
                // With the third language on, a missing ThirdLanguageDescription falls back to
                // Omschrijving.
                menuItems.Add(new ActionSheetOption(Globals.UseThirdLanguage ? (additionalAction.ThirdLanguageDescription ?? additionalAction.Omschrijving) : additionalAction.Omschrijving,
                                                    () => AddAdditionalActionToCheckList(additionalAction.Id),
                                                    null
                                                    ));
            }

            var config = new ActionSheetConfig
            {
                Title = AppResources.AdditionalActionsLabel,
                Cancel = new ActionSheetOption(AppResources.CANCEL, null, "fas-ban"),
                Options = menuItems
            };
            // The sheet is shown without waiting for a choice; the chosen option's callback runs
            // later.
            UserDialogs.ActionSheet(config);
        }

        /// <summary>
        /// Being async void, nothing can await this method; every failure is logged in the catch
        /// and not rethrown.
        /// </summary>
        private async void AddAdditionalActionToCheckList(Guid additionalActionId)
        {
            try
            {
                if (await UserDialogs.ConfirmAsync(AppResources.ConfirmGeneric) == false)
                {
                    return;
                }

                KeuringsResultaatCheckList additionalAction = await mInspectionResultChecklistService.AddAdditionalActionAsync(additionalActionId, CurrentKeuringsResultaat.KeuringsResultaatId, false, true);

                // A null result means no entry was created, so nothing is added to the list.
                if (additionalAction == null)
                {
                    return;
                }

                // A null AntwoordGroepId makes .Value throw, which the catch logs.
                List<KeuringsCheckListAntwoord> antwoorden = await mInspectionChecklistService.GetChecklistAnswersByGroupId(new[] { additionalAction.AntwoordGroepId.Value });
                var task = KeuringsResultaatChecklistViewModel.AddItemToCheckItemsSource(additionalAction, antwoorden); //Fire en klaar
                if (task != null)
                {
                    // The returned task is started here but never awaited; its failures go to
                    // Logger through FireAndForgetSafeAsync, not to the catch below.
                    task.Start();
                    Task.WhenAny(task).FireAndForgetSafeAsync(Logger);
                }

                // This runs right after the task starts, not after the item has been added.
                ActiesNaarOpmerkingVeld();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Set nextInspectionDateEntry datepicker values
        /// </summary>
        /// <param name="value">New next inspection date</param>

        private void SetNextInspectionDate(DateTime value)
        {


            //Set nextinspectiondateentry
            if (CurrentKeuringsResultaat != null)
            {
                // When no result is loaded, the value is dropped without notice.
                CurrentKeuringsResultaat.Volgendekeuringsdatum = value;
                NotifyOfPropertyChange(() => NextInspectionDateEntry);
            }
        }

        DateTime? PickerToDateTime(System.Collections.ObjectModel.ObservableCollection<object> dateCollection)
        {
            // Items 0, 1 and 2 are read as year, month and day; any other count, or a null
            // collection, gives null.
            if (dateCollection != null && dateCollection.Count == 3)
            {
                var day = int.Parse(dateCollection[2].ToString());
                var month = int.Parse(dateCollection[1].ToString());
                var year = int.Parse(dateCollection[0].ToString());

                // Text that is not a number throws FormatException, and an impossible date such as
                // month 13 throws ArgumentOutOfRangeException.
                var newDate = new DateTime(year, month, day);

                return newDate;
            }
            return null;
        }
    }
}
