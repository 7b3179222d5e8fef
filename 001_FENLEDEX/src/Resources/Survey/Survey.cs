/*
 * Reads the survey text for the current locale from a resource embedded in the running assembly.
 * It returns an empty string when no resource exists for that locale.
 */
using System.IO;
using System.Reflection;
using System.Text;
using FENLEDEX.Library.Log;
using FENLEDEX.Resources.Localize;

namespace FENLEDEX.Resources.Survey
{
    public static class Survey
    {

        public static string Get()
        {
            var filename = "FENLEDEX.Resources.Survey.Survey_" + LocalizeStrings.LocaleIdentifer + ".txt";

            // The resource name is built from the locale identifier, so a locale without a
            // matching survey file gives null here.
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename);
            if (stream == null)
                return "";

            var reader = new StreamReader(
                            stream,
                            Encoding.GetEncoding("utf-8"));

            string content = null;
            content = reader?.ReadToEnd();
            reader?.Close();

            return content ?? "";
        }
    }
}
