/*
 * Decides whether the inspection result screen may close, and saves the result when it may. The
 * checks run in a fixed order: first the load state and bypass cases, then the required follow-up
 * action, status and remark rules through alerts and confirmations, then updates to disposal
 * costs, BOM items and replaced parts, and finally the save. A false return keeps the screen open.
 * The fields mAfvoerkostenVraagIsGesteld, mActionArticleFormOpened and OverrideClose persist
 * between calls, so a question asked or an article form opened once changes how the next close
 * attempt behaves.
 */
namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Acr.UserDialogs;

    using EvbeVo.v2.Client.BusinessLogic;
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using EvbeVo.v2.Client.Extensions;
    using EvbeVo.v2.Client.Extensions.Helper;
    using EvbeVo.v2.Client.Interfaces;
    using EvbeVo.v2.Client.Localization;
    using EvbeVo.v2.Client.ViewModels.Article;
    using EvbeVo.v2.Shared.Common;

    using Caliburn.Micro;

    using DynamicData;

    using Microsoft.EntityFrameworkCore;

    using Newtonsoft.Json;

    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;

    using Plugin.Media;

    using Syncfusion.SfImageEditor.XForms;

    using ZXing.Net.Mobile.Forms;

    using Xamarin.Essentials;
    using Nito.AsyncEx;
    using Plugin.Media.Abstractions;

    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        #region Methods

        /// <summary>
        /// Any false return leaves the screen open with its data kept. Dialog answers can change
        /// stored parts and state before the method returns false, so repeated calls do not always
        /// repeat the same work.
        /// </summary>
        public override async Task<bool> CanCloseAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            try
            {
                // Refuses to close until loading has finished, so a half-loaded result is never
                // validated or saved.
                if (!this.LoadCompleted)
                {
                    return false;
                }

                // Once OverrideClose is set (see the article-opening branch below), every later
                // call skips all checks and does not save.
                if (OverrideClose || this.CurrentKeuringsResultaat == null)
                {
                    return true;
                }

                // A result that belongs to a different service order than the state's current one
                // is dropped from the state, and the screen closes without saving.
                if (this.CurrentKeuringsResultaat.ServiceOrderId != this.StateManager.CurrentServiceOrder)
                {
                    this.StateManager.CurrentKeuringsResultaat = null;
                    return true;
                }

                // A result with status Replaced and both shopping carts empty needs the user's
                // confirmation; choosing to go back keeps the screen open.
                if (this.CurrentStatus == Constantes.KeuringsStatus.Replaced &&
                    !this.VervangenShoppingCartViewModel.ShoppingCart.Any() && !this.AdviesShoppingCartViewModel.ShoppingCart.Any())
                {
                    if (!await this.UserDialogs.ConfirmAsync(AppResources.EmptyBasketOnNewKeuringWarning, AppResources.EmptyBasketOnNewKeuringWarningTitle, AppResources.EmptyBasketOnNewKeuringWarningContinue, AppResources.EmptyBasketOnNewKeuringWarningGoBack))
                    {
                        return false;
                    }
                }

                // The outer finally hides this indicator on every exit path, including the early
                // validation returns below.
                this.UserDialogs.ShowLoading(AppResources.Saving);
                // For the TorvirixBE customization with object number "0000", a follow-up action is
                // required even when it is not otherwise mandatory. Both a missing follow-up action
                // and the explicit "none" value are rejected.
                if (CustomizationsService.IsTorvirixBE && this.mCurrentKeuringsobject.Nummmer == "0000" &&
                    (!this.CurrentKeuringsResultaat.VervolgAktieId.HasValue || this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_GEEN))
                {
                    await this.UserDialogs.AlertAsync(AppResources.FollowupNotSpecified);
                    return false;
                }
                else if (this.FollowUpActionMandatory)
                {
                    if (!this.CurrentKeuringsResultaat.VervolgAktieId.HasValue ||
                        this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_GEEN)
                    {
                        await this.UserDialogs.AlertAsync(AppResources.FollowupNotSpecified);
                        return false;
                    }
                }

                // Status rules: NotSet is always rejected. Status 30 needs a remark. Status 20
                // needs a remark only when the setting parses as true, so a missing or unparsable
                // value such as "yes" requires no remark.
                if (this.CurrentKeuringsResultaat.StatusId == (int)Constantes.KeuringsStatus.NotSet)
                {
                    await this.UserDialogs.AlertAsync(AppResources.SpecifyInspectionStatus);
                    return false;
                }
                else if (this.CurrentKeuringsResultaat.StatusId == 30 &&
                    string.IsNullOrEmpty(this.CurrentKeuringsResultaat.Opmerkingen))
                {
                    await this.UserDialogs.AlertAsync(AppResources.InspectionStatusNVTNoReason);
                    return false;
                }
                else if (this.CurrentKeuringsResultaat.StatusId == 20 &&
                    string.IsNullOrEmpty(this.CurrentKeuringsResultaat.Opmerkingen))
                {
                    var configurableRemark = await this.mPdaSettingsService.GetSetting("configRemarkNotReadyForUse");
                    if (bool.TryParse(configurableRemark?.Value, out bool valTypeToParse) && valTypeToParse)
                    {
                        await this.UserDialogs.AlertAsync(AppResources.InspectionStatusNRUNoReason);
                        return false;
                    }
                }

                // Status 20 always needs a real follow-up action, whatever FollowUpActionMandatory
                // says.
                if (this.CurrentKeuringsResultaat.StatusId == 20 &&
                    (!this.CurrentKeuringsResultaat.VervolgAktieId.HasValue || this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_GEEN))
                {
                    await this.UserDialogs.AlertAsync(AppResources.FollowupNotSpecified);
                    return false;
                }

                // Copies the object id from the result when the state has none, which lets the
                // repair status block further down run.
                if (!this.StateManager.CurrentKeuringsObject.HasValue)
                {
                    this.StateManager.CurrentKeuringsObject = this.CurrentKeuringsResultaat.KeuringsObjectId;
                }

                // True for the replace follow-up and both service-exchange follow-ups. Only these
                // trigger the disposal-costs question.
                bool geselecteerteActievereist = (this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_VERVANGEN ||
                    this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_SERVICEWISSEL ||
                    this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_SERVICEWISSEL_BEST_BLUSSER);

                // Disposal-cost handling needs a service order plus both a category and a kind on
                // the object.
                var showAfvoerkosten = this.CurrentKeuringsResultaat.ServiceOrderId.HasValue &&
                    this.mCurrentKeuringsobject?.Categorieid != null && this.mCurrentKeuringsobject?.Soortid != null;

                // "is true" makes a missing or non-boolean setting count as false.
                var defaultConfirm = DataService.PDAInstellingenGebruikerDevice.GetValueOrDefault(Constantes.SettingPropertyName.DefaultConfirmActionInOk) is true;
                var displayConfirmForAfvoerkosten = DataService.PDAInstellingenGebruikerDevice.GetValueOrDefault(Constantes.SettingPropertyName.DisplayConfirmDialogInOkServiceorder) is true;
                var showBomItems = DataService.PDAInstellingenGebruikerDevice.GetValueOrDefault(Constantes.SettingPropertyName.ShowBOMItemsOnWrongInspectionAfterConfirm) is true;
                var visibilityAfvoerkosten = DataService.PDAInstellingenGebruikerDevice.GetValueOrDefault(Constantes.SettingPropertyName.VisibilityAfvoerkosten) is true;

                // Short-circuit evaluation shows the dialog only when the earlier conditions hold.
                // A yes sets the flag, opens the articles and keeps the screen open, so the
                // question is never asked again on this view model. A no leaves the flag unset, so
                // the question returns on the next attempt.
                if (geselecteerteActievereist && !this.mAfvoerkostenVraagIsGesteld &&
                    defaultConfirm && await UserDialogs.ConfirmAsync(AppResources.DisposeCostsCalculated))
                {
                    this.mAfvoerkostenVraagIsGesteld = true;
                    await this.OpenArticles(false, false);
                    return false;
                }

                // With status 20 and disposal costs applicable, the default replaced part is
                // deleted. The user is asked first only when the display-confirm setting is on;
                // otherwise it is deleted without a dialog.
                if (this.CurrentKeuringsResultaat.StatusId == 20 &&
                    (!displayConfirmForAfvoerkosten || await this.UserDialogs.ConfirmAsync(AppResources.RemoveStandardReplacedArticles)) &&
                    showAfvoerkosten)
                {
                    await this.mInspectionResultService.DeleteDefaultReplacedPartAsync(this.CurrentKeuringsResultaat.KeuringsResultaatId, this.CurrentKeuringsResultaat.ServiceOrderId, this.mCurrentKeuringsobject?.Categorieid, this.mCurrentKeuringsobject?.Soortid);
                }

                // Adds parts only when an existing result that was stored as failed is now changed
                // to status 10 on inspection type 1. For the TorvirixBE customization, it also
                // requires the result hash to differ from a hash over the current replaced-parts
                // cart. For an executed proposal, the ConfigFile setting can suppress this, and a
                // missing value counts as true.
                if (!this.mIsNewInspection && this.mStatusWasAfgekeurd == Constantes.KEURINGSRESULTAAT_STATUS_FOUT &&
                    this.CurrentKeuringsResultaat.StatusId == 10 &&
                    this.CurrentKeuringsResultaat.KeuringsTypeId == 1 &&
                    (CustomizationsService.IsTorvirixBE ? !this.CurrentKeuringsResultaat.ChangeHash.Equals(this.CurrentKeuringsResultaat.CreateHash(this.VervangenShoppingCartViewModel.ShoppingCart.ToArray())) : true)
                    && (this.mIsExecuteProposal ? this.ConfigFile.AddBOMItemsOnExecuteProposal.GetValueOrDefault(true) : true))
                {
                    // The BOM setting takes precedence: only one of the two branches adds items. A
                    // missing default warehouse is passed as Guid.Empty in the second branch.
                    if (showBomItems)
                    {
                        await mBomListActionService.AddListActionsAsync(this.CurrentKeuringsResultaat, new List<Guid>(), this.mCurrentKeuringsobject, this.CurrentServiceman.StandaardMagazijnid, false, this.CurrentServiceman.MedewerkerId);
                    }
                    else if (showAfvoerkosten)
                    {
                        await this.mInspectionResultService.AddDefaultReplacedPartsAsync(this.CurrentServiceman.MedewerkerId, this.CurrentServiceman.StandaardMagazijnid ?? Guid.Empty, this.CurrentKeuringsResultaat.KeuringsResultaatId, this.CurrentKeuringsResultaat.ServiceOrderId, this.mCurrentKeuringsobject.Categorieid, this.mCurrentKeuringsobject.Soortid);
                    }
                }

                // ReparatieStatusId becomes 2 for the four follow-up constants listed, and 1 for
                // any other value, including no follow-up at all.
                if (this.StateManager.CurrentKeuringsObject.HasValue)
                {
                    if (this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_REPARATIE ||
                        this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_REVISIE ||
                        this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_MOETNOGVERVANGENWORDEN ||
                        this.CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_ONDERHOUD)
                    {
                        this.mCurrentKeuringsobject.ReparatieStatusId = 2;
                    }
                    else
                    {
                        this.mCurrentKeuringsobject.ReparatieStatusId = 1;
                    }
                }

                // This uses the same execute-proposal gate as above, but it runs whatever the
                // status, whenever the BOM setting is on.
                if ((this.mIsExecuteProposal ? this.ConfigFile.AddBOMItemsOnExecuteProposal.GetValueOrDefault(true) : true) && showBomItems)
                {
                    await this.AddBomListActionItems();
                }

                // Replaced parts are read back after the deletions and additions above, so the
                // popup shows what is stored.
                var results = await this.mInspectionResultService.GetReplacedParts(this.CurrentKeuringsResultaat.KeuringsResultaatId);

                if (results.Any())
                {
                    // A temporary cart displays the parts. IoC.BuildUp fills its dependencies,
                    // ConductWith attaches it to this screen, and the finally block disposes it.
                    var shoppingCart = new ShoppingCartViewModel(this.mPriceAgreementService, this.mPdaSettingsService, this.mArticleService, mCustomizationsService, mKeuzelijstDataService);
                    try
                    {
                        IoC.BuildUp(shoppingCart);
                        shoppingCart.ConductWith(this);
                        shoppingCart.ShoppingCart.AddRange(results);
                        // Opening the article form sets OverrideClose, so the next close attempt
                        // from that flow skips validation. mActionArticleFormOpened limits this
                        // branch to once.
                        if (visibilityAfvoerkosten && !mActionArticleFormOpened &&
                            shoppingCart?.ShoppingCart?.Count == 0 &&
                            this.CheckIfActiesExists() &&
                            await this.UserDialogs.ConfirmAsync(AppResources.ActionsRegisteredOpenArticles))
                        {
                            mActionArticleFormOpened = true;
                            OverrideClose = true;
                            await this.OpenArticles(false, false);
                            return false;
                        }

                        // A null KeuringDirectOKAltijdTonen counts as not true. The loading
                        // indicator is hidden first so the popup can be seen. If the popup returns
                        // false, the result is saved but the screen stays open.
                        if (this.ConfigFile.KeuringDirectOKAltijdTonen != true && shoppingCart?.ShoppingCart?.Count > 0)
                        {
                            UserDialogs.HideLoading();
                            if (!await this.OpenArticlesPopup(shoppingCart))
                            {
                                // Save results if user didn't check/uncheck articles
                                await this.SaveBevindingAsync();
                                shoppingCart?.Dispose();
                                return false;
                            }
                        }
                    }
                    finally
                    {
                        shoppingCart?.Dispose();
                    }
                }

                // On the normal path the result is saved, the state's current result is cleared so
                // the next screen does not reuse it, and the screen closes.
                await this.SaveBevindingAsync();
                GC.Collect();
                this.StateManager.CurrentKeuringsResultaat = null;
                return true;
            }
            catch (Exception e)
            {
                // An exception is only logged. Control then falls through to the final return
                // false.
                this.Logger.WriteError(e, nameof(CanCloseAsync));
            }
            finally
            {
                // This runs after every return in the try block, so the indicator from the saving
                // step is always dismissed.
                this.UserDialogs.HideLoading();
            }

            // Reached only after an exception has been logged: the screen stays open, so a
            // failure while checking or saving loses no entered data.
            return false;
        }
        #endregion
    }
}
