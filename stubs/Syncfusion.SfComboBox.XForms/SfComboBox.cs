// Stand-in for Syncfusion.SfComboBox.XForms: a Forms picker over DataSource, showing each item's
// DisplayMemberPath value and holding the chosen item as SelectedItem.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : Picker
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null,
                propertyChanged: (b, o, n) => ((SfComboBox)b).ItemsSource = ToList((IEnumerable)n));

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), null,
                propertyChanged: (b, o, n) => ((SfComboBox)b).ItemDisplayBinding = string.IsNullOrEmpty((string)n) ? null : new Binding((string)n));

        /// <summary>
        /// In this stub AllowFiltering, IsEditableMode, MaximumDropDownHeight and ShowClearButton
        /// are only stored. The view stays a fixed picker with no text box, filtering or clear
        /// button. Syncfusion's combo box lets the user type and filter in editable mode and can
        /// show a clear button.
        /// </summary>
        public static readonly BindableProperty AllowFilteringProperty =
            BindableProperty.Create(nameof(AllowFiltering), typeof(bool), typeof(SfComboBox), false);

        public static readonly BindableProperty IsEditableModeProperty =
            BindableProperty.Create(nameof(IsEditableMode), typeof(bool), typeof(SfComboBox), false);

        public static readonly BindableProperty MaximumDropDownHeightProperty =
            BindableProperty.Create(nameof(MaximumDropDownHeight), typeof(double), typeof(SfComboBox), 400d);

        public static readonly BindableProperty ShowClearButtonProperty =
            BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(SfComboBox), true);

        private static IList ToList(IEnumerable items)
        {
            if (items == null || items is IList)
                return (IList)items;
            var list = new ArrayList();
            foreach (var item in items)
                list.Add(item);
            return list;
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public bool AllowFiltering
        {
            get => (bool)GetValue(AllowFilteringProperty);
            set => SetValue(AllowFilteringProperty, value);
        }

        public bool IsEditableMode
        {
            get => (bool)GetValue(IsEditableModeProperty);
            set => SetValue(IsEditableModeProperty, value);
        }

        public double MaximumDropDownHeight
        {
            get => (double)GetValue(MaximumDropDownHeightProperty);
            set => SetValue(MaximumDropDownHeightProperty, value);
        }

        public bool ShowClearButton
        {
            get => (bool)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }
    }
}
