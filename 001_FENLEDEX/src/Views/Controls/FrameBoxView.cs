/*
 * Holds the colours, line widths and dash lengths of a rectangle outline as bindable properties.
 * No drawing happens in this class, so the values only matter where a renderer reads them. Both
 * thicknesses default to 0, so a new instance has its white frame and black border colours set but
 * lines with no width.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Rectangle outline: an outer frame line and an inner border line (optionally dashed). The
    /// platform renderer draws it.
    /// </summary>
    public class FrameBoxView : View
    {
        /// <summary>
        /// FrameColor with FrameThickness describes the outer line, and BorderColor with
        /// BorderThickness describes the inner one.
        /// </summary>
        public static readonly BindableProperty FrameColorProperty =
            BindableProperty.Create(nameof(FrameColor), typeof(Color), typeof(FrameBoxView), Color.White);

        /// <summary>
        /// Thickness values are plain floats with no validation, so negative values are stored as
        /// given.
        /// </summary>
        public static readonly BindableProperty FrameThicknessProperty =
            BindableProperty.Create(nameof(FrameThickness), typeof(float), typeof(FrameBoxView), 0f);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(FrameBoxView), Color.Black);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(float), typeof(FrameBoxView), 0f);

        /// <summary>Length of the drawn part of a dash; 0 draws a solid border.</summary>
        public static readonly BindableProperty BorderDashOnProperty =
            BindableProperty.Create(nameof(BorderDashOn), typeof(float), typeof(FrameBoxView), 0f);

        /// <summary>Length of the gap between dashes.</summary>
        public static readonly BindableProperty BorderDashOffProperty =
            BindableProperty.Create(nameof(BorderDashOff), typeof(float), typeof(FrameBoxView), 0f);

        /// <summary>When true the line widths follow the view's scale instead of staying fixed.</summary>
        public static readonly BindableProperty BorderResizeProperty =
            BindableProperty.Create(nameof(BorderResize), typeof(bool), typeof(FrameBoxView), false);

        public Color FrameColor
        {
            get { return (Color)GetValue(FrameColorProperty); }
            set { SetValue(FrameColorProperty, value); }
        }

        /// <summary>
        /// This class does not fix the units; BorderResize selects whether the widths follow the
        /// view's scale.
        /// </summary>
        public float FrameThickness
        {
            get { return (float)GetValue(FrameThicknessProperty); }
            set { SetValue(FrameThicknessProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public float BorderThickness
        {
            get { return (float)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// BorderDashOn and BorderDashOff together make one on/off dash cycle. For example, 4 and 2
        /// give four units drawn, then two skipped.
        /// </summary>
        public float BorderDashOn
        {
            get { return (float)GetValue(BorderDashOnProperty); }
            set { SetValue(BorderDashOnProperty, value); }
        }

        public float BorderDashOff
        {
            get { return (float)GetValue(BorderDashOffProperty); }
            set { SetValue(BorderDashOffProperty, value); }
        }

        public bool BorderResize
        {
            get { return (bool)GetValue(BorderResizeProperty); }
            set { SetValue(BorderResizeProperty, value); }
        }
    }
}
