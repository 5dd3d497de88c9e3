/*
 * Takes a scanned barcode string and writes it into the field of the current inspection object
 * that CurrentTextBox marks as the scan target. The value can first be narrowed by a configured
 * regular expression. It is then stored as the serial number, resolved through the article service
 * into four characteristic selections, or stored as the object number after a duplicate check.
 * Afterwards a toast confirms the value, validation is queued on the UI thread and the view is
 * notified that the object changed.
 */
using EvbeVo.v2.Client.Domain;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Conductors;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro.Xamarin.Forms;
using Microsoft.EntityFrameworkCore;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using ZXing.Client.Result;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using System.Text.RegularExpressions;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
    {
        /// <summary>
        /// Handles barcode scan result
        /// </summary>
        /// <param name="result">result of the scan</param>
        private async void OnScanResult(string? result)
        {
            // A null result returns silently, and this check sits outside the try block. A blank
            // or whitespace result instead shows a "not found" toast.
            if (result == null)
            {
                return;
            }

            try
            {
                if (string.IsNullOrWhiteSpace(result))
                {
                    _disposable.Add(UserDialogs.Toast(AppResources.KeuringsObjectViewModel_Barcode_value_not_found_));
                    return;
                }

                // When a pattern is configured, its first capture group replaces the scanned value
                // only on a successful match. For example, with a pattern like "^X(\d+)$", the
                // input "X123" becomes "123". With no match, the untrimmed original is kept.
                if (!string.IsNullOrWhiteSpace(ConfigFile.BarcodeRegex))
                {
                    try
                    {
                        // A pattern that fails to parse throws here, and the empty catch leaves
                        // the raw scan value in use.
                        Regex regex = new(ConfigFile.BarcodeRegex);
                        var matchresult = regex.Match(result.Trim());

                        if (matchresult.Success)
                        {
                            result = matchresult.Groups[1].Value;
                        }
                    }
                    catch(Exception)
                    {} // No valid regex expression
                }

                // Any other selection value falls through with no field assigned, but the
                // confirmation toast below still runs.
                switch (CurrentTextBox)
                {
                    case CurrentTextBoxSelected.Serialnumber:

                        // Serienummer
                        CurrentKeuringsObject.Serienummer = result;

                        break;
                    case CurrentTextBoxSelected.TypeOmschrijving:
                        {
                            // The scanned value is treated as an article number and resolved to
                            // category, kind, brand and type ids.
                            var characteristic = await mArticleService.GetCharacteristicsForArticleNumber(result);

                            if (characteristic != null)
                            {
                                var customList = await mStamtabelKeuringsObjectKenmerkService.GetAllAsync(x => x.KenmerkId == characteristic.CategorieId || x.KenmerkId == characteristic.SoortId || x.KenmerkId == characteristic.Merk || x.KenmerkId == characteristic.Type);

                                // The fields are only filled when exactly four records come back,
                                // one per id. If two of the ids are equal or one is unknown, fewer
                                // records return and nothing changes.
                                if (customList.Count == 4)
                                {
                                    SelectedType = customList.FirstOrDefault(k => k.KenmerkId == characteristic.Type);

                                    SelectedMerk = customList.FirstOrDefault(k => k.KenmerkId == characteristic.Merk);

                                    SelectedSoort = customList.FirstOrDefault(k => k.KenmerkId == characteristic.SoortId);

                                    SelectedCategorie = customList.FirstOrDefault(k => k.KenmerkId == characteristic.CategorieId);

                                    CurrentKeuringsObject.Categorieid = SelectedCategorie.KenmerkId;
                                    CurrentKeuringsObject.Soortid = SelectedSoort.KenmerkId;
                                    CurrentKeuringsObject.Merkid = SelectedMerk.KenmerkId;
                                    CurrentKeuringsObject.Typeid = SelectedType.KenmerkId;
                                }
                            }
                        }
                        break;
                    case CurrentTextBoxSelected.Objectnumber:

                        // This duplicate check runs only for the IsTorvirixBE customization and
                        // ignores the current object itself. The alert only warns: the number is
                        // still assigned on the next line.
                        if (CustomizationsService.IsTorvirixBE && await mInspectionObjectService.AnyAsync(q => q.Nummmer == result && q.KeuringsObjectId != CurrentKeuringsObject.KeuringsObjectId))
                        {
                            UserDialogs.Alert($"{AppResources.NumberLabel} {AppResources.KeuringsObjectKenmerkenConductorViewModel__Bestaat_al?.ToLower()}");
                        }

                        CurrentKeuringsObject.Nummmer = result;
                        break;
                }

                // The type field gets a "details updated" toast, and every other target gets
                // "value assigned".
                if (CurrentTextBox == CurrentTextBoxSelected.TypeOmschrijving)
                {
                    _disposable.Add(UserDialogs.Toast($"{AppResources.PropertyDetailsLabel} {AppResources.Update.ToLower()}: {result}"));
                }
                else
                {
                    _disposable.Add(UserDialogs.Toast($"{AppResources.KeuringsObjectViewModel_Barcode_value_asigned_} {result}"));
                }

                // Validation is dispatched to the main thread because this method can resume on
                // another thread after the awaits.
                Device.BeginInvokeOnMainThread(() => {
                    Validate();
                });

                NotifyOfPropertyChange(() => CurrentKeuringsObject);
            }
            catch (Exception ex)
            {
                // The method is async void, so exceptions from the services or property setters
                // are logged here instead of reaching a caller.
                Logger.WriteError(ex, memberName: "OnScanResult");
            }
        }
    }
}
