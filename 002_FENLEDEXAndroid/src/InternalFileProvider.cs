/*
 * Declares a non-exported FileProvider under the authority FENLEDEXProvider, whose shareable paths
 * come from the filepaths XML resource and which can grant Uri permissions.
 */
using AndroidX.Core.Content;

#nullable enable
namespace FENLEDEX.Android
{
    [global::Android.Content.ContentProvider(new[] { "FENLEDEXProvider" }, Name = "jp.co.selnevel.ic.photolayout.InternalFileProvider", GrantUriPermissions = true, Exported = false)]
    [global::Android.App.MetaData("android.support.FILE_PROVIDER_PATHS", Resource = "@xml/filepaths")]
    public class InternalFileProvider : FileProvider
    {
        public InternalFileProvider() { }
    }
}
