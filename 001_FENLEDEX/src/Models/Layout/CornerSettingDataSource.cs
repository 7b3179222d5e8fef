/*
 * Exposes a corner radius setting as bindable float properties and moves it between a print
 * settings object and the preference store. The public constructor fixes CornerMin and CornerMax
 * from the corner radius enumeration, then reads the current value. UpdatePrintSettings re-reads
 * Corner from a new settings object. ReflectPrintSettings writes Corner back into that same object
 * and into the preferences. ReflectPrintSettings needs a prior UpdatePrintSettings, which the
 * public constructor always performs.
 */
using System.Linq;
using System;

namespace FENLEDEX.Models.Layout
{
    using Library = FENLEDEX.Library;
    using Resources = FENLEDEX.Resources;

        public class CornerSettingDataSource : Common.Binding.BindableBase
    {
        private bool _isEditing;
        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                SetProperty(ref _isEditing, value);
            }
        }

        private bool _isInOperation;
        public bool IsInOperation
        {
            get
            {
                return _isInOperation;
            }
            set
            {
                SetProperty(ref _isInOperation, value);
            }
        }

        private float _cornerMin;
        public float CornerMin
        {
            get
            {
                return _cornerMin;
            }
            set
            {
                SetProperty(ref _cornerMin, value);
            }
        }

        private float _cornerMax;
        public float CornerMax
        {
            get
            {
                return _cornerMax;
            }
            set
            {
                SetProperty(ref _cornerMax, value);
            }
        }
        
        private float _corner;
        public float Corner
        {
            get
            {
                return _corner;
            }
            set
            {
                SetProperty(ref _corner, value);
            }
        }

        /// <summary>
        /// Set by UpdatePrintSettings and written to by ReflectPrintSettings, so both methods act
        /// on the same settings object.
        /// </summary>
        private Library.PrintSettings.PrintSettings _printSettingRef;

        private CornerSettingDataSource()
        {

        }

        public CornerSettingDataSource(Library.PrintSettings.PrintSettings printSetting)
            : this()
        {
            // The largest integer among the enumeration's defined members becomes the upper bound.
            // Cast<int> unboxes each value, which only works if the enum's underlying type is int.
            CornerMax = Enum.GetValues(typeof(Library.PrintCapabilities.CornerRadius)).Cast<int>().Max();
            CornerMin = (int)Library.PrintCapabilities.AttributesExt.GetCornerRadiusMinimum();
            UpdatePrintSettings(printSetting);
        }

        public void UpdatePrintSettings(Library.PrintSettings.PrintSettings printSetting)
        {
            _printSettingRef = printSetting;

            // Attributes are parsed for printer type F, and Corner takes the integer value of the
            // resulting CornerRadius.
            var attributes = new Library.Layout.PrintAttributes(_printSettingRef.Attributes, Library.Constants.PrinterTypeConstans.PrinterType.F);
            Corner = ToCornerValue(attributes.CornerRadius);
        }

        public void ReflectPrintSettings()
        {
            const Library.PrintCapabilities.AttributeKey cornerKeyType =
                Library.PrintCapabilities.AttributeKey.BorderlessPrintingCornerType;
            // The stored string is the name that ToString gives for the enum member chosen by
            // ToCornerRadius, not the numeric value.
            var cornerValueString = ToCornerRadius(Corner).ToString();

            _printSettingRef.SetStringValue(cornerKeyType, cornerValueString);

            // The same string is saved in the preferences under the settings' category and the
            // corner type key.
            Preference.PrintSettingsPreference.Set(_printSettingRef.Category, cornerKeyType, cornerValueString);
        }

        private Library.PrintCapabilities.CornerRadius ToCornerRadius(float value)
        {
            // (int)value truncates toward zero, so a Corner of 3.9 is checked as 3. A value that
            // is not a defined member falls through to the minimum radius.
            if (Enum.IsDefined(typeof(Library.PrintCapabilities.CornerRadius), (int)value))
            {
                return (Library.PrintCapabilities.CornerRadius)Enum.ToObject(typeof(Library.PrintCapabilities.CornerRadius), (int)value);
            }

            return Library.PrintCapabilities.AttributesExt.GetCornerRadiusMinimum();
        }

        /// <summary>
        /// Returns the member's integer value as a float, which ToCornerRadius turns back into the
        /// same member.
        /// </summary>
        private float ToCornerValue(Library.PrintCapabilities.CornerRadius cornerRadius)
        {
            return (int)cornerRadius;
        }
    }
}
