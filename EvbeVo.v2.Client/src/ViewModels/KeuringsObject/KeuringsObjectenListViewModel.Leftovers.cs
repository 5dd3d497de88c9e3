/*
 * Builds list items for inspection objects and shows a popup for editing the current relation's
 * annotation mappings. The list item gets its constructor inputs from the inspection-object
 * service and is then initialized with its child objects, each turned into a list item. The popup
 * method wraps a data-grid model in a popup view model, pushes the page and waits until it
 * disappears before disposing both models. While the popup is open, every change reloads the
 * annotation suggestions for the typed text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Shared.LayoutAnnotation;
using static EvbeVo.v2.Shared.Common.Constantes;
using System.Net.Http;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.Data.Extensions;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        // Generate new listItem without id for unsafed Keuringsobject
        public async Task<KeuringsObjectListItem> GenerateNewInspectionObjectListItem(
            Domain.Entities.KeuringsObject inspectionObject)
        {
            // Both service lookups run before construction because the constructor takes their
            // results.
            var showObjectAmount = await mInspectionObjectService.ShowAmountOfObject();

            var subObjectCategories = await mInspectionObjectService.GetSubObjectCategories();

            var newInspectionObjectListItem = new KeuringsObjectListItem(inspectionObject,
                mCurrentServiceorder.ServiceOrderId,
                mInspectionObjectService, mInspectionResultService, subObjectCategories,
                showObjectAmount);
            // Children are the stored objects whose Parentid equals this object's id, each mapped
            // through GenerateListItem.
            var inspectionObjectListItems = (await mInspectionObjectService.GetAllAsync(i =>
                i.Parentid == inspectionObject.KeuringsObjectId)).Select(i =>
                GenerateListItem(i)).ToList();

            // Results, repair statuses and choice lists start empty; only the child items carry
            // data.
            newInspectionObjectListItem.Initialize(new List<KeuringsResultaat>(),
                new List<ReparatieStatus>(),
                new List<Keuzelijst>(), inspectionObjectListItems);

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
            });

            return newInspectionObjectListItem;
        }
        
        /// <summary>
        /// Grid and popup view models live only for the using blocks, so they stay alive until the
        /// popup closes.
        /// </summary>
        public async Task UpdateAnnotationMap()
        {
            // Only mappings of the current relation feed the dropdown.
            var annotationmaps =
                await mAnnotationMapService.GetAllAsync(x =>
                    x.RelatieId == StateManager.CurrentRelatie);
            var actvi = new AnnotationMapPopupModel();
            // The Description dropdown options are filtered once, here, by the annotation text
            // present at creation, and are not rebuilt on later changes.
            using (var dataGridViewModel = new DataGridViewModel<AnnotationMapPopupModel>(actvi)
            {
                UpdateEditor = (s, u) => { },
                SourceProvider = new ItemSourceProvider()
                {
                    Sources = new Dictionary<string, List<string>>()
                    {
                        {"Description", annotationmaps.Where(x => x.Description.Contains(actvi.Annotation)).Select(x => x.Description).ToList() }
                    }
                },
                EditorMappings = new Dictionary<string, string>()
                {
                    {nameof(AnnotationMapPopupModel.Description), "DropDown" },
                }
            })
            {
                // The grid's Updated event and the model's own PropertyChanged both run the same
                // reload handler.
                dataGridViewModel.Updated += OnAnnotationChanged;
                actvi.PropertyChanged += OnAnnotationChanged;

                using (var popupVm = new PopupPageViewModel(dataGridViewModel)
                {
                    OkButtonCommand = new AsyncCommand(UpdateAnnotationMapAnnotations, null, Logger),
                })
                {
                    var popupPage = Navigator.GetPageForViewModel(popupVm) as Rg.Plugins.Popup.Pages.PopupPage;
                    // The task completes when the page disappears, so the await below blocks until
                    // the popup closes; TrySetResult ignores any repeat Disappearing.
                    var popupClosed = new TaskCompletionSource<bool>();
                    popupPage.Disappearing += (s, e) => popupClosed.TrySetResult(true);
                    await PopupNavigation.PushAsync(popupPage, true);
                    await popupClosed.Task;
                }
            }

            async void OnAnnotationChanged(object sender, PropertyChangedEventArgs args)
            {
                // The filter lambda reads actvi.Annotation when the query runs, so each reload
                // uses the latest text.
                var filter = new GenericFilterExpression<AnnotationMaps> { Expression = m => m.Description.Contains(actvi.Annotation) };
                actvi.Annotations = await mAnnotationMapService.GetAnnotationsAsync(filter);
            }
        }
    }
}
