/*
 * Connects a slider to a two-way bindable float corner value: it snaps positions the user sets to
 * whole steps and keeps outside updates from echoing back. When Corner changes, its callback
 * pushes the value into the slider while _isPropertyChanging is set. When the user moves the
 * slider, the value is rounded and written into Corner. CornerMin and CornerMax set the slider's
 * range, and the drag start and end events report through IsInOperation whether a drag is under
 * way.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using Xamarin.Essentials;
using FENLEDEX.Library.Log;
using System.Runtime.CompilerServices;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CornerOperationView : ContentView
    {
        /// <summary>
        /// Step that slider values snap to. With 1.0, a value of 2.6 becomes Math.Round(2.6 / 1.0)
        /// * 1.0 = 3, and 2.5 becomes 2, because Math.Round rounds midpoints to even by default.
        /// </summary>
        const float SLIDER_INTERVAL = 1.0F;

        /// <summary>
        /// True while Corner's change callback is writing into the slider, so SliderValueChanged
        /// ignores the resulting event instead of rounding it and writing it back into Corner.
        /// </summary>
        bool _isPropertyChanging = false;

        #region bindable property
        public static readonly BindableProperty CornerProperty =
        BindableProperty.Create(propertyName: "Corner",
                                returnType: typeof(float),
                                declaringType: typeof(CornerOperationView),
                                defaultValue: 0F,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var layoutOperationView = bindable as CornerOperationView;
                                    try
                                    {
                                        // Set before touching the slider because assigning
                                        // cornerSlider.Value can raise ValueChanged. The finally
                                        // block clears the flag even if the conversion or
                                        // assignment throws.
                                        layoutOperationView._isPropertyChanging = true;

                                        // Slider.Value is a double, so the boxed float is
                                        // converted first.
                                        var newValueFloat = System.Convert.ToDouble(newValue);
                                        layoutOperationView.cornerSlider.Value = newValueFloat;
                                    }
                                    finally
                                    {
                                        layoutOperationView._isPropertyChanging = false;
                                    }
                                }
                            );
        public float CornerMin
        {
            get { return (float)GetValue(CornerMinProperty); }
            set { SetValue(CornerMinProperty, value); }
        }

        public static readonly BindableProperty CornerMinProperty =
        BindableProperty.Create(propertyName: "CornerMin",
                                returnType: typeof(float),
                                declaringType: typeof(CornerOperationView),
                                defaultValue: 0F,
                                defaultBindingMode: BindingMode.OneWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var layoutOperationView = bindable as CornerOperationView;
                                    var valueFloat = System.Convert.ToDouble(newValue);

                                    // The bound minimum is forwarded straight to the slider's
                                    // Minimum.
                                    layoutOperationView.cornerSlider.Minimum = valueFloat;
                                }
                               );
        public float CornerMax
        {
            get { return (float)GetValue(CornerMaxProperty); }
            set { SetValue(CornerMaxProperty, value); }
        }

        public static readonly BindableProperty CornerMaxProperty =
        BindableProperty.Create(propertyName: "CornerMax",
                                returnType: typeof(float),
                                declaringType: typeof(CornerOperationView),
                                defaultValue: 0F,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var layoutOperationView = bindable as CornerOperationView;
                                    var valueFloat = System.Convert.ToDouble(newValue);

                                    // The bound maximum is forwarded straight to the slider's
                                    // Maximum.
                                    layoutOperationView.cornerSlider.Maximum = valueFloat;
                                }
                               );
        #endregion

        public float Corner
        {
            get { return (float)GetValue(CornerProperty); }
            set { SetValue(CornerProperty, value); }
        }

        /// <summary>
        /// OneWayToSource means the control only reports drag state outward, and a value set on the
        /// bound source does not flow into this property.
        /// </summary>
        public static readonly BindableProperty IsInOperationProperty =
        BindableProperty.Create(propertyName: "IsInOperation",
                                returnType: typeof(bool),
                                declaringType: typeof(CornerOperationView),
                                defaultValue: false,
                                defaultBindingMode: BindingMode.OneWayToSource);
        public bool IsInOperation
        {
            get { return (bool)GetValue(IsInOperationProperty); }
            set { SetValue(IsInOperationProperty, value); }
        }

        public CornerOperationView()
        {
            DebugLog.Verbose(this, "Called Constructor");
            InitializeComponent();
        }

        /// <summary>
        /// Only logs, which gives a trace of when instances are finalized.
        /// </summary>
        ~CornerOperationView()
        {
            DebugLog.Verbose(this, "Called Destructor");
        }

        #region event handler
        void SliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                var slider = (sender as Slider);
                // Skips events raised by Corner's own change callback; see _isPropertyChanging.
                if (slider != null && !_isPropertyChanging)
                {
                    var tmpValue = (float)(Math.Round((e.NewValue / SLIDER_INTERVAL)) * SLIDER_INTERVAL);

                    // Snaps the thumb to the rounded value. Any event this raises carries an
                    // already rounded value, which rounds to itself, so the update settles.
                    slider.Value = tmpValue;
                    // Corner is written only when the rounded value differs, so moves within the
                    // same step don't re-trigger Corner's change callback and its bindings.
                    if (Corner != tmpValue)
                    {
                        Corner = tmpValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so a failing update does not escape the UI
                // event handler.
                DebugLog.Error(this, ex);
            }
        }

        void DragStarted(object sender, EventArgs eventArgs)
        {
            try
            {
                // Marks a drag in progress until DragCompleted clears it.
                IsInOperation = true;
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
        }

        void DragCompleted(object sender, EventArgs eventArgs)
        {
            try
            {
                IsInOperation = false;
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
        }
        #endregion
    }
}
