/*
 * Declares an exception category enum, None being its zero default, and an interface for platform
 * screen metrics, a tablet check and font names.
 */
namespace FENLEDEX.Common
{
    public enum ExceptionType {
        None,
        Cancel,
        General,
        FileNotFound,
        FileIO,
    }

    public interface IUIInfo
    {
        bool IsTablet();
        float ScreenScale();
        float ScreenWidth();

        string SansSarifFontName { get; }
        string MonospaceFontName { get; }
        string CursiveFontName { get; }
        string VerdanaFontName { get; }
    }
}
