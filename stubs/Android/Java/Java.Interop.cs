// Stand-in for the Java.Interop namespace (Xamarin.Android's Java interop helpers). Nothing in it is
// called; it exists so that `using Java.Interop;` compiles.
namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
    }
}
