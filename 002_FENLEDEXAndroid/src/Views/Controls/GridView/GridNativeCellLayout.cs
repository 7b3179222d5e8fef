/*
 * Builds one square grid cell from stacked native views: an asynchronously loaded image filling
 * the cell, a check mark at the top left, a zoom button at the bottom right and a caption along
 * the bottom. The Checked, ZoomVisibility and LabelText properties are backed directly by the
 * visibility of the check mark, zoom button and caption. A click on the zoom button calls
 * ZoomAction with ZoomBtnTag, so whoever binds a cell sets both to tell cells apart. OnMeasure
 * makes the height equal the width and limits the check mark and zoom button to fractions of that
 * width.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using FFImageLoading.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FENLEDEX.Android.Views.Controls.GridView
{
    sealed class GridNativeCellLayout : FrameLayout
    {

        /// <summary>
        /// Exposed so callers can load images straight into the cell's image view.
        /// </summary>
        public ImageViewAsync AImageView { get; private set; }
        private ImageView _checkView;
        private global::Android.Widget.ImageButton _zoomBtn;
        private TextView _label;

        private Aspect _aspect;
        private Action<int> _action;

        /// <summary>
        /// Assigning the same text again does nothing. Null or empty text hides the caption with
        /// Invisible, which keeps its layout space. Any other text shows it.
        /// </summary>
        public string LabelText
        {
            get
            {
                return _label.Text;
            }
            set
            {
                if (_label.Text != value)
                {
                    _label.Text = value;
                    if (string.IsNullOrEmpty(value))
                    {
                        _label.Visibility = global::Android.Views.ViewStates.Invisible;
                    }
                    else
                    {
                        _label.Visibility = global::Android.Views.ViewStates.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// There is no separate field behind this property: it is read from the check mark's
        /// visibility. Any code that changes _checkView.Visibility therefore also changes Checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                if (_checkView.Visibility == global::Android.Views.ViewStates.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    _checkView.Visibility = global::Android.Views.ViewStates.Visible;
                }
                else
                {
                    _checkView.Visibility = global::Android.Views.ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// The scale type is re-applied only when the value changes. Initialize already applied the
        /// field's default value, so assigning that same value first does nothing.
        /// </summary>
        public Aspect Aspect
        {
            get
            {
                return _aspect;
            }
            set
            {
                if (_aspect != value)
                {
                    _aspect = value;
                    AImageView.SetScaleType(this.ConvertToScaleType(_aspect));
                }
            }
        }

        /// <summary>
        /// Hiding uses Invisible, so the button keeps its place in the layout.
        /// </summary>
        public bool ZoomVisibility
        {
            get
            {
                if (_zoomBtn.Visibility == ViewStates.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    _zoomBtn.Visibility = global::Android.Views.ViewStates.Visible;
                }
                else
                {
                    _zoomBtn.Visibility = global::Android.Views.ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// The callback gets ZoomBtnTag. While it is null, zoom clicks are ignored.
        /// </summary>
        public Action<int> ZoomAction
        {
            get
            {
                return _action;
            }
            set
            {
                if (_action != value)
                {
                    _action = value;
                }
            }
        }

        /// <summary>
        /// The cell itself never reads this value; it is only handed to ZoomAction on a click.
        /// </summary>
        public int ZoomBtnTag { get; set; }

        public GridNativeCellLayout(global::Android.Content.Context context) : base(context)
        {
            Initialize(Tuple.Create((IAttributeSet)null, 0));
        }

        public GridNativeCellLayout(global::Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(Tuple.Create(attrs, 0));
        }

        public GridNativeCellLayout(global::Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(Tuple.Create(attrs, defStyle));
        }

        /// <summary>
        /// FrameLayout draws children in the order they were added. The caption, added last, is
        /// therefore drawn over the image, the check mark and the zoom button where they overlap.
        /// </summary>
        void Initialize(Tuple<IAttributeSet, int> values)
        {
            AImageView = new ImageViewAsync(this.Context);
            AImageView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            AImageView.SetScaleType(this.ConvertToScaleType(this.Aspect));
            this.AddView(AImageView);

            _checkView = new ImageView(this.Context);
            _checkView.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent, GravityFlags.Top | GravityFlags.Left);
            _checkView.Visibility = ViewStates.Invisible;
            // 2 dp is converted to pixels and used as padding on all sides of the check mark.
            var padding = FENLEDEX.Android.Common.UIUtils.DpToPixels(2.0);
            _checkView.SetPadding(padding, padding, padding, padding);
            _checkView.SetImageResource(2131165348);
            this.AddView(_checkView);

            _zoomBtn = new global::Android.Widget.ImageButton(this.Context);
            // A null background removes the standard button frame, so only the image is shown.
            _zoomBtn.Background = null;
            _zoomBtn.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent, GravityFlags.Bottom | GravityFlags.Right);
            _zoomBtn.SetPadding(0, 0, 0, 0);
            _zoomBtn.SetScaleType(ImageView.ScaleType.FitCenter);
            _zoomBtn.SetImageResource(2131165846);
            _zoomBtn.Click += OnZoomButtonClicked;
            this.AddView(_zoomBtn);

            _label = new TextView(this.Context);
            _label.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, GravityFlags.Bottom | GravityFlags.CenterHorizontal);
            _label.Visibility = ViewStates.Invisible;
            _label.Gravity = GravityFlags.CenterHorizontal;
            _label.SetMaxLines(2);
            _label.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
            _label.SetTextColor(global::Android.Graphics.Color.Black);
            // maxline [2]
            global::Android.Graphics.Rect r = new global::Android.Graphics.Rect();
            // Measures the ink bounds of a sample string with the caption's paint to get the
            // height of one line of glyphs. For example, a 20px bound gives SetHeight(56), enough
            // for the two allowed lines plus spacing.
            string dummy = "dummy";
            _label.Paint.GetTextBounds(dummy, 0, dummy.Length, r);
            int lineHeight = r.Height();
            // The height is fixed, so the caption does not grow with its text. Longer text is cut
            // off with an ellipsis at the end of the second line.
            _label.SetHeight((int)(lineHeight * 2.8));
            this.AddView(_label);

        }

        /// <summary>
        /// AspectFit maps to FitCenter and Fill to FitXy. AspectFill and any other value map to
        /// CenterCrop.
        /// </summary>
        private ImageView.ScaleType ConvertToScaleType(Aspect aspect)
        {
            ImageView.ScaleType scaleType;
            switch (aspect)
            {
                case Aspect.AspectFit:
                    scaleType = ImageView.ScaleType.FitCenter;
                    break;
                case Aspect.Fill:
                    scaleType = ImageView.ScaleType.FitXy;
                    break;
                case Aspect.AspectFill:
                default:
                    scaleType = ImageView.ScaleType.CenterCrop;
                    break;
            }
            return scaleType;
        }

        /// <summary>
        /// The parent's height spec is thrown away and replaced by the width with EXACTLY, so the
        /// cell is always square. For example, a width of 300 gives a 300x300 cell with limits of
        /// 75 for the check mark and 100 for the zoom button, using integer division.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var newHeightMeasureSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly);
            // This will give us an exact rectangle for now.
            base.OnMeasure(newHeightMeasureSpec, newHeightMeasureSpec);

            // Used for check mark image ( width (1/4) and height (1/4) )
            var checkImageWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(width / 4, MeasureSpecMode.Exactly);
            // Runs after the base pass, so these sizes replace the ones the base pass gave the
            // check mark. The child's WrapContent layout params turn this exact spec into an upper
            // limit, less this layout's padding, rather than a fixed size.
            this.MeasureChild(_checkView, checkImageWidthMeasureSpec, checkImageWidthMeasureSpec);

            // Used for zoom image button ( width (1/3) and height (1/3) )
            var checkBtnWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(width / 3, MeasureSpecMode.Exactly);
            this.MeasureChild(_zoomBtn, checkBtnWidthMeasureSpec, checkBtnWidthMeasureSpec);
        }

        /// <summary>
        /// Does nothing when no action is set.
        /// </summary>
        private void OnZoomButtonClicked(object sender, EventArgs e)
        {
            if (_action != null)
            {
                this._action(this.ZoomBtnTag);
            }
        }
    }
}
