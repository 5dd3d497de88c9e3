// Stand-in for SignaturePad.Forms (signature capture view; not served by any registry here): a plain
// view that holds the signature as points with its caption, clear text and stroke settings. The host
// has no touch screen: it hands a drawn stroke to DrawStroke, which raises StrokeCompleted as a
// finger lifted from the pad would.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadView : View
    {
        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), string.Empty);

        public static readonly BindableProperty CaptionTextColorProperty =
            BindableProperty.Create(nameof(CaptionTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);

        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), string.Empty);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        readonly List<Point> mPoints = new List<Point>();

        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        public string CaptionText
        {
            get => (string)GetValue(CaptionTextProperty);
            set => SetValue(CaptionTextProperty, value);
        }

        public Color CaptionTextColor
        {
            get => (Color)GetValue(CaptionTextColorProperty);
            set => SetValue(CaptionTextColorProperty, value);
        }

        public string ClearText
        {
            get => (string)GetValue(ClearTextProperty);
            set => SetValue(ClearTextProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        /// <summary>The signature's points; setting them shows a stored signature (no event).</summary>
        public IEnumerable<Point> Points
        {
            get => mPoints.ToArray();
            set
            {
                mPoints.Clear();
                if (value != null)
                    mPoints.AddRange(value);
            }
        }

        public bool IsBlank => mPoints.Count == 0;

        public void DrawStroke(IEnumerable<Point> stroke)
        {
            mPoints.AddRange(stroke);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            mPoints.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }
    }
}
