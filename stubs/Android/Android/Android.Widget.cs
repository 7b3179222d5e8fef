// Stand-in for Android.Widget: text views (their text measured with SkiaSharp through their paint),
// buttons, edit texts, image views (a drawable set from the app's resources or code) and frame layouts.
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// Text views measure their text with the paint's size and wrap it through a static layout,
    /// while the other widgets mainly set clickability or a drawable. Frame layouts measure their
    /// children but never position them.
    /// </summary>
    public class TextView : View
    {
        private string _text = string.Empty;
        private ColorStateList _textColors;

        public TextView(Context context) : base(context)
        {
            Paint = new TextPaint { AntiAlias = true, TextSize = 14 * StubHost.Density };
        }

        public TextView(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public string Text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public ImeAction ImeOptions { get; set; }

        public TextPaint Paint { get; }

        public Typeface Typeface => Paint.Typeface;

        public int MaxLines { get; private set; } = int.MaxValue;

        /// <summary>Text size in pixels.</summary>
        public float TextSize => Paint.TextSize;

        public int CurrentTextColor => _textColors?.DefaultColor ?? Paint.Color;

        /// <summary>Auto-size range in pixels, when uniform auto-sizing is on.</summary>
        public (int min, int max, int step)? AutoSizeRange { get; private set; }

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public void SetHeight(int pixels)
        {
            // Android's SetHeight fixes the view's minimum and maximum height, while this stub
            // writes the layout parameters' height instead.
            LayoutParameters ??= new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, pixels);
            LayoutParameters.Height = pixels;
        }

        public void SetTextColor(Color color)
        {
            _textColors = new ColorStateList(new[] { new int[0] }, new[] { (int)color });
            Paint.Color = color;
        }

        public void SetTextColor(ColorStateList colors)
        {
            _textColors = colors;
            Paint.Color = new Color(colors.DefaultColor);
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var d = StubHost.Density;
            // Sp ignores the font scale, and Pt, In and Mm assume 160 dpi per density step rather
            // than the screen's real dpi, as Android uses.
            Paint.TextSize = unit switch
            {
                ComplexUnitType.Px => size,
                ComplexUnitType.Dip => size * d,
                ComplexUnitType.Sp => size * d,
                ComplexUnitType.Pt => size * d * 160 / 72,
                ComplexUnitType.In => size * d * 160,
                ComplexUnitType.Mm => size * d * 160 / 25.4f,
                _ => size,
            };
            AutoSizeRange = null;
        }

        public void SetAutoSizeTextTypeUniformWithConfiguration(int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit)
        {
            if (autoSizeMinTextSize <= 0 || autoSizeMaxTextSize <= autoSizeMinTextSize || autoSizeStepGranularity <= 0)
            {
                throw new ArgumentException("invalid auto-size configuration");
            }
            // unit is ignored and the sizes are taken as pixels. The text is set to the maximum
            // size instead of being fitted to the view, unlike Android.
            AutoSizeRange = (autoSizeMinTextSize, autoSizeMaxTextSize, autoSizeStepGranularity);
            Paint.TextSize = autoSizeMaxTextSize;
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Paint.SetTypeface(Typeface.Create(tf, style));

        /// <summary>Wraps the text to what the width allows and measures its lines.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var widthMode = MeasureSpec.GetMode(widthMeasureSpec);
            var available = widthMode == MeasureSpecMode.Unspecified ? int.MaxValue : MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            var wanted = (int)Math.Ceiling(_text.Split('\n').Select(l => Paint.MeasureText(l)).DefaultIfEmpty(0).Max());
            var layoutWidth = Math.Max(0, Math.Min(wanted, available));
            var layout = new StaticLayout(_text, Paint, layoutWidth, global::Android.Text.Layout.Alignment.AlignNormal, 1, 0, true);
            var lines = Math.Min(layout.LineCount, MaxLines);
            var width = layoutWidth + PaddingLeft + PaddingRight;
            var height = lines * layout.LineHeight + PaddingTop + PaddingBottom;
            var fixedHeight = LayoutParameters?.Height ?? -2;
            if (fixedHeight >= 0)
            {
                height = fixedHeight;
            }
            SetMeasuredDimension(Resolve(width, widthMeasureSpec), Resolve(height, heightMeasureSpec));
        }

        private static int Resolve(int size, int spec)
        {
            var mode = MeasureSpec.GetMode(spec);
            var specSize = MeasureSpec.GetSize(spec);
            return mode == MeasureSpecMode.Exactly ? specSize : mode == MeasureSpecMode.AtMost ? Math.Min(size, specSize) : size;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
            Gravity = GravityFlags.Center;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class ImageView : View
    {
        private Drawable _drawable;
        private ScaleType _scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Drawable => _drawable;

        public void SetImageDrawable(Drawable drawable) => _drawable = drawable;

        /// <summary>A drawable of the app's resources; an id the app does not have leaves no image.</summary>
        public void SetImageResource(int resId)
        {
            try
            {
                _drawable = Context.Resources.GetDrawable(resId);
            }
            catch (Resources.NotFoundException)
            {
                _drawable = null;
            }
        }

        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType ?? throw new ArgumentNullException(nameof(scaleType));

        public ScaleType GetScaleType() => _scaleType;

        protected override int SuggestedMinimumWidth => Math.Max(base.SuggestedMinimumWidth, _drawable?.IntrinsicWidth ?? 0);

        protected override int SuggestedMinimumHeight => Math.Max(base.SuggestedMinimumHeight, _drawable?.IntrinsicHeight ?? 0);

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string _name;

            private ScaleType(string name) => _name = name;

            public static ScaleType Center { get; } = new ScaleType("CENTER");

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");

            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");

            public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");

            public static ScaleType FitStart { get; } = new ScaleType("FIT_START");

            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");

            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");

            public override string ToString() => _name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
            // A transparent background stands in for the theme's button background that Android
            // gives an ImageButton.
            Background = new ColorDrawable(Color.Transparent);
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>As large as the largest child (or the spec), each child measured against it.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // OnLayout is not overridden, so children keep whatever bounds they had, while
            // Android's FrameLayout places them by gravity.
            int maxW = 0, maxH = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                MeasureChild(child, widthMeasureSpec, heightMeasureSpec);
                maxW = Math.Max(maxW, child.MeasuredWidth);
                maxH = Math.Max(maxH, child.MeasuredHeight);
            }
            maxW = Math.Max(maxW + PaddingLeft + PaddingRight, SuggestedMinimumWidth);
            maxH = Math.Max(maxH + PaddingTop + PaddingBottom, SuggestedMinimumHeight);
            SetMeasuredDimension(ResolveSize(maxW, widthMeasureSpec), ResolveSize(maxH, heightMeasureSpec));
        }

        private static int ResolveSize(int size, int spec)
        {
            var mode = MeasureSpec.GetMode(spec);
            var specSize = MeasureSpec.GetSize(spec);
            return mode == MeasureSpecMode.Exactly ? specSize : mode == MeasureSpecMode.AtMost ? Math.Min(size, specSize) : size;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }
}
