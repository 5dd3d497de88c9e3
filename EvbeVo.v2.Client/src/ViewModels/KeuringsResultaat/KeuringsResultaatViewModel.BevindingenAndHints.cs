/*
 * Loads the current inspection result's findings into an observable list in steps, and builds an
 * action sheet of remark hints for the current inspection object. LoadBevindingen fetches only
 * rows updated after the newest one already listed, drops any listed item with the same finding
 * id, and queues each new item onto the main thread before raising a change notification.
 * FetchHintsAsync fills the sheet from a lookup table filtered by category and soort, and each
 * option appends its text to Opmerkingen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {  
        /// <summary>
        /// Does nothing unless both CurrentKeuringsResultaat and the state manager's current
        /// inspection object are set. It can be called again to merge in later updates without
        /// clearing the list.
        /// </summary>
        public async Task LoadBevindingen()
        {
            if (CurrentKeuringsResultaat != null && StateManager.CurrentKeuringsObject != null)
            {
                // If there are no bevindingen, make sure it has a default state
                if (Bevindingen == null)
                    Bevindingen = new ObservableCollection<BevindingListItem>();

                // Retrieve the time of the last bevinding to retrieve only bevindingen sinc the last one. 
                // This way we update the already loaded list and not replacing it so the view will remember scroll position
                var fromTimestamp = Bevindingen.OrderBy(x => x?.Bevinding?.UpdatedAt).LastOrDefault()?.Bevinding?.UpdatedAt;
                
                // The base filter limits rows to the current inspection result.
                Expression<Func<KeuringsResultaatBevindingen, bool>> filter = c => c.KeuringsResultaatId == CurrentKeuringsResultaat.KeuringsResultaatId;
                
                // On the first load the list is empty, so fromTimestamp is null and every row for
                // the result is fetched. If the newest listed item was updated at 10:00, only rows
                // with UpdatedAt after 10:00 are fetched next time. Nulls sort first, so
                // LastOrDefault picks the latest non-null time.
                if (fromTimestamp.HasValue)
                    filter = filter.AndAll(
                        c => c.UpdatedAt > fromTimestamp);
                
                // Despite the name, these are whole link rows, passed on to BevindingListItem.
                var bevindingIds = await DataService.GetList(filter);  

                foreach (var keuringsResultaatBevindingen in bevindingIds)
                {
                    // A failure for one finding is logged and the loop moves on to the next.
                    try
                    {
                        // The photo path is looked up per finding, falling back to Guid.Empty when
                        // no relatie is set.
                        var photo = await BusinessLogic.ModelFunctions.KeuringsObject.GetBevindingPhotoPath(mFileHelper, StateManager.CurrentRelatie ?? Guid.Empty,
                                        keuringsResultaatBevindingen.BevindingId);

                        // If there's already a Bevinding with this id, remove it
                        if (Bevindingen.Any(x => x?.Bevinding?.BevindingId == keuringsResultaatBevindingen.BevindingId))
                            Bevindingen.Remove(d => d.Bevinding.BevindingId == keuringsResultaatBevindingen?.BevindingId);

                        // The add is queued rather than run inline, so the list may still be
                        // filling after the loop ends.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Add the Bevinding 
                            Bevindingen.Add(new BevindingListItem(keuringsResultaatBevindingen, photo));
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex);
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged(nameof(Bevindingen));
                });
            }
        }

        /// <summary>
        /// The sheet is rebuilt on every call, and its cancel command does nothing.
        /// </summary>
        private async Task FetchHintsAsync()
        {
            mHintActionSheet = new TALNOFENActionSheetConfig() {OnCancel = new Command(() => { return; }), Options = new List<CustomActionSheetOption>()};

            if (mCurrentKeuringsobject?.Categorieid != null)
            {
                // Matches hints for this category with the same soort or no soort, plus generic
                // hints with neither category nor soort.
                var hints = await DataService.GetList<StamtabelKeuringsResultaatWerkzaamheden>(q =>
                    (q.CategorieId == mCurrentKeuringsobject.Categorieid &&
                    (q.SoortId == mCurrentKeuringsobject.Soortid || q.SoortId == null)) ||
                    (q.CategorieId == null && q.SoortId == null));

                // Sorts by the text shown, using the third-language description when enabled and
                // present, else Omschrijving.
                foreach (var hint in hints.OrderBy(c => Globals.UseThirdLanguage ? c.ThirdLanguageDescription ?? c.Omschrijving : c.Omschrijving))
                {
                    // Each option appends its shown text plus a CRLF line break to Opmerkingen.
                    mHintActionSheet.Options.Add(
                        new CustomActionSheetOption(Globals.UseThirdLanguage ? hint.ThirdLanguageDescription ?? hint.Omschrijving : hint.Omschrijving,
                                new Command(() =>
                                    Opmerkingen += $"{(Globals.UseThirdLanguage ? hint.ThirdLanguageDescription ?? hint.Omschrijving : hint.Omschrijving)}\r\n"),
                            "fas-plus"));
                }

                // HintsVisible is only ever set to true here, never reset.
                if (hints.Count > 0)
                    HintsVisible = true;
            }
        }

    }
}
