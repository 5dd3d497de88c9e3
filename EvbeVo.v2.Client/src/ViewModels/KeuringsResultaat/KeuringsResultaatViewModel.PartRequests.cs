/*
 * Loads the parts requests for the current inspection object, or for a previously chosen one, and
 * turns them into history rows with an article description and quantity. The rows are grouped by
 * date, with the newest group first, and replace the contents of PreviousAdviesItemSource. A
 * loading indicator stays up while this runs and is hidden in every case. Any exception is logged
 * rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Caliburn.Micro;
using DynamicData;
using NodaTime;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syncfusion.SfListView.XForms;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using static EvbeVo.v2.Shared.Common.Constantes;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        private async Task ConvertPartRequestToVervangen(bool isAdvice)
        {
            UserDialogs.ShowLoading(AppResources.LOADING);
            try
            {
                var idToCheck = StateManager.CurrentKeuringsObject;
                // When a previous object id is set, its requests are shown instead of those of the
                // current inspection object.
                if (PreviousObjectId != null)
                {
                    idToCheck = (Guid)PreviousObjectId;
                }
                List<PartsRequest> parts;
                // For advice, requests from the current service order are left out, so only
                // requests from other service orders appear.
                if (isAdvice)
                {
                    parts = await DataService.GetList<PartsRequest>(x =>
                        x.KoId == idToCheck &&
                        x.SoId != StateManager.CurrentServiceOrder);
                }
                else
                {
                    parts = await DataService.GetList<PartsRequest>(x => x.KoId == idToCheck);
                }

                var partRequestList = new List<PartRequestHistoryObject>();
                foreach (var part in parts)
                {
                    // Articles are fetched one at a time, and a missing article shows a
                    // placeholder label instead of failing.
                    var artikelen = await DataService.Get<StamtabelArtikelen>(part.ArtikelId);
                    var description = artikelen?.Omschrijving ?? AppResources.LabelArticleDoesNotExist;
                    // A missing quantity stays null rather than becoming "0".
                    PartRequestHistoryObject item = (part.Datum.ToShortDateString(),
                        part.ArtNummer,
                        description, 
                        part.ArtAantal.HasValue? part.ArtAantal.GetValueOrDefault().ToString() : null,
                        part.ArtikelId);
                    partRequestList.Add(item);
                }

                PreviousAdviesItemSource.Clear();
                // Sorting parses the date text back into a date. A key that cannot be parsed gets
                // MinValue and goes last, so "12-05-2023" comes before "03-01-2022", and both come
                // before an empty key.
                PreviousAdviesItemSource.AddRange(partRequestList.GroupBy(c => c.KeuringsResultaatDatum,
                        (key, items) => new GroupedListViewItems<PartRequestHistoryObject>(key, items))
                    .OrderByDescending(c => DateTime.TryParse(c.Key, out var rslt) ? rslt : DateTime.MinValue));
            }
            catch (Exception e)
            {
                Logger.WriteError(e, "ConvertPartRequestToVervangen");
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }
    }
}
