/*
 * Lets any view carry an automation id: setting the attached Id property adds a routing effect,
 * and Xamarin.Forms looks up its platform implementation by the name FENLEDEX.Automation.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Effects
{
#pragma warning disable
    public static class Automation
    {
        public static readonly BindableProperty IdProperty = BindableProperty.CreateAttached("Id", typeof(string), typeof(Automation), defaultValue: "",
                                                    propertyChanged: OnIdChanged);

        public static void SetId(BindableObject view, string id)
        {
            view.SetValue(IdProperty, id);
        }

        public static string GetId(BindableObject view)
        {
            return (string)view.GetValue(IdProperty);
        }

        /// <summary>
        /// Non-View targets and null ids are skipped, so no effect is added for them.
        /// </summary>
        static void OnIdChanged(BindableObject bindableView, object oldValue, object newValue)
        {
            View view = bindableView as View;
            if (view is null)
                return;
            string autId = (string)newValue;
            if (autId is null)
                return;
            view.Effects.Add(new AutomationEffect());

            SetId(view, autId);
        }
    }


    class AutomationEffect : RoutingEffect
    {
        /// <summary>
        /// This string must equal the platform's registered group and effect names; otherwise no
        /// platform effect is found.
        /// </summary>
        public AutomationEffect() : base("FENLEDEX.Automation")
        {
        }
    }
}
