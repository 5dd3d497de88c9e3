// Stand-in for Syncfusion.SfDataForm.XForms: the editors of the data form. Each makes a Forms view
// showing the item's value and writing changes back through DataFormItem.Value.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.DataForm
{
    public abstract class DataFormEditor
    {
        protected DataFormEditor(SfDataForm dataForm)
        {
            DataForm = dataForm;
        }

        public SfDataForm DataForm { get; }

        internal protected abstract View CreateEditorView(DataFormItem dataFormItem);
    }

    public abstract class DataFormEditor<T> : DataFormEditor where T : View
    {
        protected DataFormEditor(SfDataForm dataForm) : base(dataForm)
        {
        }

        internal protected sealed override View CreateEditorView(DataFormItem dataFormItem)
        {
            var view = OnCreateEditorView();
            OnInitializeEditor(dataFormItem, view);
            OnWireEvents(dataFormItem, view);
            return view;
        }

        protected abstract T OnCreateEditorView();

        /// <summary>Shows the item's current value in the view.</summary>
        protected virtual void OnInitializeEditor(DataFormItem dataFormItem, T view)
        {
        }

        /// <summary>Hooks the view's change events to commit into dataFormItem.Value.</summary>
        protected virtual void OnWireEvents(DataFormItem dataFormItem, T view)
        {
        }
    }

    internal class EntryEditor : DataFormEditor<Entry>
    {
        private readonly Keyboard mKeyboard;

        public EntryEditor(SfDataForm dataForm, Keyboard keyboard) : base(dataForm)
        {
            mKeyboard = keyboard;
        }

        protected override Entry OnCreateEditorView() => new Entry { Keyboard = mKeyboard };

        protected override void OnInitializeEditor(DataFormItem dataFormItem, Entry view)
        {
            view.Text = Convert.ToString(dataFormItem.Value, CultureInfo.CurrentCulture);
            view.Placeholder = dataFormItem.PlaceholderText;
        }

        protected override void OnWireEvents(DataFormItem dataFormItem, Entry view)
        {
            // This stub commits the value on every text change. Syncfusion's data form by default
            // commits when the editor loses focus, as set by its CommitMode.
            view.TextChanged += (s, e) => CommitText(dataFormItem, e.NewTextValue);
        }

        internal static void CommitText(DataFormItem dataFormItem, string text)
        {
            var type = Nullable.GetUnderlyingType(dataFormItem.PropertyType) ?? dataFormItem.PropertyType;
            if (type == typeof(string))
            {
                dataFormItem.Value = text;
                return;
            }
            if (string.IsNullOrEmpty(text))
            {
                if (Nullable.GetUnderlyingType(dataFormItem.PropertyType) != null)
                    dataFormItem.Value = null;
                return;
            }
            try
            {
                dataFormItem.Value = Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                // Not a number yet: the value stays as it was until the text parses.
            }
        }
    }

    internal class MultilineTextEditor : DataFormEditor<Editor>
    {
        public MultilineTextEditor(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override Editor OnCreateEditorView() => new Editor { AutoSize = EditorAutoSizeOption.TextChanges };

        protected override void OnInitializeEditor(DataFormItem dataFormItem, Editor view)
        {
            view.Text = Convert.ToString(dataFormItem.Value, CultureInfo.CurrentCulture);
            view.Placeholder = dataFormItem.PlaceholderText;
        }

        protected override void OnWireEvents(DataFormItem dataFormItem, Editor view)
        {
            view.TextChanged += (s, e) => EntryEditor.CommitText(dataFormItem, e.NewTextValue);
        }
    }

    internal class DateEditor : DataFormEditor<DatePicker>
    {
        public DateEditor(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override DatePicker OnCreateEditorView() => new DatePicker();

        protected override void OnInitializeEditor(DataFormItem dataFormItem, DatePicker view)
        {
            if (dataFormItem.Value is DateTime date)
                view.Date = date;
        }

        protected override void OnWireEvents(DataFormItem dataFormItem, DatePicker view)
        {
            view.DateSelected += (s, e) =>
            {
                // Only the date part changes; a time of day already in the value stays.
                var old = dataFormItem.Value as DateTime?;
                dataFormItem.Value = e.NewDate.Date + (old?.TimeOfDay ?? TimeSpan.Zero);
            };
        }
    }

    internal class TimeEditor : DataFormEditor<TimePicker>
    {
        public TimeEditor(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override TimePicker OnCreateEditorView() => new TimePicker();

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
                // A DateTime property keeps its date and takes the picked time.
                if (dataFormItem.Value is DateTime dateTime)
                    dataFormItem.Value = dateTime.Date + view.Time;
                else
                    dataFormItem.Value = view.Time;
            };
        }
    }

    internal class BoolEditor : DataFormEditor<Switch>
    {
        public BoolEditor(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override Switch OnCreateEditorView() => new Switch();

        protected override void OnInitializeEditor(DataFormItem dataFormItem, Switch view)
        {
            view.IsToggled = dataFormItem.Value as bool? ?? false;
        }

        protected override void OnWireEvents(DataFormItem dataFormItem, Switch view)
        {
            view.Toggled += (s, e) => dataFormItem.Value = e.Value;
        }
    }

    /// <summary>A picker over the SourceProvider's list for the property, or the values of an enum property.</summary>
    internal class DropDownEditor : DataFormEditor<Picker>
    {
        public DropDownEditor(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override Picker OnCreateEditorView() => new Picker();

        protected override void OnInitializeEditor(DataFormItem dataFormItem, Picker view)
        {
            var type = Nullable.GetUnderlyingType(dataFormItem.PropertyType) ?? dataFormItem.PropertyType;
            IList source = dataFormItem.ItemsSource ?? (type.IsEnum ? Enum.GetValues(type).Cast<object>().ToList() : null);
            view.ItemsSource = source;
            view.Title = dataFormItem.LabelText;
            if (source != null)
                view.SelectedIndex = source.IndexOf(dataFormItem.Value);
        }

        protected override void OnWireEvents(DataFormItem dataFormItem, Picker view)
        {
            view.SelectedIndexChanged += (s, e) =>
            {
                if (view.SelectedItem != null)
                    dataFormItem.Value = view.SelectedItem;
            };
        }
    }
}
