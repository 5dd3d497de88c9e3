// Stand-in for Syncfusion.SfNumericTextBox.XForms: an entry that holds a number. Value (a double,
// or null when AllowNull) shows through FormatString while the box is not focused and as the plain
// number while typing; typed text that parses becomes the Value.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericTextBox), 0d, BindingMode.TwoWay,
                coerceValue: (b, v) => ToNumber(v, ((SfNumericTextBox)b).AllowNull),
                propertyChanged: (b, o, n) => ((SfNumericTextBox)b).ShowValue());

        public static readonly BindableProperty AllowNullProperty =
            BindableProperty.Create(nameof(AllowNull), typeof(bool), typeof(SfNumericTextBox), false);

        public static readonly BindableProperty FormatStringProperty =
            BindableProperty.Create(nameof(FormatString), typeof(string), typeof(SfNumericTextBox), "n", propertyChanged: (b, o, n) => ((SfNumericTextBox)b).ShowValue());

        private bool mShowingValue;
        private bool mTyping;

        public SfNumericTextBox()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += OnTextChanged;
            Focused += (s, e) => ShowValue();
            Unfocused += (s, e) => ShowValue();
            ShowValue();
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool AllowNull
        {
            get => (bool)GetValue(AllowNullProperty);
            set => SetValue(AllowNullProperty, value);
        }

        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        /// <summary>Selects the whole text, so typing replaces it.</summary>
        public void SelectAll()
        {
            CursorPosition = 0;
            SelectionLength = Text?.Length ?? 0;
        }

        internal static object ToNumber(object value, bool allowNull)
        {
            if (value == null || value is string text && string.IsNullOrWhiteSpace(text))
                return allowNull ? null : (object)0d;
            if (value is string s)
                return double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out var parsed) ? parsed : (allowNull ? null : (object)0d);
            return Convert.ToDouble(value, CultureInfo.CurrentCulture);
        }

        private void ShowValue()
        {
            // While the user types, the typed text stays as it is.
            if (mTyping)
                return;
            mShowingValue = true;
            Text = Value is double number
                ? (IsFocused ? number.ToString(CultureInfo.CurrentCulture) : number.ToString(FormatString, CultureInfo.CurrentCulture))
                : string.Empty;
            mShowingValue = false;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (mShowingValue)
                return;
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                if (AllowNull)
                    SetValue(ValueProperty, null);
                return;
            }
            // Parsing and formatting always use the current culture, because this stub has no
            // Culture property, unlike the library control, which lets a culture be set.
            if (double.TryParse(e.NewTextValue, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
            {
                mTyping = true;
                Value = number;
                mTyping = false;
            }
        }
    }
}
