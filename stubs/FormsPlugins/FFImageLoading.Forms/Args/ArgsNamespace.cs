// Placeholder for the namespace FFImageLoading.Args (FFImageLoading package). The app imports it but uses
// none of its types, so this only makes the namespace exist.
namespace FFImageLoading.Args
{
    internal static class ArgsNamespace
    {
    }
}
