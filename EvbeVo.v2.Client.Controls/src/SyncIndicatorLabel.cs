using EvbeVo.v2.Client.Extensions.Icons;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// Shows the state of one sync step as an icon: CheckedEnumValue is the step this label stands
    /// for, CurrentEnumValue the step the sync is at. Steps before the current one are checked,
    /// the current one spins (or shows a cross when Errored) and later ones stay empty. The label
    /// marked Done is the last step: reaching it means the sync is finished, so it is checked.
    /// </summary>
    public class SyncIndicatorLabel : Label
    {
        public static readonly BindableProperty ErroredProperty = BindableProperty.Create(nameof(Errored), typeof(bool),
            typeof(SyncIndicatorLabel), false, propertyChanged: OnStateChanged);

        public static readonly BindableProperty CurrentEnumValueProperty = BindableProperty.Create(nameof(CurrentEnumValue), typeof(int),
            typeof(SyncIndicatorLabel), 0, propertyChanged: OnStateChanged);

        public static readonly BindableProperty CheckedEnumValueProperty = BindableProperty.Create(nameof(CheckedEnumValue), typeof(int),
            typeof(SyncIndicatorLabel), 0, propertyChanged: OnStateChanged);

        public static readonly BindableProperty DoneProperty = BindableProperty.Create(nameof(Done), typeof(bool),
            typeof(SyncIndicatorLabel), false, propertyChanged: OnStateChanged);

        public SyncIndicatorLabel()
        {
            SetDynamicResource(FontFamilyProperty, "FASFontFamily");
        }

        public bool Errored
        {
            get { return (bool)GetValue(ErroredProperty); }
            set { SetValue(ErroredProperty, value); }
        }

        public int CurrentEnumValue
        {
            get { return (int)GetValue(CurrentEnumValueProperty); }
            set { SetValue(CurrentEnumValueProperty, value); }
        }

        public int CheckedEnumValue
        {
            get { return (int)GetValue(CheckedEnumValueProperty); }
            set { SetValue(CheckedEnumValueProperty, value); }
        }

        public bool Done
        {
            get { return (bool)GetValue(DoneProperty); }
            set { SetValue(DoneProperty, value); }
        }

        private static void OnStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (SyncIndicatorLabel)bindable;
            string icon = null;
            if (label.CurrentEnumValue > label.CheckedEnumValue)
                icon = "fas-check";
            else if (label.CurrentEnumValue == label.CheckedEnumValue)
                icon = label.Errored ? "fas-times" : label.Done ? "fas-check" : "fas-sync";

            label.Text = icon == null ? string.Empty : IconFunctions.GetFontIcon(icon);
            label.TextColor = label.Errored && icon == "fas-times" ? Color.Red : Color.Default;
        }
    }
}
