/*
 * Round-trips print settings through PrintSettingsPreference, storing each attribute per category
 * and key and reading the values back into freshly built settings. A second test shows that the
 * layout type is stored per category, while a key such as FrameType reads the same from any
 * category and is cleared by ResetOldPreference.
 */
using System.Linq;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Preference;
using FENLEDEX.Tests.Library;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.AppTests
{
    /// <summary>Print settings kept through the preference service the app registers (SharedPreferences on the phone).</summary>
    [Collection("App")]
    public class PreferenceTests
    {
        [Fact]
        public void Print_settings_come_back_from_the_preferences()
        {
            PrintSettings saved = TestPhoto.Settings(PrinterType.CP1500, LayoutType.Single, PaperType.P);
            // The keys are copied with ToList, so the loop does not enumerate Attributes while
            // SetStringValue changes it.
            foreach (var key in saved.Attributes.Keys.ToList())
            {
                // Each key takes the last value of its list before being stored.
                saved.SetStringValue(key, saved.GetStringValueList(key).Last());
            }
            foreach (var pair in saved.Attributes)
            {
                PrintSettingsPreference.Set(saved.Category, pair.Key, pair.Value);
            }

            PrintSettings restored = TestPhoto.Settings(PrinterType.CP1500, LayoutType.Single, PaperType.P);
            foreach (var key in restored.Attributes.Keys.ToList())
            {
                // The fresh setting's own value is passed as Get's third argument.
                restored.SetStringValue(key, PrintSettingsPreference.Get(restored.Category, key, restored.Attributes[key]));
            }
            // Both sides are sorted by key, so the comparison does not depend on dictionary order.
            Assert.Equal(saved.Attributes.OrderBy(p => p.Key), restored.Attributes.OrderBy(p => p.Key));
        }

        [Fact]
        public void Layout_is_kept_per_category_and_survives_the_reset_of_shared_settings()
        {
            PrintSettingsPreference.Set(LayoutCategory.Nup, AttributeKey.LayoutType, LayoutType.Nup_4.ToString());
            PrintSettingsPreference.Set(LayoutCategory.Bookmark, AttributeKey.LayoutType, LayoutType.Bookmark.ToString());
            // FrameType is written only under Nup, yet it is read back under Bookmark below, which
            // shows the value is shared across categories.
            PrintSettingsPreference.Set(LayoutCategory.Nup, AttributeKey.FrameType, "Shared");

            Assert.Equal(LayoutType.Nup_4.ToString(), PrintSettingsPreference.Get(LayoutCategory.Nup, AttributeKey.LayoutType));
            Assert.Equal(LayoutType.Bookmark.ToString(), PrintSettingsPreference.Get(LayoutCategory.Bookmark, AttributeKey.LayoutType));
            Assert.Equal("Shared", PrintSettingsPreference.Get(LayoutCategory.Bookmark, AttributeKey.FrameType));

            // After the reset, the shared FrameType reads as empty, while the Nup layout type
            // stored earlier is still there.
            PrintSettingsPreference.ResetOldPreference();
            Assert.Equal(string.Empty, PrintSettingsPreference.Get(LayoutCategory.Nup, AttributeKey.FrameType));
            Assert.Equal(LayoutType.Nup_4.ToString(), PrintSettingsPreference.Get(LayoutCategory.Nup, AttributeKey.LayoutType));
        }
    }
}
