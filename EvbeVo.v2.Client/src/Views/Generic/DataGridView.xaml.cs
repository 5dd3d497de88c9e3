/*
 * Connects the page's data form to whatever view model is its binding context, reaching that
 * model's members only at runtime through dynamic. When the context changes, the model gets a
 * callback it can call to update a named editor, and the form takes the model's source provider
 * and editor mappings, adds a time editor, then lays itself out. Item-generation events are passed
 * on to the model.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Generic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataGridView
    {
        public DataGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A context without UpdateEditor, SourceProvider or EditorMappings fails at runtime
        /// binding.
        /// </summary>
        private void DataGridView_OnBindingContextChanged(object sender, EventArgs e)
        {
            ((dynamic)this.BindingContext).UpdateEditor =
                new Action<string, bool>((srr, RL) =>
                {
                    // Errors from the model's calls are logged here rather than thrown back to it.
                    try
                    {
                        DataForm.UpdateEditor(srr);
                        if (RL)
                        {
                            DataForm.RefreshLayout(false);
                        }
                    }
                    catch (Exception ee)
                    {
                        IoC.Get<BusinessLogic.Interfaces.IAPKLogger>().WriteError(ee);
                    }
                });

            DataForm.SourceProvider = ((dynamic)this.BindingContext).SourceProvider;

            foreach (KeyValuePair<string, string> er in ((dynamic)this.BindingContext).EditorMappings)
            {
                DataForm.RegisterEditor(er.Key, er.Value);
            }

            // Registered after the model's mappings, so the form ends up with the "Time" editor.
            DataForm.RegisterEditor("Time", new Controls.CustomTimePicker(DataForm));

            // Runs only after every editor is registered.
            DataForm.RefreshLayout(true);
        }

        private void DataForm_AutoGeneratingDataFormItem(object sender,
            Syncfusion.XForms.DataForm.AutoGeneratingDataFormItemEventArgs e)
        {
            dynamic bi = BindingContext;
            // The null-conditional call skips forwarding when there is no binding context.
            bi?.DataForm_AutoGeneratingDataFormItem(sender, e);
        }
    }
}
