// Placeholder for the namespace FFImageLoading.Forms.Platform (FFImageLoading.Forms package), which the
// shared app imports; its renderer (CachedImageRenderer) is in the Android stand-in.
namespace FFImageLoading.Forms.Platform
{
    internal static class PlatformNamespace
    {
    }
}
