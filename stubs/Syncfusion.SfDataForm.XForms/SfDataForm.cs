// Stand-in for Syncfusion.SfDataForm.XForms: a form that shows one row (label and editor) per public
// property of its DataObject and writes edits straight back. The property's attributes decide the
// row: Display (AutoGenerateField, Name, Prompt), Editable/ReadOnly, DataType, DisplayOptions. The
// editor is found by name: a mapping from RegisterEditor(property, editor), else from the DataType
// or the property type; RegisterEditor(name, editor) adds or replaces an editor under that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Syncfusion.SfDataForm.XForms;
using Xamarin.Forms;

namespace Syncfusion.XForms.DataForm
{
    public enum CommitMode
    {
        LostFocus,
        PropertyChanged,
        Explicit
    }

    public class SfDataForm : ContentView
    {
        public static readonly BindableProperty DataObjectProperty =
            BindableProperty.Create(nameof(DataObject), typeof(object), typeof(SfDataForm), null, propertyChanged: (b, o, n) => ((SfDataForm)b).OnDataObjectChanged(o, n));

        public static readonly BindableProperty CommitModeProperty =
            BindableProperty.Create(nameof(CommitMode), typeof(CommitMode), typeof(SfDataForm), CommitMode.LostFocus);

        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(SfDataForm), false, propertyChanged: (b, o, n) => ((SfDataForm)b).RefreshLayout(false));

        public static readonly BindableProperty LabelWidthProperty =
            BindableProperty.Create(nameof(LabelWidth), typeof(double), typeof(SfDataForm), 1d);

        public static readonly BindableProperty EditorWidthProperty =
            BindableProperty.Create(nameof(EditorWidth), typeof(double), typeof(SfDataForm), 1d);

        private readonly StackLayout mRows = new StackLayout();
        private readonly Dictionary<string, DataFormEditor> mEditors = new Dictionary<string, DataFormEditor>();
        private readonly Dictionary<string, string> mEditorMappings = new Dictionary<string, string>();
        private readonly Dictionary<string, View> mRowViews = new Dictionary<string, View>();
        private List<DataFormItem> mItems = new List<DataFormItem>();

        public SfDataForm()
        {
            mEditors[DataFormEditorNames.Text] = new EntryEditor(this, Keyboard.Default);
            mEditors[DataFormEditorNames.Numeric] = new EntryEditor(this, Keyboard.Numeric);
            mEditors[DataFormEditorNames.MultilineText] = new MultilineTextEditor(this);
            mEditors[DataFormEditorNames.Date] = new DateEditor(this);
            mEditors[DataFormEditorNames.Time] = new TimeEditor(this);
            mEditors[DataFormEditorNames.Bool] = new BoolEditor(this);
            mEditors[DataFormEditorNames.DropDown] = new DropDownEditor(this);
            Content = mRows;
        }

        public object DataObject
        {
            get => GetValue(DataObjectProperty);
            set => SetValue(DataObjectProperty, value);
        }

        public CommitMode CommitMode
        {
            get => (CommitMode)GetValue(CommitModeProperty);
            set => SetValue(CommitModeProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public double LabelWidth
        {
            get => (double)GetValue(LabelWidthProperty);
            set => SetValue(LabelWidthProperty, value);
        }

        public double EditorWidth
        {
            get => (double)GetValue(EditorWidthProperty);
            set => SetValue(EditorWidthProperty, value);
        }

        /// <summary>Gives the lists of the DropDown editors by property name.</summary>
        public SourceProvider SourceProvider { get; set; }

        public event EventHandler<AutoGeneratingDataFormItemEventArgs> AutoGeneratingDataFormItem;

        /// <summary>The property shows with the editor registered under editorName.</summary>
        public void RegisterEditor(string propertyName, string editorName)
        {
            mEditorMappings[propertyName] = editorName;
        }

        public void RegisterEditor(string editorName, DataFormEditor editor)
        {
            mEditors[editorName] = editor;
        }

        /// <summary>Builds the row of one property again from the DataObject's current value.</summary>
        public void UpdateEditor(string propertyName)
        {
            var item = mItems.FirstOrDefault(x => x.Name == propertyName);
            if (item == null || !mRowViews.TryGetValue(propertyName, out var oldRow))
                return;

            var index = mRows.Children.IndexOf(oldRow);
            var row = CreateRow(item);
            mRows.Children[index] = row;
            mRowViews[propertyName] = row;
        }

        /// <summary>The editors follow the object: a value the code changes shows in its row.</summary>
        private void OnDataObjectChanged(object oldObject, object newObject)
        {
            if (oldObject is INotifyPropertyChanged oldNotifier)
                oldNotifier.PropertyChanged -= OnDataObjectPropertyChanged;
            if (newObject is INotifyPropertyChanged newNotifier)
                newNotifier.PropertyChanged += OnDataObjectPropertyChanged;
            RefreshLayout(true);
        }

        private void OnDataObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateEditor(e.PropertyName);
        }

        /// <summary>Shows the rows again; with generateItems the items are generated anew from the DataObject's type.</summary>
        public void RefreshLayout(bool generateItems)
        {
            if (generateItems)
                mItems = GenerateItems();

            mRows.Children.Clear();
            mRowViews.Clear();
            foreach (var item in mItems)
            {
                var row = CreateRow(item);
                mRowViews[item.Name] = row;
                mRows.Children.Add(row);
            }
        }

        private List<DataFormItem> GenerateItems()
        {
            var items = new List<DataFormItem>();
            var dataObject = DataObject;
            if (dataObject == null)
                return items;

            // Validation attributes such as Required are never read in this stub, so every edit is
            // taken without a check or an error message; Syncfusion's data form validates against
            // those data annotations and shows their messages.
            foreach (var property in dataObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length != 0)
                    continue;

                var display = property.GetCustomAttribute<DisplayAttribute>();
                if (display?.GetAutoGenerateField() == false)
                    continue;

                var options = property.GetCustomAttribute<DisplayOptionsAttribute>();
                var item = new DataFormItem(this, property)
                {
                    LabelText = display?.Name ?? property.Name,
                    PlaceholderText = display?.Prompt,
                    Editor = EditorName(property),
                    ShowLabel = options?.ShowLabel ?? true,
                    RowSpan = options?.RowSpan ?? 1,
                    IsReadOnly = !property.CanWrite
                        || property.GetCustomAttribute<EditableAttribute>()?.AllowEdit == false
                        || property.GetCustomAttribute<ReadOnlyAttribute>()?.IsReadOnly == true
                };

                var args = new AutoGeneratingDataFormItemEventArgs(item);
                AutoGeneratingDataFormItem?.Invoke(this, args);
                if (!args.Cancel)
                    items.Add(item);
            }
            return items;
        }

        private string EditorName(PropertyInfo property)
        {
            if (mEditorMappings.TryGetValue(property.Name, out var mapped))
                return mapped;

            var dataType = property.GetCustomAttribute<DataTypeAttribute>();
            if (dataType != null)
            {
                switch (dataType.DataType)
                {
                    case DataType.Time: return DataFormEditorNames.Time;
                    case DataType.Date: return DataFormEditorNames.Date;
                    case DataType.MultilineText: return DataFormEditorNames.MultilineText;
                    case DataType.Currency: return DataFormEditorNames.Numeric;
                    case DataType.Custom: return mEditors.ContainsKey(dataType.CustomDataType) ? dataType.CustomDataType : DataFormEditorNames.Numeric;
                }
            }

            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(bool)) return DataFormEditorNames.Bool;
            if (type == typeof(DateTime)) return DataFormEditorNames.Date;
            if (type == typeof(TimeSpan)) return DataFormEditorNames.Time;
            if (type.IsEnum) return DataFormEditorNames.DropDown;
            if (type == typeof(int) || type == typeof(long) || type == typeof(double) || type == typeof(decimal) || type == typeof(float))
                return DataFormEditorNames.Numeric;
            return DataFormEditorNames.Text;
        }

        private View CreateRow(DataFormItem item)
        {
            if (!mEditors.TryGetValue(item.Editor ?? DataFormEditorNames.Text, out var editor))
                editor = mEditors[DataFormEditorNames.Text];

            var editorView = editor.CreateEditorView(item);
            editorView.IsEnabled = !(IsReadOnly || item.IsReadOnly);
            if (!item.ShowLabel)
                return editorView;

            var row = new Grid();
            // DataFormItem.RowSpan is never read when the row is laid out, so a property takes one
            // row whatever its DisplayOptions say; Syncfusion's data form lets an item span that
            // many rows.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(LabelWidth, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(EditorWidth, GridUnitType.Star) });
            row.Children.Add(new Label { Text = item.LabelText }, 0, 0);
            row.Children.Add(editorView, 1, 0);
            return row;
        }

        internal IList GetSource(string propertyName)
        {
            return SourceProvider?.GetSource(propertyName);
        }
    }

    /// <summary>One generated row: a property of the DataObject and how it shows.</summary>
    public class DataFormItem
    {
        private readonly SfDataForm mDataForm;
        private readonly PropertyInfo mProperty;

        public DataFormItem(SfDataForm dataForm, PropertyInfo property)
        {
            mDataForm = dataForm;
            mProperty = property;
        }

        public string Name => mProperty.Name;

        public Type PropertyType => mProperty.PropertyType;

        public string LabelText { get; set; }

        public string PlaceholderText { get; set; }

        public string Editor { get; set; }

        public bool ShowLabel { get; set; } = true;

        public int RowSpan { get; set; } = 1;

        public bool IsReadOnly { get; set; }

        /// <summary>The property's value on the form's DataObject; setting it commits the edit.</summary>
        public object Value
        {
            get => mDataForm.DataObject == null ? null : mProperty.GetValue(mDataForm.DataObject);
            set
            {
                if (mDataForm.DataObject != null && mProperty.CanWrite)
                    mProperty.SetValue(mDataForm.DataObject, value);
            }
        }

        public IList ItemsSource => mDataForm.GetSource(Name);
    }

    public class AutoGeneratingDataFormItemEventArgs : EventArgs
    {
        public AutoGeneratingDataFormItemEventArgs(DataFormItem dataFormItem)
        {
            DataFormItem = dataFormItem;
        }

        public DataFormItem DataFormItem { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>Gives the list a DropDown editor offers for a property.</summary>
    public abstract class SourceProvider
    {
        public virtual IList GetSource(string sourceName)
        {
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayOptionsAttribute : Attribute
    {
        public bool ShowLabel { get; set; } = true;

        public int RowSpan { get; set; } = 1;
    }
}
