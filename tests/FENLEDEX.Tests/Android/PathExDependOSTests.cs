using System.IO;
using System.Linq;
using FENLEDEX.Android.Models.FileAccess;
using FENLEDEX.Models.FileAccess;
using Xunit;
using StubHost = Android.StubHost;

namespace FENLEDEX.Tests.Android
{
    [Collection("Phone")]
    public class PathExDependOSTests
    {
        /// <summary>
        /// Every folder a job asks the platform for is there (print history, printer files, cloud
        /// files, printer log, frames, a photo shared in from another app (MainActivity), the saved
        /// layout image (ApplicationLinkManager), the app's scoped storage (ImagePathUtils)), and the
        /// app tells its own files from the phone's shared pictures, which picks how a photo is read.
        /// </summary>
        [Fact]
        public void FoldersTheJobsAskForExistAndSortInternalFromShared()
        {
            using (new PhoneRoot())
            {
                var paths = new PathExDependOS_Android();
                var keys = new[]
                {
                    DirectoryKey.PrintHistory, DirectoryKey.TmpHistory, DirectoryKey.PrinterCP1500, DirectoryKey.PrinterQX10,
                    DirectoryKey.CloudLinkServices, DirectoryKey.CloudLinkTerms, DirectoryKey.CloudLinkDownloadImages,
                    DirectoryKey.TmpShare, DirectoryKey.PrinterLog, DirectoryKey.B2BFrame,
                    DirectoryKey.OpenFromOtherApp, DirectoryKey.EXPORT, DirectoryKey.ScopedInternalStrage,
                };
                var missing = keys.Where(k => string.IsNullOrEmpty(paths.GetDirectoryPath(k))).ToList();
                Assert.True(missing.Count == 0, "no folder for " + string.Join(", ", missing));

                var history = Path.Combine(paths.GetDirectoryPath(DirectoryKey.PrintHistory), "1.jpg");
                Assert.False(ImagePathUtils.IsExternalPath(history));
                Assert.True(ImagePathUtils.IsExternalPath(Path.Combine(StubHost.ExternalStorageDir, "DCIM", "a.jpg")));
            }
        }
    }
}
