/*
 * Reads, writes and clears print setting values kept as strings in the preference store obtained
 * through DependencyService. Keys are built from the attribute name, and only LayoutType is stored
 * separately for each layout category.
 */
using FENLEDEX.Library.Preference;
using FENLEDEX.Library.PrintCapabilities;
using Xamarin.Forms;

using PreferenceKeyString = System.String;
using PreferenceValue = System.String;

namespace FENLEDEX.Models.Preference
{
    public static class PrintSettingsPreference
    {
        public static PreferenceValue Get(LayoutCategory layoutCategory, AttributeKey attributeKey,PreferenceValue defaultValue=null)
        {
            PreferenceKeyString key = GetPrefarenceKey(layoutCategory, attributeKey);
            // A null default is replaced by an empty string before it is handed to GetString.
            return DependencyService.Get<IPreference>().GetString(key, defaultValue ?? string.Empty);
        }
        public static void Set(LayoutCategory layoutCategory, AttributeKey attributeKey, PreferenceValue value)
        {
            PreferenceKeyString key = GetPrefarenceKey(layoutCategory, attributeKey);
            DependencyService.Get<IPreference>().SetString(key, value);
        }

        private static PreferenceKeyString GetPrefarenceKey(LayoutCategory layoutCategory, AttributeKey attributeKey)
        {
            // For example, LayoutType with a category named X gives the key LayoutTypeX, while any
            // other attribute, such as DateType, gives DateType for every category.
            bool isCategorySeparateMode = (attributeKey == AttributeKey.LayoutType);
            PreferenceKeyString key = attributeKey.ToString();
            if (isCategorySeparateMode)
            {
                key += layoutCategory.ToString();
            }
            return key;
        }

        public static void ResetOldPreference()
        {
            IPreference p = DependencyService.Get<IPreference>();
            foreach (AttributeKey item in AttributeKey.GetValues(typeof(AttributeKey)))
            {
                // Unknown and Unsupported never carry a saved value, and "PrinterType" is the key the
                // chosen printer is kept under (PrinterDataModel), so they are skipped.
                if (item == AttributeKey.Unknown || item == AttributeKey.Unsupported || item == AttributeKey.PrinterType)
                    continue;
                // Removes the key made of the plain attribute name. For LayoutType, that key has
                // no category suffix, so the per-category keys written by Set are left in place.
                PreferenceKeyString key = item.ToString();
                p.RemoveObject(key);
            }
        }
    }
}
