using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation;
using EvbeVo.v2.Shared.Common;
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
			// An item with no last result counts as status 0, so it lands in the same group as
			// items whose last status is 0; the XOR with done flips that group, so true keeps
			// every item whose status is not 0 and false keeps the status-0 and unresolved items.
			ActiveStateFilter = item => ((item.LastKeuringsResultaat != null ? (int?)item.LastKeuringsResultaat.StatusId : 0) == (int?)(short)0) ^ done;
		}

		private async Task FilterByLocation()
		{
			var locationTreeViewModel = new LocationTreeViewModel();
			IoC.BuildUp(locationTreeViewModel);

			await locationTreeViewModel.GenerateSource();

			var asyncManualResetEvent = new AsyncManualResetEvent();

			using var popupPageViewModel = new PopupPageViewModel(locationTreeViewModel)
			{
				OkButtonCommand = new AsyncCommand(async () =>
				{
					asyncManualResetEvent.Set();
					await Navigator.PopPageAsync();
				}, errorHandler: Logger),
				DisplayName = AppResources.KeuringsObjectenListViewModel__lokatie,
				OkText = AppResources.OK
			};

			if (Navigator.GetPageForViewModel(popupPageViewModel) is PopupPage page)
			{
				// Dismissing the popup by tapping outside or pressing back never runs the OK
				// command, so Disappearing also sets the event; otherwise the awaiting caller
				// would wait forever.
				page.Disappearing += (_, _) => asyncManualResetEvent.Set();
				await PopupNavigation.PushAsync(page);
			}

			// The event is only set by OK or by the page disappearing, so if no PopupPage is
			// resolved and nothing is pushed, this wait never completes.
			await asyncManualResetEvent.WaitAsync();
		}

		private async Task FilterByStatus()
		{
			var statusListViewModel = new StatusListViewModel();
			IoC.BuildUp(statusListViewModel);

			await statusListViewModel.GenerateSource();

			var asyncManualResetEvent = new AsyncManualResetEvent();

			using var popupPageViewModel = new PopupPageViewModel(statusListViewModel)
			{
				DisplayName = AppResources.STATUS,
				OkText = AppResources.OK,
				Width = 400,
				VerticalOptions = LayoutOptions.Center
			};

			popupPageViewModel.OkButtonCommand = new AsyncCommand(async () =>
			{
				// The OK command looks the page up again at tap time; if it cannot be resolved,
				// the popup stays open and the waiting caller stays blocked.
				if (Navigator.GetPageForViewModel(popupPageViewModel) is not PopupPage popupPage)
				{
					return;
				}

				// The waiter is released before the pop and the reload, so the caller resumes
				// while the list is still reloading.
				asyncManualResetEvent.Set();

				await Navigator.PopPopupPageAsync(popupPage);

				// The reload and the preference save run side by side, so neither depends on the
				// other having finished.
				await Task.WhenAll(
					ReloadObjects(
						ActiveStatusFilter,
						ServiceOrderFilterActive ? ServiceOrderFilterExpression : null,
						updateSyncFusion: !statusListViewModel.DoNotUpdateCurrentDataSource),
					SavePreferences()
				);
			}, errorHandler: Logger);

			if (Navigator.GetPageForViewModel(popupPageViewModel) is PopupPage page)
			{
				page.Disappearing += (_, _) => asyncManualResetEvent.Set();
				await PopupNavigation.PushAsync(page);
			}

			await asyncManualResetEvent.WaitAsync();
		}

		private async Task FilterByNextAction()
		{
			var actionListViewModel = new ActionListViewModel();
			IoC.BuildUp(actionListViewModel);

			await actionListViewModel.GenerateSource();

			var asyncManualResetEvent = new AsyncManualResetEvent();

			using var popupPageViewModel = new PopupPageViewModel(actionListViewModel)
			{
				DisplayName = AppResources.ACTIES,
				OkText = AppResources.OK,
				Width = 600,
				VerticalOptions = LayoutOptions.Center
			};

			popupPageViewModel.OkButtonCommand = new AsyncCommand(async () =>
			{
				if (Navigator.GetPageForViewModel(popupPageViewModel) is not PopupPage popupPage)
				{
					return;
				}

				asyncManualResetEvent.Set();

				await Navigator.PopPopupPageAsync(popupPage);

				await Task.WhenAll(
					ReloadObjects(
						updateSyncFusion: !actionListViewModel.DoNotUpdateCurrentDataSource),
					SavePreferences()
				);
			}, errorHandler: Logger);

			if (Navigator.GetPageForViewModel(popupPageViewModel) is PopupPage page)
			{
				page.Disappearing += (_, _) => asyncManualResetEvent.Set();
				await PopupNavigation.PushAsync(page);
			}

			await asyncManualResetEvent.WaitAsync();
		}

		private async Task FilterByServiceOrder()
		{
			await LoadCurrentServiceOrder();

			// The expression is built from the order LoadCurrentServiceOrder has just stored, so
			// these two calls must stay in this order.
			var updatedFilterExpression = GetFilterExpressionForServiceOrder(mCurrentServiceorder);

			// Both bound properties are set together on the UI thread, so the view never sees the
			// flag on while the expression is still stale.
			MainThread.BeginInvokeOnMainThread(
				() =>
				{
					ServiceOrderFilterActive = true;
					ServiceOrderFilterExpression = updatedFilterExpression;
				});
		}

		private async Task FilterByPreviousState()
		{
			using (new DebugWatch(Log))
			{
				var arr = Enum.GetValues(typeof(KeuringsStatus));
				// Every status value except Geblokkeerd and Uitgedrukt is kept, so items whose
				// last result is either of those two, or that have no result at all, drop out.
				var vals = arr.OfType<KeuringsStatus>().Where(x => x != KeuringsStatus.Geblokkeerd && x != KeuringsStatus.Uitgedrukt);
				ActiveStateFilter = item => item.LastKeuringsResultaat != null &&
											vals.Contains((KeuringsStatus)item.LastKeuringsResultaat.StatusId);

				// The filter name is stored as a plain string; it has to match the key that
				// preferences and other screens use to restore it.
				ActiveStatusFilter = "Vorige_staat";

				await SavePreferences();

				await ReloadObjects((Expression<Func<EvbeVo.v2.Client.Domain.Entities.KeuringsObject, bool>>)null, true);
			}
		}

		private async Task FilterByRepairState()
		{
			using (new DebugWatch(Log))
			{
				// A missing result maps to 0, so it only matches if Blokkade itself has the value
				// 0.
				ActiveStateFilter = item => (item.LastKeuringsResultaat != null
											? (int?)item.LastKeuringsResultaat.StatusId
											: 0) == (int?)KeuringsStatus.Blokkade;

				ActiveStatusFilter = "Reparatiestaat";

				await SavePreferences();

				await ReloadObjects((Expression<Func<EvbeVo.v2.Client.Domain.Entities.KeuringsObject, bool>>)null, true);
			}
		}

		private async Task FilterByPreviousFollowupAction()
		{
			using (new DebugWatch(Log))
			{
				var arr = Enum.GetValues(typeof (FollowUpAction));
				// Together, falseValues and trueValues cover every FollowUpAction value, so the
				// filter below keeps any item that has a last result and only drops items without
				// one.
				var falseValues =
					arr.OfType<FollowUpAction>()
						.Where(
							x => x != FollowUpAction.Geen_vervolgactie_noodzakelijk && x !=FollowUpAction.Voltooid).ToArray();

				var trueValues = new[]
				{
					FollowUpAction.Geen_vervolgactie_noodzakelijk,
					FollowUpAction.Voltooid
				};

				ActiveNextActionFilter = item => item.LastKeuringsResultaat != null &&
												 (falseValues.Contains(
													 (FollowUpAction)item.LastKeuringsResultaat.OpvolgactieId) ||
												  trueValues.Contains((FollowUpAction)item.LastKeuringsResultaat.OpvolgactieId));

				ActiveNextActionNameFilter = "Vorige_actie";

				// The filter is saved before the reload, so preferences already hold it even if
				// the reload fails.
				await SavePreferences();

				await ReloadObjects((Expression<Func<EvbeVo.v2.Client.Domain.Entities.KeuringsObject, bool>>)null, true);
			}
		}

		private async Task PaintRowsWithLastStateColor()
		{
			await ReloadObjects((Expression<Func<EvbeVo.v2.Client.Domain.Entities.KeuringsObject, bool>>) null, true);
		}

		private void ItemTapped(ItemTappedEventArgs eventArgs)
		{
			var item = eventArgs.ItemData as KeuringsObjectListItem;

			mSelectedItem = item;

			Menu(item);
		}

		private void ScrollToItem(KeuringsObjectListItem item)
		{
			MainThread.BeginInvokeOnMainThread(
				() =>
				{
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
				// The bulk OK is skipped when a result is already in progress or any child already
				// has a result, so existing results are never overwritten.
				if (StateManager.CurrentKeuringsResultaat.HasValue ||
					item.SubInspectionObjects.Any(c => c.LastKeuringsResultaat != null))
				{
					ShowChildren(item);
					return;
				}

				// This stops the menu from opening when the screen is activated again after the
				// results have been created.
				mDoNotShowMenuOnActivate = true;

				UserDialogs.ShowLoading(AppResources.KeuringsObjectenListViewModel__aanmaken_keuringen);

				var inspectionType = await mInspectionResultService.DetermineInspectionType(
					item.KeuringsObject.KeuringsObjectId, mCurrentServiceorder?.TypeBon);

				var memoryBefore = 0L;

				// The memory reading goes through the main thread; memoryBefore is captured
				// through the closure and is complete once this await returns.
				await Device.InvokeOnMainThreadAsync(async () =>
				{
					if (ConfigFile != null)
					{
						memoryBefore = await ConfigFile.GetMemoryConsumption();
					}
				});

				// The parent is saved as Ok first, then each child that has no result yet, all
				// with one inspection type and one timestamp source; the last argument is true
				// only for that one service-order type.
				await mInspectionResultService.CreateInspectionResult(DataService.Licentie, item.KeuringsObject,
					DataService.CurrentEngineer, StateManager.CurrentServiceOrder ?? Guid.Empty,
					CurrentServiceman.StandaardMagazijnid, KeuringsStatus.Ok, false, DateTime.Now,
					inspectionType, false, mCurrentServiceorder?.TypeBon ==
					new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));

				foreach (var subInspectionObject in item.SubInspectionObjects.Where(c => c.LastKeuringsResultaat == null))
				{
					await mInspectionResultService.CreateInspectionResult(DataService.Licentie,
						subInspectionObject.KeuringsObject,
						DataService.CurrentEngineer, StateManager.CurrentServiceOrder ?? Guid.Empty,
						CurrentServiceman.StandaardMagazijnid, KeuringsStatus.Ok, false, DateTime.Now,
						inspectionType, false, mCurrentServiceorder?.TypeBon ==
						new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));
				}

				await ReloadItem(item);

				ShowChildren(item);
			}
			catch (Exception e)
			{
				Logger.WriteError(e);
			}
			finally
			{
				// The loading indicator is hidden on every path, including the early return above.
				UserDialogs.HideLoading();
			}
		}

		public void FilterToolbar()
		{
			var allOptions = new List<CustomActionSheetOption>();

			allOptions.AddRange(mFilterconfig.Options);

			// The first filter entry switches between "all" and "service order", depending on
			// whether a service-order filter is active.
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

			options.Insert(
				0,
				ServiceOrderFilterActive
					? new CustomActionSheetOption(AppResources.All, new Command(FilterByAll),
						"fas-filter")
					: new CustomActionSheetOption(AppResources.SERVICEORDER,
						new AsyncCommand(FilterByServiceOrder), "fas-filter"));

			// The top-level list offers a new main object; the child view offers a new sub-object
			// under the parent that is shown.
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
					// Cancelling the menu clears the current object so that later screens do not
					// act on a stale selection.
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
			Navigator
				.For<AnnotationMapViewModel>()
				.WithParam(x => x.CreateNewMap, true)
				.WithParam(x => x.MoveAnnotations, false)
				.Navigate();
		}

		private async Task ChangeAnnotationMap()
		{
			var annotationMapListViewModel = new AnnotationMapListViewModel();
			IoC.BuildUp(annotationMapListViewModel);

			var asyncManualResetEvent = new AsyncManualResetEvent();

			// The list view model can close itself, which releases the waiter without the OK
			// button.
			annotationMapListViewModel.CloseRequest += (_, __) =>
			{
				asyncManualResetEvent.Set();
			};

			using var popupPageViewModel = new PopupPageViewModel(annotationMapListViewModel)
			{
				DisplayName = AppResources.ChangeMap,
				OkText = AppResources.OK,
				Width = 200,
				VerticalOptions = LayoutOptions.Center
			};

			popupPageViewModel.OkButtonCommand = new AsyncCommand(async () =>
			{
				if (Navigator.GetPageForViewModel(popupPageViewModel) is not PopupPage popupPage)
				{
					return;
				}

				// The chosen map is applied before the current popup is popped and the layout is
				// reopened.
				await UpdateCurrentMap(annotationMapListViewModel.CurrentMap);

				await Task.WhenAll(
					UpdateAnnotationMapAnnotations()
				);

				asyncManualResetEvent.Set();

				await Navigator.PopPopupPageAsync(popupPage);

			}, errorHandler: Logger);

			// Unlike the filter popups, the page is pushed without a type check or a Disappearing
			// handler, so a plain dismiss depends on CloseRequest to release the waiter.
			await Navigator.PushPopupPageAsync(Navigator.GetPageForViewModel(popupPageViewModel));

			await asyncManualResetEvent.WaitAsync();
		}

		private async Task UpdateAnnotationMapAnnotations()
		{
			await PopupNavigation.PopAsync();

			OpenLayout();
		}

		private async Task CreateNewAndOpen(bool fromCurrent, bool asChild)
        {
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
			// The parent is added to its own children, so the child view shows the whole family,
			// sorted by parent id, cylinder number, route number and location path.
			var list = item.SubInspectionObjects.ToList();
			list.Add(item);

			var ordered = list.OrderBy(k => k.KeuringsObject.Parentid)
				.ThenBy(k => k.KeuringsObject.Cilindernummer)
				.ThenBy(k => k.KeuringsObject.LoopRouteNr)
				.ThenBy(k => k.KeuringsObject.Lokatiepad).ToList();

			// Clear and each Add are queued separately on the main thread in order, while
			// ShowChildObjects is set at once, before the items arrive.
			MainThread.BeginInvokeOnMainThread(() => InspectionChildObjectSource.Clear());
			ordered.ForEach(listItem => MainThread.BeginInvokeOnMainThread(() => InspectionChildObjectSource.Add(listItem)));
			ShowChildObjects = true;
		}

		public async Task OpenResultAsync(KeuringsObjectListItem item, bool askStatus = false)
		{
			// A child tapped from the top-level list first switches to the child view instead of
			// starting a result.
			if (item?.IsChild == true && !ShowChildObjects)
			{
				ShowChildren(item);
				return;
			}

			if (!StateManager.CurrentKeuringsResultaat.HasValue)
			{
				if (ConfigFile.GesloteGlazenVensters)
				{
					// When closed glass windows are on, results can only be started for items
					// whose group definition is closed.
					if (!item.KeuringsGroepdefinitie.Gesloten)
					{
						UserDialogs.ShowToast(
							AppResources.ResultViewModel_KeuringsThismessagePartTwo_GesloteGlazenVenstersIsActief,
							ToastType.Info);

						return;
					}
				}

				await Navigator.PushModalAsync(ModalScreenKey.LoadingScreen);
				var inspectionType = await mInspectionResultService.DetermineInspectionType(item.KeuringsObject.KeuringsObjectId, mCurrentServiceorder?.TypeBon);

				try
				{
					await mInspectionResultService.CreateInspectionResult(DataService.Licentie, item.KeuringsObject,
						DataService.CurrentEngineer, StateManager.CurrentServiceOrder ?? Guid.Empty,
						CurrentServiceman.StandaardMagazijnid, null, false, DateTime.Now,
						inspectionType, false, mCurrentServiceorder?.TypeBon ==
											   new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));
				}
				catch (Exception exc)
				{
					Logger.WriteError(exc.Message);
					// On failure the loading screen is popped both here and again in finally.
					await Navigator.PopModalAsync(ModalScreenKey.LoadingScreen);
					// This throw replaces the original exception with a message-only one, so its
					// stack trace is not kept.
					throw new BralanorException(
						$"{AppResources.KeuringsObjectenListViewModel_OpenResultAsync__error_creation_inspection_result}: {exc.Message}");
				}
				finally
				{
					await Navigator.PopModalAsync(ModalScreenKey.LoadingScreen);
				}
			}

			// The current object is set before navigating, because the result screen reads it from
			// StateManager.
			StateManager.CurrentKeuringsObject = item.KeuringsObject.KeuringsObjectId;

			Navigator
				.For<KeuringsResultaatViewModel>()
				.WithParam(x => x.InspectionResult, item.LastKeuringsResultaat)
				.WithParam(x => x.ObjectInvalidCharacters, mObjectInvalidCharacters)
				.WithParam(x => x.ValidationRules, mValidationRules)
				.WithParam(x => x.AskStatus, askStatus)
				.WithParam(x => x.ViewOnly, ViewOnly)
				.Navigate();
		}

		public void OpenHistory(KeuringsObjectListItem item, int jumpToPage = 1, bool updatingHistory = false, NavigateHelper<KeuringsResultaatViewModel> afterHistoryCommand = null)
		{
			// Parents with at least one child open the child view instead of history; parents
			// without children go straight to history.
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

			// The flag is set after Navigate returns, so it only reflects this request once
			// navigation has been started.
			mHistoryUpdating = updatingHistory;
		}
	}
}
