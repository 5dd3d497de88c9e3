/*
 * Keeps an inspection result screen in step with its checklist, findings and two shopping carts,
 * and on close can start a follow-up inspection object. Checklist actions are written into the
 * result's remarks text, and selected earlier part requests are added to either the replaced-parts
 * cart or the advice cart, each cart entry then being stored through the article service. Findings
 * get an action sheet to open or delete them. On close, CheckVervolgactie may copy the inspected
 * object when the follow-up action calls for a replacement or service exchange, and either opens
 * the copy or selects it in the object list. OverrideClose is shared with OnDeactivateAsync, and
 * Dispose releases the carts, the checklist and the subscriptions collected in mDisposable.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.BusinessLogic.Shared;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Article;
using Caliburn.Micro.Xamarin.Forms;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.ViewModels.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        /// <summary>
        /// Rebuilds the remarks from the checklist: each item with a non-empty action gets one line
        /// "Vraag Antwoord Eenheid, Actie" ending in CRLF. If the question text already occurs in
        /// the remarks, the text from that first occurrence through the end of its line is replaced
        /// by the new line, or just removed when the action is "Geen"; otherwise the new line is
        /// appended unless the action is "Geen". Example: remarks "Druk 10 bar, Vervangen\r\nRest"
        /// with question "Druk" give start 0 and a CRLF at 22, so 24 characters are replaced.
        /// </summary>
        private void ActiesNaarOpmerkingVeld()
        {
            // A missing result or missing remarks start from an empty string, so IndexOf, Remove
            // and Insert below never see null.
            var opmerkingen = CurrentKeuringsResultaat?.Opmerkingen ?? string.Empty;
            if (KeuringsResultaatChecklistViewModel.ChecklistDataSource != null)
            {

                foreach (var item in KeuringsResultaatChecklistViewModel.ChecklistDataSource)
                {
                    if (item.Item.Actie != null && item.Item.Actie.Length > 0)
                    {
                        var actie = item.Item.Vraag + " " + item.Item.Antwoord + " " + item.Item.Eenheid + ", " + item.Item.Actie + "\r\n";
                        // Removes the suffix ", Zie opmerking" wherever it occurs in the built
                        // line before it is placed in the remarks.
                        actie = actie.Replace(", Zie opmerking", "");
                        // Ordinal search, the same comparison Contains uses on the next line, so
                        // start is a valid index whenever that check passes.
                        var start = opmerkingen.IndexOf(item.Item.Vraag, StringComparison.Ordinal);
                        if (opmerkingen.Contains(item.Item.Vraag))
                        {
                            // The search starts at the question, so it returns the absolute index
                            // of the line break that ends that question's line, not an earlier
                            // one.
                            int length = opmerkingen.IndexOf("\r\n", start, StringComparison.Ordinal);
                            if (length > 0)
                            {
                                // Moves the end past the two-character CRLF so the old line break
                                // is removed together with the line and not left behind.
                                length +=2;
                            }
                            else
                            {
                                // Without a following line break the old entry is the last line,
                                // so everything from the question to the end of the text is
                                // removed.
                                length = opmerkingen.Length;
                            }
                            // The number of characters removed is end minus start, which is 24 in
                            // the example above.
                            opmerkingen = opmerkingen.Remove(start, length - start);
                            // An action of "Geen" means the existing line is deleted and nothing
                            // takes its place.
                            if(item.Item.Actie != "Geen")
                            {
                                opmerkingen = opmerkingen.Insert(start, actie);
                            }
                        }
                        else
                        {
                            if (item.Item.Actie != "Geen")
                            {
                                opmerkingen += actie;
                            }
                        }
                    }
                }

                // Without a current result the remarks are only built, not stored.
                if (CurrentKeuringsResultaat != null)
                    CurrentKeuringsResultaat.Opmerkingen = opmerkingen;
                // Notifies even when no item changed, so a bound remarks field is refreshed after
                // every call.
                NotifyOfPropertyChange(() => Opmerkingen);
            }
        }


        /// <summary>
        /// Returns Unit so it can serve as the handler of a reactive command; the selection goes
        /// into the advice cart.
        /// </summary>
        private async Task<Unit> CurrentAdviesOk(IList<object> arg)
        {
            await ConvertPreviousAdviesItems(arg);
            return Unit.Default;
        }

        /// <summary>
        /// Same as CurrentAdviesOk, but the selection goes into the replaced-parts cart.
        /// </summary>
        private async Task<Unit> PreviousAdviesOk(IList<object> arg)
        {
            await ConvertPreviousAdviesItems(arg, isPrevious: true);
            return Unit.Default;
        }

        /// <summary>
        /// Turns the selected part request history items into cart entries: each article is loaded
        /// by its id and added with its quantity. Items whose article is not found are skipped. Any
        /// exception, such as a quantity text that Convert.ToInt32 cannot parse, stops the
        /// remaining items, hides the loading indicator and is logged.
        /// </summary>
        private async Task ConvertPreviousAdviesItems(IList<object> selected, bool isPrevious = false)
        {
            try
            {
                // Returns before the loading indicator is shown, so an empty or unmatched
                // selection needs no HideLoading.
                if (selected == null || selected.OfType<PartRequestHistoryObject>().Count() <= 0)
                {
                    return;
                }
                PartRequestHistoryObject[] parts = selected.OfType<PartRequestHistoryObject>().ToArray();
                UserDialogs.ShowLoading(AppResources.ToepasenLoadingText);
                foreach (PartRequestHistoryObject item in parts)
                {
                    StamtabelArtikelen? artikel = await DataService.Get<StamtabelArtikelen>(item.ArtikelId);
                    if (artikel != null)
                    {
                        if (isPrevious)
                        {
                            // A missing quantity counts as one; after each addition every entry in
                            // the cart is stored again, not only the one just added.
                            await VervangenShoppingCartViewModel.AddToShoppingCart(artikel, Convert.ToInt32(item.Aantal ?? "1"));
                            foreach (KeuringsResultaatVervangenOnderdeel cartItem in VervangenShoppingCartViewModel.ShoppingCart)
                            {
                                await mArticleService.UpdateReplacedPart(cartItem);
                            }
                        }
                        else
                        {
                            await AdviesShoppingCartViewModel.AddToShoppingCart(artikel, Convert.ToInt32(item.Aantal ?? "1"));
                            foreach (KeuringsResultaatVervangenOnderdeel cartItem2 in AdviesShoppingCartViewModel.ShoppingCart)
                            {
                                await mArticleService.UpdateReplacedPart(cartItem2);
                            }
                        }
                    }
                }
                // HideLoading runs here on success; the catch hides the loading indicator too.
                UserDialogs.HideLoading();
                // Only the cart that was changed is announced to the bindings.
                if (isPrevious)
                {
                    NotifyOfPropertyChange(() => VervangenShoppingCartViewModel);
                }
                else
                {
                    NotifyOfPropertyChange(() => AdviesShoppingCartViewModel);
                }
            }
            catch (Exception exception)
            {
                UserDialogs.HideLoading();
                Logger.WriteError(exception);
            }
        }

        /// <summary>
        /// Let user select activity when adding
        /// </summary>
        public void AddBevinding()
        {
            // Opens the findings page for a new finding; category and kind come from the current
            // object and are null when there is none.
            Navigator.For<KeuringsResultaatBevindingenViewModel>().WithParam((KeuringsResultaatBevindingenViewModel x) => x.CategorieId, mCurrentKeuringsobject?.Categorieid).WithParam((KeuringsResultaatBevindingenViewModel x) => x.SoortId, mCurrentKeuringsobject?.Soortid).Navigate(true);
            // The page index is set right after navigation is started.
            CurrentPageIndex = 2;
        }

        /// <summary>
        ///  Option menu when pressed on bevinding
        /// </summary>
        /// <param name="context"></param>
        public void OpenLongMenu(dynamic context)
        {
            // The context is dynamic; the menu appears only when its SelectedItem is a finding
            // list item, otherwise nothing happens.
            if (context?.SelectedItem is BevindingListItem bi)
            {
                UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
                {
                    Options = new List<CustomActionSheetOption>() {
                    new CustomActionSheetOption(AppResources.NAVIGATE_TO, new Command(()=> NavigateToBevinding(bi))),
                    new CustomActionSheetOption(AppResources.DELETE_OBJECT, new AsyncCommand( async () =>
                    {
                        if (await this.UserDialogs.ConfirmAsync(AppResources.CONFIRM_DELETE))
                        {
                            // Delete File
                            try
                            {
                                // Any exception while locating or deleting the photo is ignored,
                                // so the finding record is still deleted; the path uses Guid.Empty
                                // when no relation is current.
                                mFileHelper.Delete(await EvbeVo.v2.Client.BusinessLogic.ModelFunctions.KeuringsObject.GetBevindingPhotoPath(this.mFileHelper, StateManager.CurrentRelatie ?? Guid.Empty, bi.Bevinding.BevindingId));
                            }
                            catch (Exception)
                            {
                            }

                            // The record is deleted before the list entry is removed, so if
                            // DeleteAsync throws the finding stays in the list.
                            await mActionService.DeleteAsync(bi.Bevinding);

                            Bevindingen.Remove(bi);
                            NotifyOfPropertyChange(() => Bevindingen);
                        }
                    }, null, this.Logger))
                }, OnCancel = new Command(() =>
                {

                }) });
            }
        }

        public void NavigateToBevinding(BevindingListItem bi)
        {
            // Passes the chosen finding as the one to edit, together with the same category and
            // kind used when adding.
            Navigator.For<KeuringsResultaatBevindingenViewModel>().WithParam((KeuringsResultaatBevindingenViewModel x) => x.CurrentKeuringsResultaatBevinding, bi.Bevinding).WithParam((KeuringsResultaatBevindingenViewModel x) => x.CategorieId, mCurrentKeuringsobject?.Categorieid).WithParam((KeuringsResultaatBevindingenViewModel x) => x.SoortId, mCurrentKeuringsobject?.Soortid).Navigate(true);
        }

        public void Menu()
        {
            // The returned action sheet handle is kept in mDisposable, so it is disposed together
            // with this view model.
            mDisposable.Add(((IUserDialogs)this.UserDialogs).ActionSheet(new ActionSheetConfig {
                Options = new List<ActionSheetOption>
                {
                    new ActionSheetOption(AppResources.AddAdviceArticle, async () => { await OpenArticles(voorAdvies: true); },null)
                },
                Cancel = new ActionSheetOption(AppResources.CANCEL,null,null),
            }
                ));
        }

        /// <summary>
        /// Returns false for an empty checklist; otherwise true when any item has a non-null action
        /// other than "Geen", empty actions included.
        /// </summary>
        private bool CheckIfActiesExists()
        {
            if (!KeuringsResultaatChecklistViewModel.ChecklistDataSource.Any())
            {
                return false;
            }
            return KeuringsResultaatChecklistViewModel.ChecklistDataSource.Where((ChecklistItem c) => c.Item.Actie != null).Any((ChecklistItem c) => c.Item.Actie != "Geen" || c.Item.Actie.Length == 0);
        }


        private async Task AddBomListActionItems()
        {
            List<Guid> extra = new List<Guid>();
            // Picks the checklist items that carry an extra action id and whose answer equals the
            // good status.
            List<KeuringsResultaatCheckList> bomListActionItems = (from x in (from o in this.KeuringsResultaatChecklistViewModel.ChecklistDataSource
                                                                               where o.Item.ExtraHandelingId.HasValue && o.Item.AntwoordIsGoed == (KEURINGSRESULTAAT_STATUS_GOED)
                                                                               select o.Item)
                                                                   select x).ToList();
            // The second HasValue filter guarantees that reading Value cannot throw.
            extra.AddRange(bomListActionItems.Where((KeuringsResultaatCheckList x) => x.ExtraHandelingId.HasValue).Select((KeuringsResultaatCheckList x) => x.ExtraHandelingId.Value));
            // Registers those actions for the current result and object, using the serviceman's
            // default warehouse and employee id.
            await mBomListActionService.AddListActionsAsync(CurrentKeuringsResultaat, extra, mCurrentKeuringsobject, CurrentServiceman.StandaardMagazijnid, true, CurrentServiceman.MedewerkerId);
        }



        /// <summary>
        /// Clears OverrideClose so it applies to one deactivation only; CheckVervolgactie does
        /// nothing while it is set.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (OverrideClose)
            {
                OverrideClose = false;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }


        private async Task<bool> CheckVervolgactie(bool close)
        {
            // Runs on every call, so the object list is told not to show its menu even when no
            // copy is made below.
            KeuringsObjectenListViewModel keuringsObjectenListViewModel = Navigator.ListStack().OfType<KeuringsObjectenListViewModel>().LastOrDefault();
            keuringsObjectenListViewModel?.DoNotShowMenuOnActivate();

            if (this.KeuringsResultaatChecklistViewModel != null && CurrentKeuringsResultaat != null && close && !OverrideClose)
            {
                // Only a new inspection or a follow-up action changed since loading can lead to a
                // copy.
                if (mIsNewInspection || mOriginalVervolgActie != CurrentKeuringsResultaat.VervolgAktieId)
                {
                    // By default only replace and the two service-exchange actions qualify. The
                    // IsTorvirixBE customization additionally accepts "still needs replacing".
                    if (!CustomizationsService.IsTorvirixBE
            && CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_VERVANGEN 
            && CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_SERVICEWISSEL 
            && CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_SERVICEWISSEL_BEST_BLUSSER)
                    {
                        return false;
                    }
                    else
                    {
                        if (CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_VERVANGEN
                                    && CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_SERVICEWISSEL
                                    && CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_SERVICEWISSEL_BEST_BLUSSER
                                    && CurrentKeuringsResultaat.VervolgAktieId != VERVOLGAKTIE_MOETNOGVERVANGENWORDEN)
                        {
                            return false;
                        }
                    }

                    // Nothing is created unless the user confirms; a refusal returns false.
                    if (await UserDialogs.ConfirmAsync(AppResources.CreateObjectAndCreateNew))
                    {
                        // Default: new object marked good for the current year. A
                        // best-extinguisher service exchange uses the enum's default status and a
                        // year five years back; a plain service exchange uses NogNietKeurbaar.
                        var eindResultaatOp = KeuringsStatus.Goed;
                        var eindResultaatOpJaar = ((short)DateTime.Now.Year);
                        if (CurrentKeuringsResultaat.VervolgAktieId == VERVOLGAKTIE_SERVICEWISSEL_BEST_BLUSSER)
                        {
                            eindResultaatOp = default(KeuringsStatus);
                            eindResultaatOpJaar = ((short)(DateTime.Now.Year - 5));
                        }
                        if (CurrentKeuringsResultaat.VervolgAktieId == VERVOLGAKTIE_SERVICEWISSEL)
                        {
                            eindResultaatOp = KeuringsStatus.NogNietKeurbaar;
                        }
                        
                        // The fixed "0000" argument is passed only for the TorvirixBE
                        // customization with the still-needs-replacing action; otherwise null goes
                        // in that position.
                        var tuple = await mInspectionObjectService.Copy(
                            mCurrentKeuringsobject,
                                                false,
                                                false,
                                                CurrentServiceOrderSession ?? Guid.Empty,
                                                StateManager.CurrentRelatie ?? Guid.Empty,
                                                eindResultaatOpJaar,
                                                null,
                                                CustomizationsService.IsTorvirixBE && CurrentKeuringsResultaat.VervolgAktieId == VERVOLGAKTIE_MOETNOGVERVANGENWORDEN? "0000":null,
                                                false);

                        var ko = tuple.Item1;
                        // Categories of the new object that the current service order lacks are
                        // added to that order.
                        if (StateManager.CurrentServiceOrder != null && await mInspectionObjectService.IsMissingServiceOrderCategories(ko, StateManager.CurrentServiceOrder.Value))
                        {
                            await mServiceOrderService.AddMissingCategoriesToServiceOrder(ko, StateManager.CurrentServiceOrder.Value);
                        }

                        StateManager.CurrentKeuringsObject = ko?.KeuringsObjectId;

                        await mBomListActionService.AlterCharacteristicsBasedOnArticle(mCurrentKeuringsobject, ko);

                        // A missing setting or a value that does not parse as a bool counts as
                        // false.
                        var configOpen = await mPdaSettingsService.GetSetting("configOpenObjectOnNewDelivery");
                        if (keuringsObjectenListViewModel != null)
                        {
                            if (bool.TryParse(configOpen?.Value, out var autoOpen) && autoOpen)
                            {
                                // With auto-open enabled the list opens the new object directly;
                                // otherwise it is added, the original row is reloaded and the copy
                                // selected.
                                keuringsObjectenListViewModel.OpenNewObject(ko, (int)eindResultaatOp, (CustomizationsService.IsTorvirixBE && CurrentKeuringsResultaat.VervolgAktieId == VERVOLGAKTIE_MOETNOGVERVANGENWORDEN));
                            }
                            else
                            {
                                await keuringsObjectenListViewModel.AddNewInspectionObject(ko);
                                await keuringsObjectenListViewModel.ReloadItem(mCurrentKeuringsobject.KeuringsObjectId);
                                keuringsObjectenListViewModel.SetSelectedItem(ko);
                            }
                        }

                        // Without auto-open this screen is opened again for the new object,
                        // whether or not an object list was found on the stack.
                        if (!(bool.TryParse(configOpen?.Value, out var openOnNewDelivery) && openOnNewDelivery))
                            Navigator.For<KeuringsResultaatViewModel>().WithParam((KeuringsResultaatViewModel y) => y.CurrentStatus, eindResultaatOp).WithParam((KeuringsResultaatViewModel y) => y.ViewOnly, ViewOnly).WithParam((KeuringsResultaatViewModel y) => y.PreviousObjectId, mCurrentKeuringsobject.KeuringsObjectId)
                            .Navigate(true);
                        return true;
                    }
                    return false;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Open voegShoppingCartViewModel popup
        /// </summary>
        /// <param name="vm">Shoppingcart viewmodel</param>
        /// <returns>True if articles were added</returns>
        public async Task<bool> OpenArticlesPopup(ShoppingCartViewModel vm)
        {
            // Shows the cart in a popup and completes with true for OK and false for Cancel. The
            // task completion source connects the popup's buttons to the awaiting caller, and the
            // popup view model is disposed once the wait ends. Returns false at once when the view
            // model's page is not a popup page.
            var tcs = new TaskCompletionSource<bool>();
            
            var popupPageViewModel = new PopupPageViewModel(vm)
            {
                OkButtonCommand = new AsyncCommand(async () =>
                {
                    // The result is set before the popup is popped, so the TrySetResult run on
                    // Disappearing does not change it.
                    tcs.SetResult(true);

                    await PopupNavigation.PopAsync(true);
                }, null, this.Logger), 
                CancelButtonCommand = new AsyncCommand(async () =>
                {
                    tcs.SetResult(false);

                    await PopupNavigation.PopAsync(true);
                }, null, this.Logger), 
            };
            try
            {
                if (Navigator.GetPageForViewModel(popupPageViewModel, null) is PopupPage popPage)
                {
                    // Closing the popup another way than with OK or Cancel counts as Cancel.
                    popPage.Disappearing += (sender, e) => tcs.TrySetResult(false);
                    await PopupNavigation.PushAsync(popPage, true);

                    // This waits until the popup is closed.
                    var result = await tcs.Task;

                    return result;
                }

                return false;
            }
            finally
            {
                popupPageViewModel?.Dispose();
            }
        }

        /// <summary>
        /// Disposes both carts and the checklist, through the property and the backing field, and
        /// clears the references before the action sheet handles in mDisposable and the base class
        /// are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.VervangenShoppingCartViewModel?.Dispose();
                this.VervangenShoppingCartViewModel = null;

                this.AdviesShoppingCartViewModel?.Dispose();
                this.AdviesShoppingCartViewModel = null;

                this.KeuringsResultaatChecklistViewModel?.Dispose();

                this.mKeuringsResultaatChecklistViewModel?.Dispose();
                this.KeuringsResultaatChecklistViewModel = null;

                this.mDisposable.Dispose();
            }

            base.Dispose(disposing);
        }


    }
}
