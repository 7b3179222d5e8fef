/*
 * Keeps the behavior's BindingContext in step with the view it is attached to, so its bindable
 * properties resolve against the view's data. Attaching stores the view and subscribes to its
 * context changes. Each change re-reads the context through AssociatedObject. Detaching
 * unsubscribes and clears AssociatedObject.
 */
using System;
using Xamarin.Forms;

namespace FENLEDEX.Views.Behavior
{
    /// <summary>
    /// Behavior whose bindable properties bind against the attached view's BindingContext, and
    /// which exposes the view it is attached to.
    /// </summary>
    public abstract class BaseBindingBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            // A null context is skipped here, and the behavior keeps its own until the view's
            // context is set and raises the change event.
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject?.BindingContext;
        }
    }
}
