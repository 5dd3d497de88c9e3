/*
 * Lets the inspection-object list screen be driven by scanner, NFC tag and keyboard input, and
 * handles copying an object, opening the layout view, going back and cleanup. Scanner results, NFC
 * tags and scanned numbers all end in OpenByNumber, which looks the text up in
 * InspectionObjectSource, selects the match and opens its menu, or shows a toast when nothing
 * matches. Key presses instead build SearchFilterQuery. StateManager holds the current object,
 * result, service order and relation shared with other screens. mDisposable and mScanDisposable
 * hold subscriptions released on deactivation and disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Controls.FastCell;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using NodaTime;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using KeuringsResultaat = EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    using EvbeVo.v2.Client.Localization;
    using BusinessLogic.ModelFunctions;
    using Domain.Services;
    using Domain.Services.Helpers;
    using Newtonsoft.Json;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using System.Threading;
    using ReactiveUI;
    using Syncfusion.XForms.ImageEditor;
    using Acr.UserDialogs;
    using Xamarin.Essentials;

    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        /// <summary>
        /// Loads the selected object, copies it for the current service order and relation, fills
        /// in its kind, brand and type characteristics, adds it to the list, then selects it and
        /// opens its menu.
        /// </summary>
        public async Task CopyAsync()
        {
            if (StateManager.CurrentKeuringsObject is null)
            {
                await UserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                return;
            }

            // The copy is made from a freshly loaded entity, not from the list item.
            var inspectionObject = await mInspectionObjectService.GetByIdAsync(StateManager.CurrentKeuringsObject);

            // A missing service order or relation is passed as Guid.Empty, not null.
            var (copiedInspectionObject, _) = await mInspectionObjectService.Copy(inspectionObject, true,
                true, StateManager.CurrentServiceOrder ?? Guid.Empty, StateManager.CurrentRelatie ?? Guid.Empty);

            // The copy carries only the characteristic ids, so the objects are looked up here
            // before the list item is built.
            copiedInspectionObject.ObjectKind = await mRootTableInspectionObjectCharacteristicService.GetByIdAsync(copiedInspectionObject.Soortid);
            copiedInspectionObject.ObjectBrand = await mRootTableInspectionObjectCharacteristicService.GetByIdAsync(copiedInspectionObject.Merkid);
            copiedInspectionObject.ObjectType = await mRootTableInspectionObjectCharacteristicService.GetByIdAsync(copiedInspectionObject.Typeid);
            // Both current and previous object point at the copy, so later screens treat it as the
            // active one.
            StateManager.CurrentKeuringsObject = copiedInspectionObject?.KeuringsObjectId;
            StateManager.PreviousKeuringsObject = copiedInspectionObject?.KeuringsObjectId;

            var copy = await AddNewInspectionObject(copiedInspectionObject);

            // A child copy is shown under its parent, so the parent row is reloaded; First throws
            // if the parent is not in InspectionObjectSource.
            if (copiedInspectionObject.Parentid != null)
            {
                var p = InspectionObjectSource.First(i => i.KeuringsObject.KeuringsObjectId == copiedInspectionObject.Parentid);

                await ReloadItem(p);

                SetSelectedItem(copy.KeuringsObject);

                Menu(copy);
            }
            else
            {
                await ReloadItem(copy);

                SetSelectedItem(copy.KeuringsObject);

                Menu(copy);
            }
        }

        /// <summary>
        /// Sets the dialog's percentage on the UI thread as 100 / value in integer arithmetic, e.g.
        /// value 4 gives 25.
        /// </summary>
        private async void UpdateUserDialog(object sender, int value)
        {
            if (sender is IProgressDialog usr)
            {
                await Device.InvokeOnMainThreadAsync(() => usr.PercentComplete = 100 / value);
            }
        }

        /// <summary>
        /// Time of the last accepted key press, in UTC; its default value makes the first press
        /// always start a new search.
        /// </summary>
        private DateTime mLastKeyPress;

        /// <summary>
        /// Builds SearchFilterQuery from characters typed in quick succession, e.g. "A" at 0 s, "B"
        /// at 0.5 s gives "AB", and "C" at 3 s then gives "C".
        /// </summary>
        private void OnKeyPress(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return;
            }

            // A null character is also ignored, so it neither extends nor resets the search.
            if (input == "\0")
            {
                return;
            }


            // A key press after a pause of 2 s starts a new search instead of adding to it.
            var now = DateTime.UtcNow;
            if (now - mLastKeyPress >= TimeSpan.FromSeconds(2))
                SearchFilterQuery = input;
            else
                SearchFilterQuery += input;
            mLastKeyPress = now;
        }

        /// <summary>
        /// Optionally reduces the scanned text with the configured barcode regex, handles an
        /// accidental double scan, then looks the number up.
        /// </summary>
        private async Task OnScanResult(string input)
        {
            if (input == null)
            {
                return;
            }

            // If a regex is specified for barcodes: Check if the scanned input matches this regex and use the capture value if it does
            if (!string.IsNullOrWhiteSpace(ConfigFile.BarcodeRegex))
            {
                try
                {
                    // The first capture group becomes the number; when the pattern does not match,
                    // the input is kept unchanged.
                    var match = new Regex(ConfigFile.BarcodeRegex).Match(input.Trim());
                    if (match.Success)
                    {
                        input = match.Groups[1].Value;
                    }
                }
                catch (Exception) { }
            }

            // When scanning twice by accident: close a potential scanner popup when the same barcode is scanned twice
            if (PopupNavigation.PopupStack.Count > 0)
            {
                // Compares against the previous scan after the regex step; a repeat while a popup
                // is open only closes the popups and skips the lookup.
                if ((mScanResult?.Equals(input?.Trim())).GetValueOrDefault(false))
                {
                    await PopupNavigation.PopAllAsync(false); // this will navigate back to this screen
                    return;
                }

            }

            // Stored trimmed so the next double-scan comparison matches trimmed input.
            mScanResult = input.Trim();
            // Navigate to an inspection object if we have a object with number we entered
            await OpenByNumber(input.Trim());
        }

        /// <summary>
        /// Opens the scanner popup and routes each value it emits to OnScanResult.
        /// </summary>
        public async Task Scan()
        {
            try
            {
                // maximized popup => display NFC Reader/Scanner
                var popup = new ScannerViewModel();
                await PopupNavigation.NavigateToViewModelAsync(popup);
                popup.ScanObservable.Subscribe(async s => await OnScanResult(s));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Looks the text up first as an exact object number, then as a type quick code, and acts
        /// on the first match; nothing happens while the screen is inactive or the menu is locked.
        /// </summary>
        private async Task OpenByNumber(string text)
        {
            try
            {
                if (InspectionObjectSource is null)
                {
                    return;
                }
                if (!mScreenIsActive || mMenuLock)
                {
                    return;
                }

                // FIND OBJECT WITH THAT EXACT NUMBER
                KeuringsObjectListItem inspectionObject = InspectionObjectSource.FirstOrDefault(
                    x => x?.KeuringsObject?.Nummmer?.Trim() == text && x?.IsChild == false
                );

                // IF WE DID NOT FIND ANY THAT EXACT NUMBER
                // => FIND OBJECTS WITH THAT SNELCODE
                if (!string.IsNullOrWhiteSpace(text) && inspectionObject is null)
                {
                    // ORDER THE RESULTS BY DATE
                    var filtered = InspectionObjectSource.Where(x =>
                        {
                            // A quick-code match counts only if the object has no result yet or
                            // its last result belongs to another service order.
                            if (x.TypeSnelcode == text)
                            {
                                return x.LastKeuringsResultaat is null || x.LastKeuringsResultaat?.ServiceOrderId != StateManager.CurrentServiceOrder;
                            }

                            return false;
                        })
                        .OrderBy(x => x.LastKeuringsResultaat?.Volgendekeuringsdatum)
                        .ToList();

                    // IF THERE ARE ONE OR MORE
                    if (filtered.Any())
                    {
                        // The quick-code match is only selected; the popups stay open and no menu
                        // is opened, unlike an exact number match.
                        SetSelectedItem(filtered.FirstOrDefault()?.KeuringsObject);
                        return;
                    }
                }

                // IF WE STILL HAVEN'T FOUND ANYTHING
                // => SHOW A TOAST ABOUT THAT
                if (string.IsNullOrWhiteSpace(text) || inspectionObject is null)
                {
                    // The toast handle is added to mDisposable so it is released when the screen
                    // is disposed.
                    mDisposable.Add(UserDialogs.Toast(AppResources.KoLvBarcodeNotFound + " " + text));

                    return;
                }


                // Any scanner popup is closed before the menu opens for the exact match.
                if (PopupNavigation.PopupStack.Count > 0)
                {
                    await PopupNavigation.PopAllAsync(false);
                }

                SetSelectedItem(inspectionObject.KeuringsObject);

                // OPEN THE MENU POPUP
                Menu(inspectionObject);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Without an item, opens the layout annotation view for all listed objects; with an item,
        /// opens it for that single object.
        /// </summary>
        private void OpenLayout(KeuringsObjectListItem item = null)
        {
            if (item == null)
            {
                var keuringsObjectListItems = InspectionObjectSource.ToList();
                // When the service order filter is active, only the items that pass the active
                // state filter are sent to the layout view.
                if (ServiceOrderFilterActive && ActiveStateFilter != null)
                {
                    keuringsObjectListItems = keuringsObjectListItems
                        .Where(ActiveStateFilter.Compile())
                        .ToList();
                }

                Navigator.For<LayoutAnnotationViewModel>()
                    .WithParam(x => x.KeuringsObjectListItems, keuringsObjectListItems.ToList())
                    .WithParam(x => x.IsSingleAnnotationMode, false)
                    .WithParam(x => x.ActiveAnnotationMapId, ActiveAnnotationMapId)
                    .Navigate(true);
                return;
            }

            Navigator.For<LayoutAnnotationViewModel>()
                .WithParam(x => x.KeuringsObjectListItem, item)
                .WithParam(x => x.IsSingleAnnotationMode, true)
                .WithParam(x => x.ActiveAnnotationMapId, ActiveAnnotationMapId)
                .WithParam(x => x.CurrentKeuringsobjectId, item.KeuringsObject.KeuringsObjectId)
                .Navigate(true);
        }

        /// <summary>
        /// Back first leaves the child-object view; only a second Back clears the selection state
        /// and leaves the screen.
        /// </summary>
        private async Task Back()
        {
            if (ShowChildObjects)
            {
                ShowChildObjects = false;
            }
            else
            {
                // The current object, result and previous object are reset so the next screen
                // starts without a selection.
                StateManager.CurrentKeuringsObject = null;
                StateManager.CurrentKeuringsResultaat = null;
                StateManager.PreviousKeuringsObject = null;

                await Navigator.PopAsync();
            }
        }

        private void HandleDeactivation()
        {
            // Only the scan subscription is released on deactivation; the other subscriptions stay
            // until Dispose.
            mScanDisposable?.Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The shared cell cache is flushed before the item sources are cleared.
                IoC.Get<IFastCellCache>().FlushAllCaches();

                mDisposable.Dispose();
                InspectionObjectSource.Clear();
                InspectionChildObjectSource.Clear();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Turns the tag id into an object number and opens it; because the task is not awaited,
        /// failures are logged by the continuation.
        /// </summary>
        private void OnNfcTagRead(string tagId)
        {
            var convertedTagId = ConvertRFIDTagIdToObjectNumber(tagId);
            OpenByNumber(convertedTagId).ContinueWith(ex =>
            {
                Logger.WriteError(ex.Exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Reverses the order of the dash-separated groups and joins them, e.g. "04-A1-B2" becomes
        /// "B2A104"; a tag without dashes is returned as is.
        /// </summary>
        private string ConvertRFIDTagIdToObjectNumber(string tagId)
        {
            var result = "";
            var split = tagId.Split('-');

            for (int i = split.Length - 1; i >= 0; i--)
            {
                result += split[i];
            }

            return result;
        }

        /// <summary>
        /// Returns true when any configured invalid character appears in the category, kind, brand
        /// or type description of the object.
        /// </summary>
        private bool CheckCharacteristics(Domain.Entities.KeuringsObject inspectionObject)
        {
            // With no list, an empty list or only blank entries, no object is reported as invalid.
            if (mObjectInvalidCharacters == null || !mObjectInvalidCharacters.Any() || mObjectInvalidCharacters.All(string.IsNullOrWhiteSpace)) return false;
            foreach (var chr in mObjectInvalidCharacters)
            {
                if ((inspectionObject?.ObjectCategory?.Omschrijving?.Contains(chr)).GetValueOrDefault() ||
                    (inspectionObject?.ObjectKind?.Omschrijving?.Contains(chr)).GetValueOrDefault() ||
                    (inspectionObject?.ObjectBrand?.Omschrijving?.Contains(chr)).GetValueOrDefault() ||
                    (inspectionObject?.ObjectType?.Omschrijving?.Contains(chr)).GetValueOrDefault())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
