/*
 * Renders one character of an icon font as an Android Drawable that can be sized, colored, tinted
 * and faded. The constructor resolves a font name such as "file.ttf#Family" to the asset file
 * before the '#', and a single Typeface is cached per font string across all instances. A Size
 * method must be called before drawing: it sets the paint's text size and shrinks the bounds to
 * the measured first glyph. Draw then centers that glyph vertically inside whatever bounds are
 * current. Each size, color and alpha setter returns the same instance, so calls can be chained.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using AndroidX.Core.Content;
using System.Collections.Concurrent;
using Android.Content.Res;
using Typeface = Android.Graphics.Typeface;

namespace EvbeVo.v2.Client.Android
{
    public class IconDrawable : Drawable, AndroidX.Core.Graphics.Drawable.ITintAwareDrawable
    {
    public const int ANDROID_ACTIONBAR_ICON_SIZE_DP = 24;

    private readonly Context _context;
    private readonly string _glyph;
    private readonly TextPaint _paint;
    private int _alpha = 255;
    private global::Android.Graphics.Color _color = global::Android.Graphics.Color.Black;
    private ColorStateList _tintList;
    /// <summary>
    /// Shared across all instances and threads; keyed by the full font string, so two strings
    /// naming the same file still load separate Typefaces.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Typeface> Typefaces = new ConcurrentDictionary<string, Typeface>();

        public override int IntrinsicHeight => Bounds.Height();

        public override int IntrinsicWidth => Bounds.Width();

        public override bool IsStateful => true;

        public override int Opacity => _alpha;
        private int _size = -1;

        public IconDrawable(
            Context context,
            string glyph,
            string font)
        {
            _context = context;
            _glyph = glyph;
            _paint = new TextPaint
            {
                AntiAlias = true,
                TextAlign = Paint.Align.Center,
                UnderlineText = false
            };
            _paint.SetStyle(Paint.Style.Fill);
            _paint.SetTypeface(Typefaces.GetOrAdd(font, CreateTypeface));
        }

        private static Typeface CreateTypeface(string key)
        {
            return Typeface.CreateFromAsset(Application.Context.Assets, FontNameToFontFile(key));
        }

        /// <summary>
        /// Keeps the part before the first '#': "icons.otf#Name" gives "icons.otf"; null becomes
        /// empty, which has no '#' and so throws, as does any name without one.
        /// </summary>
        private static string FontNameToFontFile(string fontFamily)
        {
            fontFamily = fontFamily ?? string.Empty;

            var index = fontFamily.IndexOf('#');
            if (index >= 0)
            {
                return fontFamily.Substring(0, index);
            }

            throw new InvalidOperationException("Can't parse the fontFamily " + fontFamily);
        }

        public IconDrawable ActionBarSize()
        {
            return SizeDp(ANDROID_ACTIONBAR_ICON_SIZE_DP);
        }

        public IconDrawable SizeRes(int dimenRes)
        {
            return SizePx(_context.Resources.GetDimensionPixelSize(dimenRes));
        }

        public IconDrawable SizeDp(int size)
        {
            return SizePx(ConvertDpToPx(_context, size));
        }

        public IconDrawable SizePx(int size)
        {
            _size = size;

            _paint.TextSize = _size;

            var bounds = new Rect();
            var glyph = _glyph;

            // Only the first character is measured; the bounds become the glyph's ink box placed
            // at the origin, which is also what IntrinsicWidth and IntrinsicHeight report.
            _paint.GetTextBounds(glyph, 0, 1, bounds);
            SetBounds(0, 0, bounds.Width(), bounds.Height());

            InvalidateSelf();

            return this;
        }

        public IconDrawable Color(int color)
        {
            _color = new global::Android.Graphics.Color(color);

            InvalidateSelf();

            return this;
        }

        public IconDrawable ColorRes(int colorRes)
        {
            return Color(ContextCompat.GetColor(_context, colorRes));
        }

        public IconDrawable Alpha(int alpha)
        {
            SetAlpha(alpha);

            InvalidateSelf();

            return this;
        }

        public override void ClearColorFilter()
        {
            _paint.SetColorFilter(null);
        }

        public override void Draw(Canvas canvas)
        {
            int[] state = GetState();

            // A tint list, when set, overrides the color from Color or SetTint, picking the entry
            // for the drawable's current state and falling back to the paint's current color.
            if (_tintList != null)
            {
                int color = _tintList.GetColorForState(state, _paint.Color);
                _paint.Color = new global::Android.Graphics.Color(color);
            }
            else
            {
                _paint.Color = _color;
            }

            _paint.Alpha = _alpha;

            var bounds = Bounds;
            var height = bounds.Height();

            _paint.TextSize = _size;

            var textBounds = new Rect();
            var glyph = _glyph;

            _paint.GetTextBounds(glyph, 0, 1, textBounds);

            var textHeight = textBounds.Height();

            // Baseline that centers the glyph's ink vertically: with bounds height 48 and text
            // bounds top -40, bottom 4 (height 44), bl = 0 + 2 + 44 - 4 = 42, so the ink spans
            // from 2 to 46.
            float bl = bounds.Top + (height - textHeight) / 2f + textHeight - textBounds.Bottom;

            canvas.DrawText(glyph, bounds.ExactCenterX(), bl, _paint);
        }

        public override void SetAlpha(int alpha)
        {
            _alpha = alpha;
            _paint.Alpha = alpha;
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
            _paint.SetColorFilter(colorFilter);
        }

        public override void SetTint(int tintColor)
        {
            _color = new global::Android.Graphics.Color(tintColor);
        }

        public override void SetTintList(ColorStateList tint)
        {
            _tintList = tint;
        }

        private int ConvertDpToPx(Context context, float dp)
        {
            // Example: 24 dp on a device with density 3 gives 72 px; any fractional part of
            // ApplyDimension's result is dropped by the int cast.
            return (int)TypedValue.ApplyDimension(
                ComplexUnitType.Dip,
                dp,
                context.Resources.DisplayMetrics
            );
        }

        public void SetStyle(global::Android.Graphics.Paint.Style style)
        {
            _paint.SetStyle(style);
        }
}
}
