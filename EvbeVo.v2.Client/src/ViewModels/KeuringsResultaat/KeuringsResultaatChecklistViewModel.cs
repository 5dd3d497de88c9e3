/*
 * Drives a checklist screen for the current inspection result, whose rows live in
 * ChecklistDataSource. LoadAsync runs once and loads the action root table and the checklist. It
 * turns each checklist entry into a ChecklistItem row with its answer group and keeps the rows
 * sorted. Tapping a row opens a popup holding a KeuringsResultaatChecklistItemViewModel; its OK
 * button saves the entry through the service. When the popup deactivates, its edits are copied
 * back to SelectedChecklistItem. Dependent questions are added or removed, formulas are
 * recalculated, statuses are refreshed and ChecklistStatusChangedDelegate is told.
 * SelectedChecklistItem and mActions are the shared state between tapping and deactivation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;

using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Shared;

using Caliburn.Micro;

using Syncfusion.Data.Extensions;

using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public sealed class KeuringsResultaatChecklistViewModel : CYSANOScreen
    {
        #region Private variables

        /// <summary>
        /// Backing field for _loaded, which keeps LoadAsync from loading a second time.
        /// </summary>
        private bool mLoaded;

        /// <summary>
        /// Action root table rows wrapped as ChecklistActionModel; filled by LoadAsync and read
        /// when a popup opens and when a default action is picked after it closes.
        /// </summary>
        private List<ChecklistActionModel> mActionList;

        /// <summary>
        /// Signature of the callback raised with the checklist entity each time a popup closes and
        /// the statuses have been recalculated.
        /// </summary>
        public delegate Task ChecklistStatusChanged(KeuringsResultaatCheckList checklist);

        #region Services - readonly variables
        private readonly IInspectionResultChecklistService
            mInspectionResultChecklistService;
        private readonly IInspectionChecklistService
            mInspectionChecklistService;
        private readonly IChecklistService
            mChecklistService;

        /// <summary>
        /// Source of the action root table; LoadAsync reads all of it.
        /// </summary>
        private readonly IGenericDataService<StamtabelKeuringsResultaatActie>
            mRootTableInspectionResultActionService;

        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Every service is required and a null one throws ArgumentNullException; both collections
        /// start empty so bindings have a target before LoadAsync fills them.
        /// </summary>
        public KeuringsResultaatChecklistViewModel(
            IInspectionResultChecklistService inspectionResultChecklistService, 
            IInspectionChecklistService inspectionChecklistService,
            IChecklistService checklistService,
            IGenericDataService<StamtabelKeuringsResultaatActie> rootTableInspectionResultActionService
            )
        {
            mInspectionResultChecklistService = inspectionResultChecklistService
                                                ?? throw new ArgumentNullException(nameof(inspectionResultChecklistService));
            mInspectionChecklistService = inspectionChecklistService
                                          ?? throw new ArgumentNullException(
                                              nameof(inspectionChecklistService));
            mChecklistService = checklistService
                                ?? throw new ArgumentNullException(nameof(checklistService));
            mRootTableInspectionResultActionService = rootTableInspectionResultActionService
                                                      ?? throw new ArgumentNullException(
                                                          nameof(rootTableInspectionResultActionService));

            ChecklistDataSource = new ObservableCollection<ChecklistItem>();

            KeuringsCheckListAntwoorden = new ObservableCollection<KeuringsCheckListAntwoord>();
        }
        #endregion

        #region ObservableProperties - Getters, Setters and their OnPropertyChanged
        /// <summary>
        /// Set by the owner of this view model; OnChecklistPopupDeactivated invokes it and does not
        /// await the Task it returns.
        /// </summary>
        public ChecklistStatusChanged? ChecklistStatusChangedDelegate
        {
            get { return mChecklistStatusChanged; }
            set
            {
                if (Equals(mChecklistStatusChanged, value))
                {
                    return;
                }

                mChecklistStatusChanged = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ChecklistItem> ChecklistDataSource
        {
            get { return mChecklistDataSource; }
            set
            {
                if (Equals(mChecklistDataSource, value))
                {
                    return;
                }

                mChecklistDataSource = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<KeuringsCheckListAntwoord> KeuringsCheckListAntwoorden
        {
            get => mKeuringsCheckListAntwoorden;
            set
            {
                if (Equals(mKeuringsCheckListAntwoorden, value))
                {
                    return;
                }

                mKeuringsCheckListAntwoorden = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Row chosen in the view; the tap handler and the deactivation handler both work on it, so
        /// it is expected to stay the same row while the popup is open.
        /// </summary>
        public ChecklistItem SelectedChecklistItem
        {
            get { return mSelectedChecklistItem; }
            set
            {
                if (Equals(mSelectedChecklistItem, value))
                {
                    return;
                }

                mSelectedChecklistItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Guard flag; the Equals check raises PropertyChanged only when the value really changes.
        /// </summary>
        private bool _loaded
        {
            get { return mLoaded; } 
            set
            {
                if (Equals(mLoaded, value))
                {
                    return;
                }
                mLoaded = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Events
        #endregion

        #region Properties
        public override string Title => AppResources.KeuringsResultaatChecklistViewModel__Keuringsresultaat_Checklist;

        /// <summary>
        /// Creates a new AsyncCommand on each read; it calls OnChecklistItemSelected.
        /// </summary>
        public ICommand ChecklistItemTapped { get { return new AsyncCommand(OnChecklistItemSelected); } }

        private List<ChecklistActionModel> mActions
        {
            get { return mActionList; }
            set
            {
                if (Equals(mActionList, value))
                {
                    return;
                }

                mActionList = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Private variables
        private ChecklistItem mSelectedChecklistItem;
        private ObservableCollection<ChecklistItem> mChecklistDataSource;
        private ObservableCollection<KeuringsCheckListAntwoord> mKeuringsCheckListAntwoorden;
        private ChecklistStatusChanged mChecklistStatusChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Opens the edit popup for the selected row, after copying the selection into a local that
        /// the OK command closes over.
        /// </summary>
        public async Task OnChecklistItemSelected()
        {
            var selectedItem = SelectedChecklistItem;

            if(selectedItem == null || selectedItem.Item?.IsGroeperingsTitel == true)
            {
                return;
            }

            KeuringsResultaatChecklistItemViewModel content = new KeuringsResultaatChecklistItemViewModel();
            // Group title rows were already skipped above; a question whose text starts with "-"
            // opens no popup and clears the selection instead.
            if(selectedItem.Item?.IsGroeperingsTitel is true || selectedItem.Item?.Vraag != null
                                                                    && selectedItem.Item.Vraag.StartsWith(value: "-"))
            {
                SelectedChecklistItem = null;
                return;
            }
            content.Item = selectedItem.Item;
            // Each popup gets its own collection built from the loaded actions.
            content.Actions = mActions.ToObservableCollection();
            content.Antwoorden =
                selectedItem.Antwoorden.Select(q => new ChecklistQuestionAnswerModel(q))
                    .ToObservableCollection();

            // Default action is the one described as "Geen", or null when the table has none.
            content.DefaultActie = mActions.FirstOrDefault(c => c.ChecklistAction.Omschrijving == "Geen");

            // For picker questions the current answer is looked up by AntwoordId inside this row's
            // own Antwoorden, so the popup works on an element of that list.
            if(content.IsPicker)
            {
                content.HuidigAntwoord =
                    new ChecklistQuestionAnswerModel(
                        selectedItem.Antwoorden.FirstOrDefault(q =>
                                                                   q.AntwoordId ==
                                                                   selectedItem.HuidigAntwoord?.AntwoordId));
            }

            // Subscribing before navigation lets the popup's results come back through
            // OnChecklistPopupDeactivated once it closes.
            content.Deactivated += OnChecklistPopupDeactivated;

            PopupPageViewModel pagecontent = new PopupPageViewModel(content);

            // OK closes every open popup, if any, and then saves the entry of the row captured at
            // tap time.
            pagecontent.OkButtonCommand = new Command(async () =>
                                                      {
                                                          if(PopupNavigation.PopupStack.Count > 0)
                                                          {
                                                              await PopupNavigation.PopAllAsync();
                                                          }

                                                          await mInspectionResultChecklistService.UpdateAsync(selectedItem.Item);
                                                      });
            pagecontent.DisplayName = AppResources.EHTitle;
            pagecontent.OkText = AppResources.SaveButton;
            pagecontent.CenterContent = false;
            // The popup wrapper is disposed as soon as the navigation call returns.
            using(pagecontent)
            {
                await PopupNavigation.NavigateToViewModelAsync(pagecontent);
            }
        }

        /// <summary>
        /// Copies the popup's edits back into SelectedChecklistItem; a sender of any other type is
        /// ignored.
        /// </summary>
        private async Task OnChecklistPopupDeactivated(object? e, DeactivationEventArgs a)
        {
            var cvm = e as KeuringsResultaatChecklistItemViewModel;
            if(cvm is null)
            {
                return;
            }

            SelectedChecklistItem.Item = cvm.Item;

            // The old and new answers are compared before the new one is stored, so dependent
            // questions are only reworked when the picker answer really changed.
            if(cvm.IsPicker)
            {
                if(SelectedChecklistItem.HuidigAntwoord != cvm.HuidigAntwoord.ChecklistAnswer)
                {
                    await CheckParentQuestions(SelectedChecklistItem, cvm.HuidigAntwoord.ChecklistAnswer);
                }

                SelectedChecklistItem.HuidigAntwoord = cvm.HuidigAntwoord.ChecklistAnswer;
            }

            // Entry and formula questions can feed formulas: related rows that hold a formula are
            // recalculated first, then this row, all against one snapshot array of the rows.
            if(cvm.IsEntry || cvm.IsFormula)
            {
                var chi = ChecklistDataSource.ToArray();
                chi.Where(c => SelectedChecklistItem.RelatedChecklistItems.Contains(c.Item.CheckListVraagId ?? Guid.Empty) && InspectionResultStatics.FormulaInQuestion(c.Item))
                    .ForEach(c => InspectionResultStatics.CalculateFormula(c.Item, chi));

                InspectionResultStatics.CalculateFormula(SelectedChecklistItem.Item, chi);
            }

            // Icon and colour depend on the entry, so their bindings are refreshed explicitly.
            SelectedChecklistItem.OnPropertyChanged(nameof(SelectedChecklistItem.Icon));
            SelectedChecklistItem.OnPropertyChanged(nameof(SelectedChecklistItem.IconColor));
            // For extra handlings, an answer whose text (third-language or default description,
            // per Globals.UseThirdLanguage) equals AntwoordGoedgekeurd turns an empty or "Geen"
            // action into the "Uitgevoerd" action; e.g. answer "Ja" with AntwoordGoedgekeurd "Ja"
            // and Actie null gets "Uitgevoerd".
            if(SelectedChecklistItem.IsExtraHandeling)
            {
                var selectedAnswer = Globals.UseThirdLanguage ?
                                         SelectedChecklistItem.HuidigAntwoord?.ThirdLanguageDescription :
                                         SelectedChecklistItem.HuidigAntwoord?.Omschrijving;

                var correctAnswer = SelectedChecklistItem.Item.AntwoordGoedgekeurd;

                if(selectedAnswer == correctAnswer)
                {
                    if(SelectedChecklistItem.Item.Actie == "Geen" || SelectedChecklistItem.Item.Actie == null)
                    {
                        // FSD-717 Uitgevoerd -> default actie
                        var action = mActions.FirstOrDefault(c => c.ChecklistAction.Omschrijving == "Uitgevoerd");

                        SelectedChecklistItem.Item.Actie = action.Description;
                    }
                }
            }

            // Status is recalculated for this row, then for each related question id; ids not
            // present in ChecklistDataSource give null and are skipped.
            SelectedChecklistItem.BepaalStatus();

            SelectedChecklistItem.RelatedChecklistItems.Select(c => ChecklistDataSource.FirstOrDefault(
                                                                   q => (q.Item.CheckListVraagId ?? Guid.Empty) == c))
                .ForEach(c => c?.BepaalStatus());

            ChecklistStatusChangedDelegate?.Invoke(SelectedChecklistItem.Item);
        }

        /// <summary>
        /// Lets the checklist service decide which shown questions disappear and which appear for
        /// the new answer. It then updates ChecklistDataSource to match.
        /// </summary>
        private async Task CheckParentQuestions(
            ChecklistItem question,
            KeuringsCheckListAntwoord answer)
        {
            // Ids of every row currently shown; rows without a CheckListVraagId are left out.
            var questionIds = ChecklistDataSource.Where(x => x.Item.CheckListVraagId.HasValue)
                                                 .Select(x => x.Item.CheckListVraagId.Value)
                                                 .ToList();

            var questionsToRemove = await mChecklistService.RemoveQuestionsBasedOnAnswer(
                                        questionIds,
                                        question.Item,
                                        answer);

            if(questionsToRemove.Any())
            {
                ChecklistDataSource.Where(
                                       x =>
                                           x.Item.CheckListVraagId.HasValue && questionsToRemove.Contains(
                                               x.Item.CheckListVraagId.Value))
                                   .ToList()
                                   .ForEach(x => ChecklistDataSource.Remove(x));
            }

            // Removed ids are excluded first; e.g. shown {A, B, C} with B removed sends {A, C} to
            // the add call.
            var questionsToAdd = await mChecklistService.AddQuestionsBasedOnAnswer(
                                     questionIds.Except(questionsToRemove).ToList(),
                                     question.Item,
                                     answer);

            // With nothing to add, no answer groups are loaded.
            if(!questionsToAdd.Any())
            {
                return;
            }

            // Answer groups are fetched in one call for every new question that has a group id.
            var answersGroupIds = questionsToAdd
                                  .Where(x => x.AntwoordGroepId.HasValue)
                                  .Select(x => x.AntwoordGroepId.Value)
                                  .ToArray();
            var answerGroups =
                await mInspectionChecklistService.GetChecklistAnswersByGroupId(answersGroupIds);
            List<Task> taskList = new List<Task>();
            foreach(var item in questionsToAdd)
            {
                Task? task = AddItemToCheckItemsSource(item, answerGroups);
                if(task is not null)
                {
                    taskList.Add(task);
                }
            }

            // AddItemToCheckItemsSource returns unstarted tasks, so they are started here, after
            // all rows are in place. Their combined completion goes to FireAndForgetSafeAsync with
            // the Logger.
            taskList.ForEach(t => t.Start());
            TaskUtilities.FireAndForgetSafeAsync(Task.WhenAll(taskList), Logger);
        }

        /// <summary>
        /// Loads actions and the checklist for StateManager.CurrentKeuringsResultaat; does nothing
        /// when there is none or when loading already ran.
        /// </summary>
        public async Task LoadAsync()
        {
            if(!this.StateManager.CurrentKeuringsResultaat.HasValue || this._loaded)
            {
                return;
            }

            try
            {
                // FSD-941
                await Task.Yield();

                var actions = await mRootTableInspectionResultActionService.GetAllAsync();

                // Actions are stored before the checklist is read, so they are already set when
                // rows appear.
                mActions = actions.Select(x => new ChecklistActionModel(x)).ToList();

                // The current inspection result is checked again after the awaits.
                if(StateManager?.CurrentKeuringsResultaat == null)
                {
                    return;
                }

                var checklistItems = await mInspectionResultChecklistService.GetChecklist(StateManager.CurrentKeuringsResultaat.Value);

                // Only entries with an AntwoordGroepId contribute a group id; the answers for all
                // of them come from one service call.
                var answersGroupIds =
                    checklistItems
                        .Where(b => b.AntwoordGroepId.HasValue)
                        .Select(b => b.AntwoordGroepId.Value)
                        .ToArray();

                var answerGroups =
                    await mInspectionChecklistService.GetChecklistAnswersByGroupId(answersGroupIds);

                // Rows are all added before any formula task starts, so each formula sees the
                // complete list.
                List<Task> taskList = new List<Task>();
                foreach(var item in checklistItems)
                {
                    Task? task = AddItemToCheckItemsSource(item, answerGroups);
                    if(task is not null)
                    {
                        taskList.Add(task);
                    }
                }

                taskList.ForEach(t => t.Start());
                TaskUtilities.FireAndForgetSafeAsync(Task.WhenAll(taskList), Logger);
            }
            catch(Exception e)
            {
                // Errors are logged and not rethrown, so the caller's await finishes normally.
                Logger.WriteError(e);
            }
            finally
            {
                // Set in finally, so a load that threw is still marked done and later calls do not
                // retry it.
                this._loaded = true;
            }
        }

        /// <summary>
        /// Builds one ChecklistItem row from an entry and inserts it in sorted order. It returns an
        /// unstarted formula task, or null when the entry has no formula, and the caller must Start
        /// it. Index is Sorteervolgorde or 0. Antwoorden holds the answers whose AntwoordGroepId
        /// matches, or is empty when the entry has none. IsExtraHandeling is true only for an
        /// ExtraHandelingId that is set and not Guid.Empty.
        /// </summary>
        public Task? AddItemToCheckItemsSource(
            KeuringsResultaatCheckList inspectionResultChecklistItem,
            List<KeuringsCheckListAntwoord> answers)
        {
            Task? calculationTask = null;
            ChecklistItem checklistItem = new ChecklistItem
                                          {
                                              Index = inspectionResultChecklistItem.Sorteervolgorde ?? 0,
                                              Item = inspectionResultChecklistItem,
                                              Antwoorden =
                                                  !inspectionResultChecklistItem.AntwoordGroepId.HasValue
                                                      ? new ObservableCollection<
                                                          KeuringsCheckListAntwoord>()
                                                      : answers.Where(
                                                                   b =>
                                                                       b.AntwoordGroepId ==
                                                                       inspectionResultChecklistItem
                                                                           .AntwoordGroepId)
                                                               .ToObservableCollection(),
                                              IsExtraHandeling = inspectionResultChecklistItem
                                                                      .ExtraHandelingId != null
                                                                 && inspectionResultChecklistItem.ExtraHandelingId
                                                                 != Guid.Empty,
                                          };

            if(InspectionResultStatics.FormulaInQuestion(inspectionResultChecklistItem))
            {
                // The lambda reads ChecklistDataSource when it runs, not when it is created, so
                // rows added later are visible to the formula.
                calculationTask = new Task(() => InspectionResultStatics.CalculateFormula(inspectionResultChecklistItem, ChecklistDataSource));
            }

            ChecklistDataSource.Add(checklistItem);
            // The whole collection is re-sorted with ChecklistItemComparer after every insert.
            ChecklistDataSource.Sort(new ChecklistItemComparer());

            return calculationTask;
        }

        /// <summary>
        /// Adds nothing to the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
