// Stand-in for Syncfusion.SfNumericUpDown.XForms: a number entry between Minimum and Maximum with a
// down and an up button (placed per SpinButtonAlignment). Value is a double (or null when
// AllowNull), rounded to MaximumDecimalDigits and kept within the bounds.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public enum SpinButtonAlignment
    {
        Right,
        Left,
        Both
    }

    public class UpDownButtonSettings : BindableObject
    {
        public static readonly BindableProperty ButtonHeightProperty =
            BindableProperty.Create(nameof(ButtonHeight), typeof(double), typeof(UpDownButtonSettings), -1d);

        public static readonly BindableProperty ButtonWidthProperty =
            BindableProperty.Create(nameof(ButtonWidth), typeof(double), typeof(UpDownButtonSettings), -1d);

        public double ButtonHeight
        {
            get => (double)GetValue(ButtonHeightProperty);
            set => SetValue(ButtonHeightProperty, value);
        }

        public double ButtonWidth
        {
            get => (double)GetValue(ButtonWidthProperty);
            set => SetValue(ButtonWidthProperty, value);
        }
    }

    public class SfNumericUpDown : ContentView
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay,
                coerceValue: (b, v) => ((SfNumericUpDown)b).Coerce(v),
                propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ShowValue());

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericUpDown), double.MinValue, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).CoerceValue(ValueProperty));

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericUpDown), double.MaxValue, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).CoerceValue(ValueProperty));

        public static readonly BindableProperty MaximumDecimalDigitsProperty =
            BindableProperty.Create(nameof(MaximumDecimalDigits), typeof(int), typeof(SfNumericUpDown), 2, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).CoerceValue(ValueProperty));

        public static readonly BindableProperty AllowNullProperty =
            BindableProperty.Create(nameof(AllowNull), typeof(bool), typeof(SfNumericUpDown), false);

        public static readonly BindableProperty EnableGroupSeparatorProperty =
            BindableProperty.Create(nameof(EnableGroupSeparator), typeof(bool), typeof(SfNumericUpDown), false, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ShowValue());

        public static readonly BindableProperty SpinButtonAlignmentProperty =
            BindableProperty.Create(nameof(SpinButtonAlignment), typeof(SpinButtonAlignment), typeof(SfNumericUpDown), SpinButtonAlignment.Right, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).Arrange());

        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(SfNumericUpDown), TextAlignment.Start, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).mEntry.HorizontalTextAlignment = (TextAlignment)n);

        public static readonly BindableProperty IncrementButtonSettingsProperty =
            BindableProperty.Create(nameof(IncrementButtonSettings), typeof(UpDownButtonSettings), typeof(SfNumericUpDown), null, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).Arrange());

        public static readonly BindableProperty DecrementButtonSettingsProperty =
            BindableProperty.Create(nameof(DecrementButtonSettings), typeof(UpDownButtonSettings), typeof(SfNumericUpDown), null, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).Arrange());

        private readonly Entry mEntry = new Entry { Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly Button mDownButton = new Button { Text = "-" };
        private readonly Button mUpButton = new Button { Text = "+" };
        private readonly StackLayout mLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private bool mShowingValue;
        private bool mTyping;

        public SfNumericUpDown()
        {
            mDownButton.Clicked += (s, e) => Step(-1);
            mUpButton.Clicked += (s, e) => Step(1);
            mEntry.TextChanged += OnTextChanged;
            Arrange();
            ShowValue();
            Content = mLayout;
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public int MaximumDecimalDigits
        {
            get => (int)GetValue(MaximumDecimalDigitsProperty);
            set => SetValue(MaximumDecimalDigitsProperty, value);
        }

        public bool AllowNull
        {
            get => (bool)GetValue(AllowNullProperty);
            set => SetValue(AllowNullProperty, value);
        }

        public bool EnableGroupSeparator
        {
            get => (bool)GetValue(EnableGroupSeparatorProperty);
            set => SetValue(EnableGroupSeparatorProperty, value);
        }

        public SpinButtonAlignment SpinButtonAlignment
        {
            get => (SpinButtonAlignment)GetValue(SpinButtonAlignmentProperty);
            set => SetValue(SpinButtonAlignmentProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public UpDownButtonSettings IncrementButtonSettings
        {
            get => (UpDownButtonSettings)GetValue(IncrementButtonSettingsProperty);
            set => SetValue(IncrementButtonSettingsProperty, value);
        }

        public UpDownButtonSettings DecrementButtonSettings
        {
            get => (UpDownButtonSettings)GetValue(DecrementButtonSettingsProperty);
            set => SetValue(DecrementButtonSettingsProperty, value);
        }

        private object Coerce(object value)
        {
            if (value == null || value is string text && string.IsNullOrWhiteSpace(text))
                return AllowNull ? null : (object)Math.Max(Minimum, Math.Min(Maximum, 0d));

            var number = value is string s
                ? double.Parse(s, NumberStyles.Any, CultureInfo.CurrentCulture)
                : Convert.ToDouble(value, CultureInfo.CurrentCulture);
            number = Math.Round(number, Math.Max(0, Math.Min(15, MaximumDecimalDigits)));
            return Math.Max(Minimum, Math.Min(Maximum, number));
        }

        /// <summary>
        /// Each click steps by a fixed 1 and the stub has no StepValue property, while the library
        /// control steps by its StepValue.
        /// </summary>
        private void Step(int direction)
        {
            Value = (Value as double? ?? 0d) + direction;
        }

        private void Arrange()
        {
            ApplySettings(mUpButton, IncrementButtonSettings);
            ApplySettings(mDownButton, DecrementButtonSettings);
            mLayout.Children.Clear();
            switch (SpinButtonAlignment)
            {
                case SpinButtonAlignment.Both:
                    mLayout.Children.Add(mDownButton);
                    mLayout.Children.Add(mEntry);
                    mLayout.Children.Add(mUpButton);
                    break;
                case SpinButtonAlignment.Left:
                    mLayout.Children.Add(mDownButton);
                    mLayout.Children.Add(mUpButton);
                    mLayout.Children.Add(mEntry);
                    break;
                default:
                    mLayout.Children.Add(mEntry);
                    mLayout.Children.Add(mDownButton);
                    mLayout.Children.Add(mUpButton);
                    break;
            }
        }

        private static void ApplySettings(Button button, UpDownButtonSettings settings)
        {
            button.HeightRequest = settings?.ButtonHeight ?? -1;
            button.WidthRequest = settings?.ButtonWidth ?? -1;
        }

        private void ShowValue()
        {
            // While the user types, the typed text stays as it is.
            if (mTyping)
                return;
            mShowingValue = true;
            var format = (EnableGroupSeparator ? "N" : "F") + Math.Max(0, MaximumDecimalDigits);
            mEntry.Text = Value is double number ? number.ToString(format, CultureInfo.CurrentCulture) : string.Empty;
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
            if (double.TryParse(e.NewTextValue, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
            {
                mTyping = true;
                Value = number;
                mTyping = false;
            }
        }
    }
}
