using System;
using Syncfusion.XForms.DataForm;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// The data form's "Time" editor (DataGridView registers it): a 24-hour time picker showing the
    /// item's TimeSpan, or the time of a DateTime, and writing the picked time back.
    /// </summary>
    public class CustomTimePicker : DataFormEditor<TimePicker>
    {
        public CustomTimePicker(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override TimePicker OnCreateEditorView() => new TimePicker { Format = "HH:mm" };

        protected override void OnInitializeEditor(DataFormItem dataFormItem, TimePicker view)
        {
            if (dataFormItem.Value is TimeSpan time)
                view.Time = time;
            else if (dataFormItem.Value is DateTime dateTime)
                view.Time = dateTime.TimeOfDay;
        }

        protected override void OnWireEvents(DataFormItem dataFormItem, TimePicker view)
        {
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(TimePicker.Time))
                    return;
                // A DateTime keeps its date and takes the picked time.
                if (dataFormItem.Value is DateTime dateTime)
                    dataFormItem.Value = dateTime.Date + view.Time;
                else
                    dataFormItem.Value = view.Time;
            };
        }
    }
}
