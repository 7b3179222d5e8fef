/*
 * Registers the effect as "FENLEDEX.Automation" and gives the native control the Android view id
 * whose constant in Resource.Id has the same name as the element's Automation id. The id is
 * applied when the effect attaches and again whenever that attached property changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("FENLEDEX")]
[assembly: Xamarin.Forms.ExportEffect(typeof(FENLEDEX.Android.Views.Effects.AutomationEffect), "Automation")]

namespace FENLEDEX.Android.Views.Effects
{
    public class AutomationEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            UpdateId();
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            if (args.PropertyName == FENLEDEX.Views.Effects.Automation.IdProperty.PropertyName)
            {
                UpdateId();
            }
        }

        private void UpdateId()
        {
            // The id string is used as a field name; for example, an id "textTitle" would resolve
            // to the constant Resource.Id.textTitle.
            var id = FENLEDEX.Views.Effects.Automation.GetId(Element);

            try
            {
                var resourceType = typeof(Resource.Id);
                // GetField returns null when no such constant exists, so the next line throws and
                // control passes to the catch, where only a log entry is written and the control
                // keeps its current id.
                var field = resourceType.GetField(id);
                var rawValue = field.GetRawConstantValue();
                int androidResourceId = (int)rawValue;
                Control.Id = androidResourceId;
            }
            catch(Exception ex)
            {
                Library.Log.DebugLog.Info(this,"not define automationId:"+id);
                Library.Log.DebugLog.Info(this,"exception:"+ex.Message);
            }
        }
    }
}
