/*
 * Draws a balloon: a frame image stretched over the whole view, with an arrow image hanging from
 * the frame's bottom edge at ArrowOriginX. LayoutView builds a new RelativeLayout and new images
 * each time it runs, both in the constructor and on every ArrowOriginX change. It then replaces
 * Content, so nothing from the previous layout is kept.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class BalloonView : ContentView
    {
        /// <summary>
        /// These offsets move the arrow 4 units left of ArrowOriginX and 3 units up into the frame
        /// so the two images overlap. Example: with the frame at X 0, Y 0 and height 40, and
        /// ArrowOriginX 50, the arrow's top-left corner lands at (46, 37).
        /// </summary>
        private const double AllowOffsetX = 4.0;
        private const double AllowOffsetY = 3.0;

        public static readonly BindableProperty ArrowOriginXProperty =
            BindableProperty.Create(
                nameof(ArrowOriginX),
                typeof(double),
                typeof(BalloonView),
                0.0,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((BalloonView)bindable).ArrowOriginX = (double)newValue;
                });

        public double ArrowOriginX
        {
            get
            {
                return (double)GetValue(ArrowOriginXProperty);
            }
            set
            {
                SetValue(ArrowOriginXProperty, value);
                // Each change rebuilds the whole balloon so the arrow constraint is set again with
                // the new value.
                LayoutView();
            }
        }

        public BalloonView()
        {
            LayoutView();
        }

        private void LayoutView()
        {
            RelativeLayout baloonLayout = new RelativeLayout();

            Image baloonFrameImage = new Image
            {
                Aspect = Aspect.Fill
            };
            string imagename = "img_preview_settingballoon_frame";
            // The frame image gets its picture through the Effects.Controls helper instead of
            // Source, unlike the arrow image.
            FENLEDEX.Views.Effects.Controls.SetBackGroundImageName(baloonFrameImage, imagename);

            Image baloonAllowImage = new Image
            {
                Source = "img_preview_settingballoon_allow"
            };

            RelativeLayout balloon = new RelativeLayout();

            balloon.Children.Add(baloonFrameImage,
                Constraint.RelativeToParent((parent) => { return parent.X; }),
                Constraint.RelativeToParent((parent) => { return parent.Y; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );

            // Only X and Y are constrained, so the arrow keeps the size of its own image.
            balloon.Children.Add(baloonAllowImage,
                Constraint.RelativeToView(
                    baloonFrameImage,
                    (parent, sibling) => { return sibling.X + ArrowOriginX - AllowOffsetX; }),
                Constraint.RelativeToView(
                    baloonFrameImage,
                    (parent, sibling) => { return sibling.Y + sibling.Height - AllowOffsetY; })
            );

            Content = balloon;
        }
    }
}
