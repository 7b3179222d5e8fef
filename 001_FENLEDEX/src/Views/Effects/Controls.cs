/*
 * Declares attached bindable properties that code or XAML can set on buttons, images, labels and
 * other views to carry touch commands, a highlight flag, background images, a shadow flag and text
 * styling. Each property with a change callback follows the same path: the callback checks the
 * target type, calls AddControlEffect so the element holds one ControlEffect, and writes the new
 * value back onto the element. The values stay on the element itself, so anything holding the
 * element can read them through the Get methods. The three command parameter properties have no
 * callback, so setting one of them alone never attaches the effect.
 */
using System.Windows.Input;
using Xamarin.Forms;
namespace FENLEDEX.Views.Effects
{
    public static class Controls
    {
        /// <summary>
        /// Command for a touch-down, default null and bound one-way; every change runs
        /// OnChangedTouchDown.
        /// </summary>
        public static readonly BindableProperty TouchDownCommandProperty =
            BindableProperty.CreateAttached("TouchDownCommand", typeof(ICommand), typeof(Controls), null, BindingMode.OneWay, null, OnChangedTouchDown);

        /// <summary>
        /// Returns null when nothing was set, because the property default is null.
        /// </summary>
        public static ICommand GetTouchDownCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(TouchDownCommandProperty);
        }
        public static void SetTouchDownCommand(BindableObject view, ICommand value)
        {
            view.SetValue(TouchDownCommandProperty, value);
        }

        /// <summary>
        /// Argument for the touch-down command; it has no change callback, so setting it attaches
        /// no effect.
        /// </summary>
        public static readonly BindableProperty TouchDownCommandParameterProperty =
            BindableProperty.CreateAttached("TouchDownCommandParameter", typeof(object), typeof(Controls), null);

        public static object GetTouchDownCommandParameter(BindableObject view)
        {
            return view.GetValue(TouchDownCommandParameterProperty);
        }
        public static void SetTouchDownCommandParameter(BindableObject view, object value)
        {
            view.SetValue(TouchDownCommandParameterProperty, value);
        }

        /// <summary>
        /// Command for a touch-up inside the view, handled by OnChangedTouchUpInside; its Get and
        /// Set methods sit further down, next to TouchUpOutsideCommandProperty.
        /// </summary>
        public static readonly BindableProperty TouchUpInsideCommandProperty =
            BindableProperty.CreateAttached("TouchUpInsideCommand", typeof(ICommand), typeof(Controls), null, BindingMode.OneWay, null, OnChangedTouchUpInside);

        /// <summary>
        /// These accessors use TouchUpOutsideCommandProperty, declared further down; that order is
        /// harmless because the field is read only when a method runs, after all static fields are
        /// initialised.
        /// </summary>
        public static ICommand GetTouchUpOutsideCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(TouchUpOutsideCommandProperty);
        }
        public static void SetTouchUpOutsideCommand(BindableObject view, ICommand value)
        {
            view.SetValue(TouchUpOutsideCommandProperty, value);
        }

        /// <summary>
        /// Argument for the touch-up-outside command; like the other parameters it has no change
        /// callback.
        /// </summary>
        public static readonly BindableProperty TouchUpOutsideCommandParameterProperty =
            BindableProperty.CreateAttached("TouchUpOutsideCommandParameter", typeof(object), typeof(Controls), null);

        public static object GetTouchUpOutsideCommandParameter(BindableObject view)
        {
            return view.GetValue(TouchUpOutsideCommandParameterProperty);
        }
        public static void SetTouchUpOutsideCommandParameter(BindableObject view, object value)
        {
            view.SetValue(TouchUpOutsideCommandParameterProperty, value);
        }

        /// <summary>
        /// Command for a touch-up outside the view, default null; changes run
        /// OnChangedTouchUpOutside.
        /// </summary>
        public static readonly BindableProperty TouchUpOutsideCommandProperty =
            BindableProperty.CreateAttached("TouchUpOutsideCommand", typeof(ICommand), typeof(Controls), null, BindingMode.OneWay, null, OnChangedTouchUpOutside);

        /// <summary>
        /// Accessors for TouchUpInsideCommandProperty, declared further up.
        /// </summary>
        public static ICommand GetTouchUpInsideCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(TouchUpInsideCommandProperty);
        }
        public static void SetTouchUpInsideCommand(BindableObject view, ICommand value)
        {
            view.SetValue(TouchUpInsideCommandProperty, value);
        }

        /// <summary>
        /// Argument for the touch-up-inside command; no change callback, so it never attaches the
        /// effect by itself.
        /// </summary>
        public static readonly BindableProperty TouchUpInsideCommandParameterProperty =
            BindableProperty.CreateAttached("TouchUpInsideCommandParameter", typeof(object), typeof(Controls), null);

        public static object GetTouchUpInsideCommandParameter(BindableObject view)
        {
            return view.GetValue(TouchUpInsideCommandParameterProperty);
        }
        public static void SetTouchUpInsideCommandParameter(BindableObject view, object value)
        {
            view.SetValue(TouchUpInsideCommandParameterProperty, value);
        }

        /// <summary>
        /// Highlight flag, default false; the default binding mode is TwoWay, so changes made on
        /// the element flow back to a bound source, and the callback acts only on a Button, Image
        /// or Label.
        /// </summary>
        public static readonly BindableProperty HilightedProperty =
            BindableProperty.CreateAttached("Hilighted", typeof(bool), typeof(Controls), default(bool), BindingMode.TwoWay, null, OnChangedHilighted);
        public static void SetHilighted(BindableObject view, bool hilighted)
        {
            view.SetValue(HilightedProperty, hilighted);
        }
        public static bool GetHilighted(BindableObject view)
        {
            return (bool)view.GetValue(HilightedProperty);
        }

        /// <summary>
        /// Name of the normal background image, default null; only a Button or Image gets the
        /// effect when it changes.
        /// </summary>
        public static readonly BindableProperty BackGroundImageNameProperty =
            BindableProperty.CreateAttached("BackGroundImageName", typeof(string), typeof(Controls), null, BindingMode.OneWay, null, OnChangedBackGroundImageName);
        public static void SetBackGroundImageName(BindableObject view, string imageName)
        {
            view.SetValue(BackGroundImageNameProperty, imageName);
        }
        public static string GetBackGroundImageName(BindableObject view)
        {
            return (string)view.GetValue(BackGroundImageNameProperty);
        }

        /// <summary>
        /// Name of the background image for the highlighted state; same Button or Image filter as
        /// BackGroundImageName.
        /// </summary>
        public static readonly BindableProperty HilightBackGroundImageNameProperty =
            BindableProperty.CreateAttached("HilightBackGroundImageName", typeof(string), typeof(Controls), null, BindingMode.OneWay, null, OnChangedHilightBackGroundImageName);
        public static void SetHilightBackGroundImageName(BindableObject view, string imageName)
        {
            view.SetValue(HilightBackGroundImageNameProperty, imageName);
        }
        public static string GetHilightBackGroundImageName(BindableObject view)
        {
            return (string)view.GetValue(HilightBackGroundImageNameProperty);
        }

        /// <summary>
        /// Stream form of the normal background image, default null; this class only holds the
        /// reference and never reads or disposes the stream.
        /// </summary>
        public static readonly BindableProperty BackGroundImageStreamProperty =
            BindableProperty.CreateAttached("BackGroundImageStream", typeof(System.IO.Stream), typeof(Controls), null, BindingMode.OneWay, null, OnChangedBackGroundImageStream);
        public static void SetBackGroundImageStream(BindableObject view, System.IO.Stream imageStream)
        {
            view.SetValue(BackGroundImageStreamProperty, imageStream);
        }
        public static System.IO.Stream GetBackGroundImageStream(BindableObject view)
        {
            return (System.IO.Stream)view.GetValue(BackGroundImageStreamProperty);
        }

        /// <summary>
        /// Stream form of the highlighted background image; its name is spelled Highlight while the
        /// name-based property is spelled Hilight, so callers must use each spelling as it stands.
        /// </summary>
        public static readonly BindableProperty HighlightBackGroundImageStreamProperty =
            BindableProperty.CreateAttached("HighlightBackGroundImageStream", typeof(System.IO.Stream), typeof(Controls), null, BindingMode.OneWay, null, OnChangedHighlightBackGroundImageStream);
        public static void SetHighlightBackGroundImageStream(BindableObject view, System.IO.Stream imageStream)
        {
            view.SetValue(HighlightBackGroundImageStreamProperty, imageStream);
        }
        public static System.IO.Stream GetHighlightBackGroundImageStream(BindableObject view)
        {
            return (System.IO.Stream)view.GetValue(HighlightBackGroundImageStreamProperty);
        }
        /// <summary>
        /// Shadow flag, default false and TwoWay like Hilighted; its callback accepts any View, not
        /// only Button, Image or Label.
        /// </summary>
        public static readonly BindableProperty ShowImageShadowProperty =
            BindableProperty.CreateAttached("ShowImageShadow", typeof(bool), typeof(Controls), default(bool), BindingMode.TwoWay, null, OnChangedShowImageShadow);
        public static void SetShowImageShadow(BindableObject view, bool showImageShadow)
        {
            view.SetValue(ShowImageShadowProperty, showImageShadow);
        }
        public static bool GetShowImageShadow(BindableObject view)
        {
            return (bool)view.GetValue(ShowImageShadowProperty);
        }

        /// <summary>
        /// Image name for the disabled state; only a Button gets the effect when it changes.
        /// </summary>
        public static readonly BindableProperty DisableBackGroundImageNameProperty =
            BindableProperty.CreateAttached("DisableBackGroundImageName", typeof(string), typeof(Controls), null, BindingMode.OneWay, null, OnChangedDisableBackGroundImageName);
        public static void SetDisableBackGroundImageName(BindableObject view, string imageName)
        {
            view.SetValue(DisableBackGroundImageNameProperty, imageName);
        }
        public static string GetDisableBackGroundImageName(BindableObject view)
        {
            return (string)view.GetValue(DisableBackGroundImageNameProperty);
        }

        /// <summary>
        /// Button text colour; the default is Color.Transparent, so a button that never sets it
        /// reads back transparent, not a missing value.
        /// </summary>
        public static readonly BindableProperty ButtonTextColorProperty =
            BindableProperty.CreateAttached("ButtonTextColor", typeof(Color), typeof(Controls), Color.Transparent, BindingMode.OneWay, null, OnChangedButtonTextColor);
        public static void SetButtonTextColor(BindableObject view, Color textColor)
        {
            view.SetValue(ButtonTextColorProperty, textColor);
        }
        public static Color GetButtonTextColor(BindableObject view)
        {
            return (Color)view.GetValue(ButtonTextColorProperty);
        }

        /// <summary>
        /// The highlighted text colour for a Button; its accessors are named
        /// SetButtonHilightTextColor and GetButtonHilightTextColor, without the ed of the property
        /// name.
        /// </summary>
        public static readonly BindableProperty ButtonHilightedTextColorProperty =
            BindableProperty.CreateAttached("ButtonHilightedTextColor", typeof(Color), typeof(Controls), Color.Transparent, BindingMode.OneWay, null, OnChangedButtonHilightedTextColor);
        public static void SetButtonHilightTextColor(BindableObject view, Color hilightTextColor)
        {
            view.SetValue(ButtonHilightedTextColorProperty, hilightTextColor);
        }
        public static Color GetButtonHilightTextColor(BindableObject view)
        {
            return (Color)view.GetValue(ButtonHilightedTextColorProperty);
        }

        /// <summary>
        /// The disabled text colour for a Button, default Color.Transparent; its setter is named
        /// SetButonDisableTextColor as it stands.
        /// </summary>
        public static readonly BindableProperty ButtonDisableTextColorProperty =
            BindableProperty.CreateAttached("ButtonDisableTextColor", typeof(Color), typeof(Controls), Color.Transparent, BindingMode.OneWay, null, OnChangedButtonDisableTextColor);
        public static void SetButonDisableTextColor(BindableObject view, Color disableTextColor)
        {
            view.SetValue(ButtonDisableTextColorProperty, disableTextColor);
        }
        public static Color GetButtonDisableTextColor(BindableObject view)
        {
            return (Color)view.GetValue(ButtonDisableTextColorProperty);
        }

        /// <summary>
        /// Insets for a Button's content, default a Thickness of 0 on every side.
        /// </summary>
        public static readonly BindableProperty ButtonContentEdgeInsetsProperty =
            BindableProperty.CreateAttached("ButtonContentEdgeInsets", typeof(Thickness), typeof(Controls), new Thickness(0), BindingMode.OneWay, null, OnChangedButtonContentEdgeInsets);
        public static void SetButtonContentEdgeInsets(BindableObject view, Thickness insets)
        {
            view.SetValue(ButtonContentEdgeInsetsProperty, insets);
        }
        public static Thickness GetButtonContentEdgeInsets(BindableObject view)
        {
            return (Thickness)view.GetValue(ButtonContentEdgeInsetsProperty);
        }

        /// <summary>
        /// Maximum line count for a Label; the default is 1, not 0, so a Label that never sets it
        /// reads back as one line.
        /// </summary>
        public static readonly BindableProperty LabelMaxLinesProperty =
            BindableProperty.CreateAttached("LabelMaxLines", typeof(int), typeof(Controls), 1, BindingMode.OneWay, null, OnChangedLabelMaxLines);
        public static void SetLabelMaxLines(BindableObject view, int labelMaxLines)
        {
            view.SetValue(LabelMaxLinesProperty, labelMaxLines);
        }
        public static int GetLabelMaxLines(BindableObject view)
        {
            return (int)view.GetValue(LabelMaxLinesProperty);
        }

        /// <summary>
        /// Label text colour, default Color.Transparent; only a Label gets the effect when it
        /// changes.
        /// </summary>
        public static readonly BindableProperty LabelTextColorProperty =
            BindableProperty.CreateAttached("LabelTextColor", typeof(Color), typeof(Controls), Color.Transparent, BindingMode.OneWay, null, OnChangedLabelTextColor);
        public static void SetLabelTextColor(BindableObject view, Color textColor)
        {
            view.SetValue(LabelTextColorProperty, textColor);
        }
        public static Color GetLabelTextColor(BindableObject view)
        {
            return (Color)view.GetValue(LabelTextColorProperty);
        }

        /// <summary>
        /// Label text colour for the highlighted state, default Color.Transparent.
        /// </summary>
        public static readonly BindableProperty LabelHilightedTextColorProperty =
            BindableProperty.CreateAttached("LabelHilightedTextColor", typeof(Color), typeof(Controls), Color.Transparent, BindingMode.OneWay, null, OnChangedLabelHilightedTextColor);
        public static void SetLabelHilightedTextColor(BindableObject view, Color hilightTextColor)
        {
            view.SetValue(LabelHilightedTextColorProperty, hilightTextColor);
        }
        public static Color GetLabelHilightedTextColor(BindableObject view)
        {
            return (Color)view.GetValue(LabelHilightedTextColorProperty);
        }

        #region handlers

        /// <summary>
        /// Runs after TouchDownCommand has changed: attaches the ControlEffect, then writes
        /// newValue back onto the element.
        /// </summary>
        static void OnChangedTouchDown(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (bindableView == null)
            {
                return;
            }
            // A ControlEffect is added only when Effects does not already hold one.
            AddControlEffect(element);
            // The write-back stores the value the property already holds; Xamarin.Forms raises the
            // change callback only when the new value differs from the old one, so this does not
            // run the callback again.
            SetTouchDownCommand(element, (ICommand)newValue);
        }
        /// <summary>
        /// Same steps as OnChangedTouchDown, for TouchUpOutsideCommand.
        /// </summary>
        static void OnChangedTouchUpOutside(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (bindableView == null)
            {
                return;
            }
            AddControlEffect(element);
            SetTouchUpOutsideCommand(element, (ICommand)newValue);
        }

        /// <summary>
        /// Same steps as OnChangedTouchDown, for TouchUpInsideCommand.
        /// </summary>
        static void OnChangedTouchUpInside(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (bindableView == null)
            {
                return;
            }
            AddControlEffect(element);
            SetTouchUpInsideCommand(element, (ICommand)newValue);
        }

        /// <summary>
        /// Attaches the effect for a highlight change on a Button, Image or Label only.
        /// </summary>
        static void OnChangedHilighted(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            // Returning early does not undo the assignment: the framework stores the value before
            // this callback runs, so an unsupported view such as a Frame keeps the flag but gets
            // no effect.
            if (element == null || (!(bindableView is Button) && !(bindableView is Image) && !(bindableView is Label)))
            {
                return;
            }
            AddControlEffect(element);
            // Unboxing is sound because a bool property never holds null.
            SetHilighted(element, (bool)newValue);
        }
        /// <summary>
        /// For a Button or Image only; a Label that sets BackGroundImageName keeps the value but
        /// gets no effect from this callback.
        /// </summary>
        static void OnChangedBackGroundImageName(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button) && !(bindableView is Image)))
            {
                return;
            }
            AddControlEffect(element);
            SetBackGroundImageName(element, (string)newValue);
        }
        /// <summary>
        /// Same Button or Image filter as OnChangedBackGroundImageName, for the highlighted image
        /// name.
        /// </summary>
        static void OnChangedHilightBackGroundImageName(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button) && !(bindableView is Image)))
            {
                return;
            }
            AddControlEffect(element);
            SetHilightBackGroundImageName(element, (string)newValue);
        }
        /// <summary>
        /// Button or Image only; newValue may be null when the stream is cleared, and the cast lets
        /// null through.
        /// </summary>
        static void OnChangedBackGroundImageStream(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button) && !(bindableView is Image)))
            {
                return;
            }
            AddControlEffect(element);
            SetBackGroundImageStream(element, (System.IO.Stream)newValue);
        }
        /// <summary>
        /// Same filter and null handling as OnChangedBackGroundImageStream, for the highlighted
        /// stream.
        /// </summary>
        static void OnChangedHighlightBackGroundImageStream(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button) && !(bindableView is Image)))
            {
                return;
            }
            AddControlEffect(element);
            SetHighlightBackGroundImageStream(element, (System.IO.Stream)newValue);
        }
        /// <summary>
        /// Narrower than the other image callbacks: only a Button qualifies for the disabled image
        /// name.
        /// </summary>
        static void OnChangedDisableBackGroundImageName(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button)))
            {
                return;
            }
            AddControlEffect(element);
            SetDisableBackGroundImageName(element, (string)newValue);
        }
        /// <summary>
        /// The broadest filter in this class: any View passes, so a Label, Image or layout all
        /// receive the effect.
        /// </summary>
        static void OnChangedShowImageShadow(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is View)))
            {
                return;
            }

            AddControlEffect(element);
            SetShowImageShadow(element, (bool)newValue);
        }
        /// <summary>
        /// Button only; Color is a struct, so newValue is never null here.
        /// </summary>
        static void OnChangedButtonTextColor(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button)))
            {
                return;
            }
            AddControlEffect(element);
            SetButtonTextColor(element, (Color)newValue);
        }
        /// <summary>
        /// Button only; the write-back goes through SetButtonHilightTextColor.
        /// </summary>
        static void OnChangedButtonHilightedTextColor(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button)))
            {
                return;
            }
            AddControlEffect(element);
            SetButtonHilightTextColor(element, (Color)newValue);
        }
        /// <summary>
        /// Button only; the write-back goes through SetButonDisableTextColor.
        /// </summary>
        static void OnChangedButtonDisableTextColor(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button)))
            {
                return;
            }
            AddControlEffect(element);
            SetButonDisableTextColor(element, (Color)newValue);
        }
        /// <summary>
        /// Button only; Thickness is a struct, so the unboxing cast always has a value.
        /// </summary>
        static void OnChangedButtonContentEdgeInsets(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Button)))
            {
                return;
            }
            AddControlEffect(element);
            SetButtonContentEdgeInsets(element, (Thickness)newValue);
        }
        /// <summary>
        /// Label only; for example, setting LabelMaxLines to 3 on a Label attaches the effect and
        /// stores 3, while the same value on a Button is stored but attaches nothing.
        /// </summary>
        static void OnChangedLabelMaxLines(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Label)))
            {
                return;
            }
            AddControlEffect(element);
            SetLabelMaxLines(element, (int)newValue);
        }
        /// <summary>
        /// Label only, for the normal text colour.
        /// </summary>
        static void OnChangedLabelTextColor(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Label)))
            {
                return;
            }
            AddControlEffect(element);
            SetLabelTextColor(element, (Color)newValue);
        }
        /// <summary>
        /// Label only, for the highlighted text colour.
        /// </summary>
        static void OnChangedLabelHilightedTextColor(BindableObject bindableView, object oldValue, object newValue)
        {
            var element = bindableView as Element;
            if (element == null || (!(bindableView is Label)))
            {
                return;
            }
            AddControlEffect(element);
            SetLabelHilightedTextColor(element, (Color)newValue);
        }
        /// <summary>
        /// Returns at the first effect that is a ControlEffect or a subclass of it, so however many
        /// of these properties are set on one element, this method adds at most one ControlEffect.
        /// For example, setting BackGroundImageName and then Hilighted on a Button adds the effect
        /// on the first call and finds it on the second.
        /// </summary>
        private static void AddControlEffect(Element element)
        {
            foreach (var effect in element.Effects)
            {
                if (effect is ControlEffect)
                {
                    return;
                }
            }
            // Adding to Effects is the point where the routing effect can be resolved to its
            // platform implementation for this element.
            element.Effects.Add(new ControlEffect());
        }
        #endregion

    }
}
