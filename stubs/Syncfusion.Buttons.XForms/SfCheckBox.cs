// Stand-in for Syncfusion.Buttons.XForms: a check box with its text beside it. IsChecked may be null
// (shown unchecked); a tap on the box or the text toggles it.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfCheckBox)b).OnIsCheckedChanged((bool?)n));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), string.Empty, propertyChanged: (b, o, n) => ((SfCheckBox)b).mLabel.Text = (string)n);

        private readonly CheckBox mCheckBox = new CheckBox();
        private readonly Label mLabel = new Label { VerticalTextAlignment = TextAlignment.Center };

        public SfCheckBox()
        {
            mCheckBox.CheckedChanged += (s, e) => IsChecked = e.Value;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = IsChecked != true;
            mLabel.GestureRecognizers.Add(tap);
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal };
            layout.Children.Add(mCheckBox);
            layout.Children.Add(mLabel);
            Content = layout;
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private void OnIsCheckedChanged(bool? isChecked)
        {
            // In this stub a null IsChecked shows as an unchecked box. Syncfusion's check box
            // instead draws a distinct indeterminate mark for null.
            mCheckBox.IsChecked = isChecked == true;
        }
    }
}
