// Stand-in for Xamarin.Forms.Platform.Android's renderer and effect bases: a renderer is a view group
// that follows its Forms element (ElementChanged, property changes, effects attached to its native
// control, its bounds as the view's place in its parent) and holds the renderers of the element's
// children, made as children come and disposed as they go; Platform makes the renderer registered
// for an element (ExportRenderer) or a default one; the button, image, editor and web view renderers
// make their native control and keep its text in step; the colour and font conversions.
using System;
using System.ComponentModel;
using System.Linq;
using Android;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AEditText = Android.Widget.EditText;
using AImageView = Android.Widget.ImageView;
using AView = Android.Views.View;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals)
        {
        }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>Renderers of elements: made through the Registrar, kept on the element.</summary>
    public static class Platform
    {
        internal static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value)
        {
            bindable.SetValue(RendererProperty, value);
            if (value != null)
            {
                bindable.IsPlatformEnabled = true;
            }
        }

        /// <summary>The renderer registered for the element's type (or a base type), else a default one,
        /// following the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Internals.Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            SetRenderer(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider, IRegisterable where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>The view an effect works on.</summary>
        internal virtual AView EffectControl => this;

        /// <summary>Follows the element: its property changes reach OnElementPropertyChanged and its
        /// effects attach to this renderer.</summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChangedHandler;
                Unpackage(old);
                if (old.EffectControlProvider == this)
                {
                    old.EffectControlProvider = null;
                }
            }
            Element = element;
            if (element != null)
            {
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                {
                    OnChildAdded(element, new ElementEventArgs(child));
                }
                element.ChildAdded += OnChildAdded;
                element.ChildRemoved += OnChildRemoved;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChangedHandler;
                element.EffectControlProvider = this;
                UpdateLayout();
            }
        }

        private void OnElementPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "X" || e.PropertyName == "Y" || e.PropertyName == "Width" || e.PropertyName == "Height")
            {
                UpdateLayout();
            }
            OnElementPropertyChanged(sender, e);
        }

        /// <summary>Places this view in its parent at the element's bounds (in pixels).</summary>
        private void UpdateLayout()
        {
            var e = Element;
            var d = (double)StubHost.Density;
            if (e != null && e.Width >= 0 && e.Height >= 0)
            {
                Layout((int)(e.X * d), (int)(e.Y * d), (int)((e.X + e.Width) * d), (int)((e.Y + e.Height) * d));
            }
        }

        private void OnChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement child && Platform.GetRenderer(child) == null)
            {
                AddView(Platform.CreateRendererWithContext(child, Context).View);
            }
        }

        private void OnChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement child)
            {
                DisposeRenderer(child);
            }
        }

        private void DisposeRenderer(VisualElement child)
        {
            var renderer = Platform.GetRenderer(child);
            if (renderer != null)
            {
                RemoveView(renderer.View);
                renderer.Dispose();
                Platform.SetRenderer(child, null);
            }
        }

        private void Unpackage(TElement element)
        {
            element.ChildAdded -= OnChildAdded;
            element.ChildRemoved -= OnChildRemoved;
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
            {
                DisposeRenderer(child);
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        /// <summary>
        /// This is empty in this stub, so the bounds handled above are the only property applied.
        /// Xamarin.Forms also keeps the native view's background colour in step, and its tracker
        /// follows visibility, opacity and transforms.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(EffectControl);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChangedHandler;
                Unpackage(Element);
                if (Element.EffectControlProvider == this)
                {
                    Element.EffectControlProvider = null;
                }
                if (Platform.GetRenderer(Element) == this)
                {
                    Platform.SetRenderer(Element, null);
                }
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        internal override AView EffectControl => (AView)Control ?? this;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            if (control != null)
            {
                AddView(control, 0);
                control.Layout(0, 0, Width, Height);
            }
        }

        /// <summary>The native control fills the renderer.</summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            Control?.Layout(0, 0, right - left, bottom - top);
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var button = new AButton(Context);
                button.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
                SetNativeControl(button);
            }
            if (e.NewElement != null)
            {
                // In this stub only the text and enabled state reach the native button, while
                // Xamarin.Forms also applies the text colour, font, image and padding.
                Control.Text = e.NewElement.Text;
                Control.Enabled = e.NewElement.IsEnabled;
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null)
            {
                return;
            }
            if (e.PropertyName == Button.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                Control.Enabled = Element.IsEnabled;
            }
        }
    }

    public class ImageRenderer : ViewRenderer<Image, AImageView>
    {
        public ImageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            if (e.NewElement != null && Control == null)
            {
                // The image's Source is never loaded in this stub, so the view stays empty, while
                // Xamarin.Forms loads and shows it.
                SetNativeControl(new AImageView(Context));
            }
            base.OnElementChanged(e);
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, AEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (e.NewElement != null && Control == null)
            {
                // Nothing here sends the user's typing back to Editor.Text, while Xamarin.Forms
                // updates the element as the text changes.
                SetNativeControl(new AEditText(Context));
            }
            if (e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == Editor.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                // The web view's Source is never loaded in this stub, unlike Xamarin.Forms, which
                // loads the URL or HTML it names.
                SetNativeControl(new AWebView(Context));
            }
            base.OnElementChanged(e);
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }
    }

    public class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            // This returns the reused view or an empty FrameLayout and renders nothing of the
            // cell, and ViewCellRenderer keeps this. In Xamarin.Forms, ViewCellRenderer renders
            // the cell's View into the row.
            return convertView ?? new global::Android.Widget.FrameLayout(context);
        }
    }

    public class ViewCellRenderer : CellRenderer
    {
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }

    public static class FontExtensions
    {
        public static TypefaceStyle ToTypefaceStyle(this FontAttributes attrs)
        {
            var style = TypefaceStyle.Normal;
            if ((attrs & FontAttributes.Bold) != 0)
            {
                style |= TypefaceStyle.Bold;
            }
            if ((attrs & FontAttributes.Italic) != 0)
            {
                style |= TypefaceStyle.Italic;
            }
            return style;
        }
    }
}
