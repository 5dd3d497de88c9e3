// Stand-in for Syncfusion.SfMaskedEdit.XForms: an entry that fits typed characters into Mask. In the
// mask 0 is a required digit, 9 an optional digit, L a letter, A a letter or digit, \ takes the next
// character literally; any other character is a literal. Unfilled places show PromptChar. Value is
// the masked text with literals and prompts; with HidePromptOnLeave the prompts are hidden while the
// entry is not focused.
using System.Text;
using Xamarin.Forms;

namespace Syncfusion.XForms.MaskedEdit
{
    public class SfMaskedEdit : Entry
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(SfMaskedEdit), string.Empty, propertyChanged: (b, o, n) => ((SfMaskedEdit)b).Apply(((SfMaskedEdit)b).Text));

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfMaskedEdit), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfMaskedEdit)b).OnValueChanged());

        public static readonly BindableProperty PromptCharProperty =
            BindableProperty.Create(nameof(PromptChar), typeof(char), typeof(SfMaskedEdit), '_');

        public static readonly BindableProperty HidePromptOnLeaveProperty =
            BindableProperty.Create(nameof(HidePromptOnLeave), typeof(bool), typeof(SfMaskedEdit), false);

        private bool mApplying;

        public SfMaskedEdit()
        {
            TextChanged += (s, e) => Apply(e.NewTextValue);
            Focused += (s, e) => Show();
            Unfocused += (s, e) => Show();
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public char PromptChar
        {
            get => (char)GetValue(PromptCharProperty);
            set => SetValue(PromptCharProperty, value);
        }

        public bool HidePromptOnLeave
        {
            get => (bool)GetValue(HidePromptOnLeaveProperty);
            set => SetValue(HidePromptOnLeaveProperty, value);
        }

        private void OnValueChanged()
        {
            if (!mApplying)
                Apply(Value?.ToString());
        }

        /// <summary>Fits the input characters of text into the mask and shows the result.</summary>
        private void Apply(string text)
        {
            if (mApplying)
                return;
            if (string.IsNullOrEmpty(Mask))
            {
                mApplying = true;
                Value = text;
                mApplying = false;
                return;
            }

            var input = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c))
                    input.Append(c);
            }

            var result = new StringBuilder();
            var next = 0;
            for (var i = 0; i < Mask.Length; i++)
            {
                var m = Mask[i];
                if (m == '\\' && i + 1 < Mask.Length)
                {
                    result.Append(Mask[++i]);
                    continue;
                }
                if (m != '0' && m != '9' && m != 'L' && m != 'A')
                {
                    result.Append(m);
                    continue;
                }
                // Input characters that don't fit this place are skipped.
                while (next < input.Length && !Fits(m, input[next]))
                    next++;
                result.Append(next < input.Length ? input[next++] : PromptChar);
            }

            mApplying = true;
            Value = result.ToString();
            mApplying = false;
            Show();
        }

        private static bool Fits(char maskChar, char c)
        {
            switch (maskChar)
            {
                case '0':
                case '9':
                    return char.IsDigit(c);
                case 'L':
                    return char.IsLetter(c);
                default:
                    return char.IsLetterOrDigit(c);
            }
        }

        private void Show()
        {
            var shown = Value?.ToString() ?? string.Empty;
            if (HidePromptOnLeave && !IsFocused)
                shown = shown.Replace(PromptChar.ToString(), string.Empty).TrimEnd();
            if (Text == shown)
                return;
            mApplying = true;
            Text = shown;
            mApplying = false;
        }
    }
}
