/*
 * Toolbar, menu and filter handlers for the inspection object list. Most filters ask the user for
 * a choice through an action sheet or a location tree popup, then replace ActiveStateFilter with a
 * predicate over KeuringsObjectListItem. The service order filter instead sets
 * ServiceOrderFilterExpression and the ServiceOrderFilterActive flag. That flag decides which
 * toggle the menus offer, and whether the previous-result filters query the order's objects or the
 * whole relation's. Navigation handlers open details, history, new objects and annotation maps,
 * and a parent in the main list switches to its child list first. Bound collections and selections
 * are changed through MainThread.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using UserDialogs = Acr.UserDialogs.UserDialogs;
using EvbeVo.v2.Client.Extensions;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
	public partial class KeuringsObjectenListViewModel : CYSANOScreen
	{
		private void FilterByKeuringsStatus(bool done)
		{
			// An object without a last result counts as status 0. The comparison with 0 is XORed
			// with done, so done = false keeps objects at status 0 and done = true keeps every
			// other status. For example, status 3 gives false ^ true = true, so that object is
			// shown only when done is true.
			ActiveStateFilter = item => ((item.LastKeuringsResultaat != null ? (int?)item.LastKeuringsResultaat.StatusId : 0) == (int?)(short)0) ^ done;
		}

		private async Task FilterByLocation()
		{
			var locationTreeViewModel = new LocationTreeViewModel();
			// The tree view model is created by hand, so IoC.BuildUp fills its injected members
			// before GenerateSource uses them.
			IoC.BuildUp(locationTreeViewModel);

			await locationTreeViewModel.GenerateSource();

			// Both the OK command and the page's Disappearing event set this event. The method
			// therefore resumes however the popup is closed, and setting it twice does no harm.
			var asyncManualResetEvent = new AsyncManualResetEvent();

			using var popupPageViewModel = new PopupPageViewModel(locationTreeViewModel)
			{
				OkButtonCommand = new AsyncCommand(async () =>
				{
					asyncManualResetEvent.Set();
					await PopupNavigation.PopAsync();
				}, null, Logger),
				DisplayName = AppResources.KeuringsObjectenListViewModel__lokatie,
				OkText = AppResources.OK
			};

			if (Navigator.GetPageForViewModel(popupPageViewModel, null) is PopupPage page)
			{
				page.Disappearing += (_, _) => asyncManualResetEvent.Set();
				await PopupNavigation.PushAsync(page);
			}

			// Execution stops here until the popup is gone. Only then is the chosen tree item
			// read.
			await asyncManualResetEvent.WaitAsync();

			// The objects at the chosen location and at every location below it stay in the list.
			if (locationTreeViewModel.SelectedItem?.KeuringsObjectLocatie != null)
			{
				// The location ids are collected once, when the filter is chosen, so the predicate
				// only does a list lookup for each row.
				var locaties = new List<Guid>();
				void VoegToe(KeuringsObjectLokatieViewModel locatie)
				{
					locaties.Add(locatie.KeuringsObjectLocatie.LokatieId);
					foreach (var sub in locatie.SubItems)
						VoegToe(sub);
				}
				VoegToe(locationTreeViewModel.SelectedItem);

				// Objects without a LokatieId never match. If nothing was selected, the previous
				// filter stays in place.
				ActiveStateFilter = item => item.KeuringsObject.LokatieId.HasValue && locaties.Contains(item.KeuringsObject.LokatieId.Value);
			}
		}

		/// <summary>
		/// Lets the user pick an inspection status and keeps the objects whose current status is
		/// that one.
		/// </summary>
		private async Task FilterByStatus()
		{
			// Only active statuses that have a LijstId are offered. NietActief being null counts
			// as active. LijstId is required because it is cast to KeuringsStatus below.
			var statuses = mInspectionStatuses.Where(x => x.NietActief != true && x.LijstId.HasValue).OrderBy(x => x.Sortering).ToList();

			var result = await UserDialogs.ActionSheetAsync(AppResources.State, AppResources.CANCEL, null, null,
				statuses.Select(x => Globals.UseThirdLanguage ? x.ThirdLanguageDescription : x.Omschrijving).ToArray());

			// The choice is matched back by its displayed text, in the same language that was
			// shown. Cancel or an unknown text finds nothing, and the method returns with the
			// filter unchanged. If two statuses share a description, the first in Sortering order
			// wins.
			var status = statuses.FirstOrDefault(x => (Globals.UseThirdLanguage ? x.ThirdLanguageDescription : x.Omschrijving) == result);
			if (status == null)
			{
				return;
			}

			var state = (KeuringsStatus)status.LijstId.Value;
			ActiveStateFilter = item => item.Status == state;
		}

		/// <summary>
		/// Lets the user pick a follow-up action and keeps the objects whose current result has that
		/// action.
		/// </summary>
		private async Task FilterByNextAction()
		{
			var result = await UserDialogs.ActionSheetAsync(AppResources.FollowupAction, AppResources.CANCEL, null, null,
				mVervolgAkties.Select(x => x.Omschrijving).ToArray());

			// As with statuses, the match is by description text, and Cancel finds nothing.
			var vervolgAktie = mVervolgAkties.FirstOrDefault(x => x.Omschrijving == result);
			if (vervolgAktie == null)
			{
				return;
			}

			// Objects without a last result never match.
			ActiveStateFilter = item => item.LastKeuringsResultaat != null && item.LastKeuringsResultaat.VervolgAktieId == vervolgAktie.VervolgAktieId;
		}

		private async Task FilterByServiceOrder()
		{
			await LoadCurrentServiceOrder();

			// The order is copied to a local, so the expression keeps this order even if
			// mCurrentServiceorder is later replaced.
			var serviceOrder = mCurrentServiceorder;
			Expression<Func<KeuringsObjectListItem, bool>> updatedFilterExpression = item => ShowInspectionObjectInListBasedOnServiceOrderFilter(item, serviceOrder);

			// Both properties are set together on the main thread.
			MainThread.BeginInvokeOnMainThread(
				() =>
				{
					ServiceOrderFilterActive = true;
					ServiceOrderFilterExpression = updatedFilterExpression;
				});
		}

		/// <summary>
		/// Lets the user pick an inspection status and keeps the objects whose previous result had
		/// it: the objects of this order, or of the whole relation without the order filter.
		/// </summary>
		private async Task FilterByPreviousState()
		{
			var statuses = mInspectionStatuses.Where(x => x.NietActief != true && x.LijstId.HasValue).OrderBy(x => x.Sortering).ToList();

			var result = await UserDialogs.ActionSheetAsync(AppResources.PreviousState, AppResources.CANCEL, null, null,
				statuses.Select(x => Globals.UseThirdLanguage ? x.ThirdLanguageDescription : x.Omschrijving).ToArray());

			var status = statuses.FirstOrDefault(x => (Globals.UseThirdLanguage ? x.ThirdLanguageDescription : x.Omschrijving) == result);
			if (status == null)
			{
				return;
			}

			// mCurrentServiceorder is dereferenced on both branches, so a current order must be
			// loaded. A missing RelatieId is sent as Guid.Empty.
			var previousResults = ServiceOrderFilterActive
				? await mInspectionObjectService.GetPreviousInspectionResultByStateForInspectionObjectsPartOfServiceOrder(mCurrentServiceorder.ServiceOrderId, status.LijstId.Value)
				: await mInspectionObjectService.GetPreviousInspectionResultByStateForAllInspectionObjectOfRelation(mCurrentServiceorder.ServiceOrderId, mCurrentServiceorder.RelatieId ?? Guid.Empty, status.LijstId.Value);

			// Only the object ids are kept. The predicate then tests each row by a linear Contains
			// on this list.
			var objectIds = previousResults.Select(x => x.KeuringsObjectId).ToList();
			ActiveStateFilter = item => objectIds.Contains(item.KeuringsObject.KeuringsObjectId);
		}

		/// <summary>
		/// Lets the user pick a follow-up action and keeps the objects whose previous result had it:
		/// the objects of this order, or of the whole relation without the order filter.
		/// </summary>
		private async Task FilterByPreviousFollowupAction()
		{
			var result = await UserDialogs.ActionSheetAsync(AppResources.PreviousNextAction, AppResources.CANCEL, null, null,
				mVervolgAkties.Select(x => x.Omschrijving).ToArray());

			var vervolgAktie = mVervolgAkties.FirstOrDefault(x => x.Omschrijving == result);
			if (vervolgAktie == null)
			{
				return;
			}

			var previousResults = ServiceOrderFilterActive
				? await mInspectionObjectService.GetPreviousInspectionResultByFollowupActionForInspectionObjectsPartOfServiceOrder(mCurrentServiceorder.ServiceOrderId, vervolgAktie.VervolgAktieId)
				: await mInspectionObjectService.GetPreviousInspectionResultByFollowupActionForAllInspectionObjectOfRelation(mCurrentServiceorder.ServiceOrderId, mCurrentServiceorder.RelatieId ?? Guid.Empty, vervolgAktie.VervolgAktieId);

			var objectIds = previousResults.Select(x => x.KeuringsObjectId).ToList();
			ActiveStateFilter = item => objectIds.Contains(item.KeuringsObject.KeuringsObjectId);
		}

		private async Task PaintRowsWithLastStateColor()
		{
			// Row colours come from the reloaded objects, so this is only a full reload.
			await ReloadObjects();
		}

		private void ItemTapped(ItemTappedEventArgs eventArgs)
		{
			// A tap on something other than a KeuringsObjectListItem stores null and passes null
			// to Menu.
			var item = eventArgs.ItemData as KeuringsObjectListItem;

			mSelectedItem = item;

			Menu(item);
		}

		private void ScrollToItem(KeuringsObjectListItem item)
		{
			MainThread.BeginInvokeOnMainThread(
				() =>
				{
					// The selection goes to whichever list is visible: the child list when
					// ShowChildObjects is set, otherwise the main list.
					if (ShowChildObjects)
					{
						SelectedSubInspectionObject = item;
					}
					else
					{
						SelectedInspectionObject = item;
					}
				});

		}

		private async Task DirectOkParentOfSubobjects(KeuringsObjectListItem item)
		{
			try
			{
				// If a result is already current, or any child already has a result, nothing is
				// created and the children are only shown.
				if (StateManager.CurrentKeuringsResultaat.HasValue ||
					item.SubInspectionObjects.Any(c => c.LastKeuringsResultaat != null))
				{
					ShowChildren(item);
					return;
				}

				// This flag is set before the loading dialog and the creation calls.
				mDoNotShowMenuOnActivate = true;

				UserDialogs.ShowLoading(AppResources.KeuringsObjectenListViewModel__aanmaken_keuringen);

				// The type is determined once, for the parent, and reused for every child.
				var inspectionType = await mInspectionResultService.DetermineInspectionType(
					item.KeuringsObject.KeuringsObjectId, mCurrentServiceorder?.TypeBon);

				// The parent gets an Ok result dated now, under the current order or Guid.Empty.
				// The last argument is whether the order's TypeBon equals the fixed Guid.
				await mInspectionResultService.CreateInspectionResult(DataService.Licentie, item.KeuringsObject,
					DataService.CurrentEngineer, StateManager.CurrentServiceOrder ?? Guid.Empty,
					CurrentServiceman.StandaardMagazijnid, KeuringsStatus.Ok, false, DateTime.Now,
					inspectionType, false, mCurrentServiceorder?.TypeBon ==
					new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));

				// Only children without a last result get one, so results that already exist are
				// left alone.
				foreach (var subInspectionObject in item.SubInspectionObjects.Where(c => c.LastKeuringsResultaat == null))
				{
					await mInspectionResultService.CreateInspectionResult(DataService.Licentie,
						subInspectionObject.KeuringsObject,
						DataService.CurrentEngineer, StateManager.CurrentServiceOrder ?? Guid.Empty,
						CurrentServiceman.StandaardMagazijnid, KeuringsStatus.Ok, false, DateTime.Now,
						inspectionType, false, mCurrentServiceorder?.TypeBon ==
						new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));
				}

				// The item is reloaded before ShowChildren, so the child list shows the new
				// results.
				await ReloadItem(item);

				ShowChildren(item);
			}
			catch (Exception e)
			{
				// Errors are only logged. The finally block hides the loading dialog on every
				// exit, the early return included.
				Logger.WriteError(e);
			}
			finally
			{
				UserDialogs.HideLoading();
			}
		}

		public void FilterToolbar()
		{
			var allOptions = new List<CustomActionSheetOption>();

			allOptions.AddRange(mFilterconfig.Options);

			// Index 0 puts the order toggle above the configured options. When the order filter is
			// active, the toggle offers All; otherwise it offers the service order filter.
			allOptions.Insert(
				0,
				ServiceOrderFilterActive
					? new CustomActionSheetOption(AppResources.All, new Command(FilterByAll),
						"fas-filter")
					: new CustomActionSheetOption(AppResources.SERVICEORDER,
						new AsyncCommand(FilterByServiceOrder), "fas-filter"));

			UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
			{
				Title = AppResources.FilterMenu,
				Options = allOptions
			});
		}

		public void MenuToolbar()
		{
			var options = new List<CustomActionSheetOption>()
			{
				mFilterOption,
				mCountActionOption,
				mOpenLocationTreeOption
			};

			if (mShowGroundPlan)
			{
				options.Add(new CustomActionSheetOption(AppResources.LayoutLocationLabel, MapSubMenuCommand,
					icon: "fas-search-location"));
			}

			// The toggle is inserted after the list is built. The new object entry below is then
			// inserted at 0 again, which leaves the toggle second.
			options.Insert(
				0,
				ServiceOrderFilterActive
					? new CustomActionSheetOption(AppResources.All, new Command(FilterByAll),
						"fas-filter")
					: new CustomActionSheetOption(AppResources.SERVICEORDER,
						new AsyncCommand(FilterByServiceOrder), "fas-filter"));

			// In the main list, New object comes first. In the child list, New sub-object is
			// appended last.
			if (ShowChildObjects == false)
			{
				options.Insert(
					0,
					new CustomActionSheetOption(
						AppResources.NEW_OBJECT,
						new AsyncCommand(async Task () =>
						{
							await CreateNewAndOpen(false, false);
						}), "fas-plus"));
			}
			else
			{
				options.Add(
					new CustomActionSheetOption(
						AppResources.NEW_SUB_OBJECT,
						new AsyncCommand(async Task () =>
						{
							// The parent is the first non-child row in the child list. First
							// throws if the list has no such row.
							await CreateNewChildAndOpen(
								InspectionChildObjectSource.First(i => !i.IsChild));
						}), "far-plus-square"));
			}

			UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
			{
				Title = AppResources.MENU,
				Options = options,
				OnCancel = new Command(() =>
				{
					// Cancelling the menu clears the current object in StateManager.
					StateManager.CurrentKeuringsObject = null;
				})
			});
		}

		public void MapSubMenuToolbar()
		{
			UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
			{
				Title = AppResources.MENU,
				Options = new List<CustomActionSheetOption>()
				{
					mOpenAnnotationMapOption,
					new CustomActionSheetOption(AppResources.ChangeMap, ChangeAnnotationMapCommand,
						"far-edit"),
					new CustomActionSheetOption(
						AppResources.CreateNewAnnotationMap,
						new Command(CreateNewAnnotationMapAndOpen), "fas-plus")
				},
				OnCancel = new Command(() =>
				{
				})
			});

		}

		private void CreateNewAnnotationMapAndOpen()
		{
			// The annotation map screen is opened to create a new map without moving annotations.
			Navigator
				.For<AnnotationMapViewModel>()
				.WithParam(x => x.CreateNewMap, true)
				.WithParam(x => x.MoveAnnotations, false)
				.Navigate();
		}

		/// <summary>
		/// The map is changed on the layout screen, which is opened for all listed objects.
		/// </summary>
		private Task ChangeAnnotationMap()
		{
			OpenLayout();
			// This returns a completed task so it can serve as the body of an async command.
			return Task.CompletedTask;
		}

		private async Task UpdateAnnotationMapAnnotations()
		{
			// The popup is closed before the layout screen is opened.
			await PopupNavigation.PopAsync();

			OpenLayout();
		}

		private async Task CreateNewAndOpen(bool fromCurrent, bool asChild)
        {
            // The new main object belongs to the current relation, or to Guid.Empty when there is
            // none.
            var newObject = await mInspectionObjectService.CreateNewMainObject(StateManager.CurrentRelatie ?? Guid.Empty);
			OpenNewObject(newObject);
        }

		private async Task CreateNewChildAndOpen(KeuringsObjectListItem parent)
		{
			var newObject = await mInspectionObjectService.CreateNewSubObject(parent.KeuringsObject);

			OpenNewObject(newObject);
		}

		public void OpenNewObject(Domain.Entities.KeuringsObject inspectionObject, int? statusAfterEditing = null, bool followUpActionMandatory = false)
        {
            // Neither this navigation nor OpenDetail passes the object itself. Here its id goes
            // into StateManager.CurrentKeuringsObject before navigating.
            StateManager.CurrentKeuringsObject = inspectionObject.KeuringsObjectId;

            Navigator.For<KeuringsObjectViewModel>()
                .WithParam(y => y.IsNew, true)
                .WithParam(y => y.ViewOnly, ViewOnly)
                .WithParam(y => y.StatusAfterEditing, statusAfterEditing)
                .WithParam(y => y.FollowUpMandatoryAfterEditing, followUpActionMandatory)
                .Navigate();
        }

		private void OpenDetail(KeuringsObjectListItem item)
		{
			// In the main list, a parent opens its child list instead of the detail screen, even
			// when it has no sub-objects.
			if (!ShowChildObjects && item.IsParent)
			{
				ShowChildren(item);
				return;
			}

			Navigator.For<KeuringsObjectViewModel>()
				.WithParam(y => y.IsNew, false)
				.WithParam(y => y.ViewOnly, ViewOnly)
				.WithParam(y => y.ObjectInvalidCharacters, mObjectInvalidCharacters)
				.WithParam(y => y.ValidationRules, mValidationRules)
				.Navigate();
		}

		private void ShowChildren(KeuringsObjectListItem item)
		{
			// The parent is added to a copy of its children, so SubInspectionObjects itself is not
			// changed.
			var list = item.SubInspectionObjects.ToList();
			list.Add(item);

			// The rows are sorted by Parentid first, then by cylinder number, route number and
			// location path.
			var ordered = list.OrderBy(k => k.KeuringsObject.Parentid)
				.ThenBy(k => k.KeuringsObject.Cilindernummer)
				.ThenBy(k => k.KeuringsObject.LoopRouteNr)
				.ThenBy(k => k.KeuringsObject.Lokatiepad).ToList();

			// Clear and each Add are queued separately on the main thread and run in that order.
			// ShowChildObjects is set right away on the calling thread, which can be before the
			// rows arrive.
			MainThread.BeginInvokeOnMainThread(() => InspectionChildObjectSource.Clear());
			ordered.ForEach(listItem => MainThread.BeginInvokeOnMainThread(() => InspectionChildObjectSource.Add(listItem)));
			ShowChildObjects = true;
		}

		public void OpenHistory(KeuringsObjectListItem item, int jumpToPage = 1, bool updatingHistory = false, NavigateHelper<KeuringsResultaatViewModel> afterHistoryCommand = null)
		{
			// Unlike OpenDetail, a parent switches to the child list here only when it really has
			// sub-objects.
			if (!ShowChildObjects && item.IsParent && item.SubInspectionObjects != null && item.SubInspectionObjects.Any())
			{
				ShowChildren(item);
				return;
			}

			Navigator
				.For<KeuringsResultaatListViewModel>()
				.WithParam(y => y.CurrentPageIndex, jumpToPage)
				.WithParam(y => y.UpdatingHistory, updatingHistory)
				.WithParam(y => y.AfterHistoryCommand, afterHistoryCommand)
				.WithParam(y => y.ViewOnly, ViewOnly)
				.Navigate();

			// mHistoryUpdating is recorded after the navigation is started.
			mHistoryUpdating = updatingHistory;
		}
	}
}
