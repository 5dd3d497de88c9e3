/*
 * When the binding context becomes a checklist item view model flagged as entry or formula, this
 * view-behind moves keyboard focus to the matching input field after a short delay on the main
 * thread.
 */
using System;
using System.Threading.Tasks;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuringsResultaatChecklistItemView : ContentView
    {
        public KeuringsResultaatChecklistItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each binding context change; a null or differently typed context leaves focus
        /// unchanged.
        /// </summary>
        private async void BindableObject_OnBindingContextChanged(object sender, EventArgs e)
        {
            var viewModel = BindingContext as KeuringsResultaatChecklistItemViewModel;

            if (viewModel == null)
                return;

            Entry targetEntry = null;

            // IsEntry is checked first, so an item with both flags set focuses EntryInput.
            if (viewModel.IsEntry)
            {
                targetEntry = EntryInput;
            }
            else if (viewModel.IsFormula)
            {
                targetEntry = FormulaInput;
            }

            if (targetEntry != null)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // The wait sits inside the main-thread callback, so the focus call that
                    // follows still runs on the main thread.
                    await Task.Delay(300);
                    targetEntry.Focus();
                });
            }
        }

    }
}
