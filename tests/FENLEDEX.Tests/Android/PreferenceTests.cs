using FENLEDEX.Android.Models.Preference;
using Xunit;

namespace FENLEDEX.Tests.Android
{
    [Collection("Phone")]
    public class PreferenceTests
    {
        /// <summary>
        /// What one instance saves (as the printer choice and the history switch are saved) a new
        /// instance on the same phone reads back; a removed key gives the caller's default again.
        /// </summary>
        [Fact]
        public void SavedValuesAreReadByANewInstance()
        {
            using (new PhoneRoot())
            {
                var first = new Preference();
                first.Initialize(new AppContextService());
                Assert.True(first.SetString("PrinterType", "CP1500"));
                Assert.True(first.SetBool("IsSavePrintHistory", true));

                var second = new Preference();
                second.Initialize(new AppContextService());
                Assert.Equal("CP1500", second.GetString("PrinterType", "None"));
                Assert.True(second.GetBool("IsSavePrintHistory", false));

                second.RemoveObject("PrinterType");
                Assert.Equal("None", first.GetString("PrinterType", "None"));
            }
        }
    }
}
