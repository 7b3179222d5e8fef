/*
 * Builds the overlay for one decoration item. It is a centered grid whose position, size and
 * rotation come from its binding context, and it holds a selection frame, a delete button and
 * rotation and scale handles. The delete button and both handles start hidden. Each is shown by a
 * multi-trigger that combines the context's IsSelect with the dragging state read directly off the
 * handles, so a drag on one handle hides the other controls. Styles are looked up first in this
 * resource dictionary and then in the application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.Decoration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecorationItemTemplate : ResourceDictionary
    {
        public DecorationItemTemplate()
        {
            // Loads the dictionary's XAML-declared entries, which FindStyle searches before the
            // application's resources.
            this.InitializeComponent();
        }

        private View CreateDecorationItemView()
        {
            var grid = new Grid();
            // A fresh name scope per call lets every item view register the same handle names
            // without clashing, and attaching it to the grid keeps those names local to this item.
            var nameScope = new NameScope();
            var rotationHandle = new RotationHandle();
            var scaleHandle = new ScaleHandle();

            NameScope.SetNameScope(grid, nameScope);
            ((INameScope)nameScope).RegisterName("RotationHandleStamp", rotationHandle);
            if (rotationHandle.StyleId == null)
            {
                rotationHandle.StyleId = "RotationHandleStamp";
            }
            ((INameScope)nameScope).RegisterName("ScaleHandleStamp", scaleHandle);
            if (scaleHandle.StyleId == null)
            {
                scaleHandle.StyleId = "ScaleHandleStamp";
            }

            grid.HorizontalOptions = LayoutOptions.Center;
            grid.VerticalOptions = LayoutOptions.Center;
            // The grid itself ignores touches, but with cascading turned off its children, the
            // handles and the delete button, still receive them.
            grid.InputTransparent = true;
            grid.CascadeInputTransparent = false;
            grid.SetBinding(VisualElement.TranslationXProperty, "ShiftX");
            grid.SetBinding(VisualElement.TranslationYProperty, "ShiftY");
            grid.SetBinding(VisualElement.WidthRequestProperty, "Width");
            grid.SetBinding(VisualElement.HeightRequestProperty, "Height");
            // Two-way, so a rotation applied to the grid is written back to the context's Rotation
            // as well as read from it.
            grid.SetBinding(VisualElement.RotationProperty, "Rotation", BindingMode.TwoWay);

            var frame = new FrameBoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            frame.SetBinding(View.MarginProperty, "OperationItemMargin");
            // The frame is shown only while the context's IsSelect is true.
            frame.SetBinding(VisualElement.IsVisibleProperty, "IsSelect");
            frame.SetValue(FrameBoxView.FrameColorProperty, Color.FromRgb(242, 147, 60));
            frame.SetValue(FrameBoxView.FrameThicknessProperty, 2f);
            frame.SetValue(FrameBoxView.BorderColorProperty, Color.White);
            frame.SetValue(FrameBoxView.BorderThicknessProperty, 1f);
            grid.Children.Add(frame);

            var deleteButton = new CustomVisualButton();
            deleteButton.SetBinding(CustomVisualButton.CommandProperty, "DeleteCommand");
            deleteButton.Style = this.FindStyle("DecorationDeleteHandleStyle");
            // Starts hidden, and only the trigger below makes it visible; when any condition stops
            // holding, the trigger restores this false value.
            deleteButton.IsVisible = false;
            var deleteImage = new Image
            {
                Style = this.FindStyle("DecorationDeleteHandleImageStyle")
            };
            deleteButton.SetValue(CustomVisualButton.ButtonVisualProperty, deleteImage);

            // The delete button shows only when the item is selected and neither handle is being
            // dragged; otherwise it stays hidden.
            var deleteTrigger = new MultiTrigger(typeof(CustomVisualButton));
            deleteTrigger.Conditions.Add(CreateCondition("IsSelect", null, "True"));
            deleteTrigger.Conditions.Add(CreateCondition("IsRotating", rotationHandle, "False"));
            deleteTrigger.Conditions.Add(CreateCondition("IsScaling", scaleHandle, "False"));
            deleteTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            deleteButton.Triggers.Add(deleteTrigger);
            grid.Children.Add(deleteButton);

            rotationHandle.HorizontalOptions = LayoutOptions.Start;
            rotationHandle.VerticalOptions = LayoutOptions.End;
            rotationHandle.IsVisible = false;
            rotationHandle.SetValue(Image.SourceProperty, ImageSource.FromFile("ic_preview_operation_rotate.png"));
            rotationHandle.WidthRequest = 32d;
            rotationHandle.HeightRequest = 32d;

            var rotationTrigger = new MultiTrigger(typeof(RotationHandle));
            rotationTrigger.Conditions.Add(CreateCondition("IsSelect", null, "True"));
            // This trigger does not check IsRotating, so the rotation handle stays visible while
            // it is dragged, while the scale handle and delete button hide.
            rotationTrigger.Conditions.Add(CreateCondition("IsScaling", scaleHandle, "False"));
            rotationTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            rotationHandle.Triggers.Add(rotationTrigger);
            grid.Children.Add(rotationHandle);

            scaleHandle.HorizontalOptions = LayoutOptions.End;
            scaleHandle.VerticalOptions = LayoutOptions.End;
            scaleHandle.IsVisible = false;
            // OneWayToSource: the handle pushes its ScaledSize into the context and never reads
            // the context's value back.
            scaleHandle.SetBinding(ScaleHandle.ScaledSizeProperty, "ScaledSize", BindingMode.OneWayToSource);
            scaleHandle.SetBinding(ScaleHandle.IsScalingProperty, "IsScaling");
            scaleHandle.SetValue(Image.SourceProperty, ImageSource.FromFile("ic_preview_operation_scale.png"));
            scaleHandle.WidthRequest = 32d;
            scaleHandle.HeightRequest = 32d;

            var scaleTrigger = new MultiTrigger(typeof(ScaleHandle));
            scaleTrigger.Conditions.Add(CreateCondition("IsSelect", null, "True"));
            // Mirrors the rotation trigger, so the scale handle stays visible during its own drag
            // but hides while the rotation handle is active.
            scaleTrigger.Conditions.Add(CreateCondition("IsRotating", rotationHandle, "False"));
            scaleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            scaleHandle.Triggers.Add(scaleTrigger);
            grid.Children.Add(scaleHandle);

            return grid;
        }

        /// <summary>
        /// With a null source the binding resolves against the triggered element's own
        /// BindingContext, as the IsSelect conditions need. With a handle as source, it reads that
        /// handle's property directly. The expected value is given as text, for example "True".
        /// </summary>
        private static BindingCondition CreateCondition(string path, object source, string value)
        {
            return new BindingCondition
            {
                Binding = new Binding(path, source: source),
                Value = value
            };
        }

        /// <summary>
        /// Returns the style under key from this dictionary, otherwise from the application's
        /// resources, or null when there is no current application. A key missing from both makes
        /// the application dictionary's indexer throw, and a non-Style entry fails the cast.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (this.TryGetValue(key, out var value))
            {
                return (Style)value;
            }
            return (Style)Application.Current?.Resources[key];
        }
    }
}
