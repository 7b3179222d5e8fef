/*
 * Reads the EULA text for the current locale from an embedded UTF-8 resource and returns an empty
 * string in place of null.
 */
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace FENLEDEX.Resources.Eula {
	public static class Eula {
		/// <summary>
		/// Geting Eula Description
		/// </summary>
		/// <returns>Eula Description</returns>
		public static string Get() {

			// For example, identifier "ja" gives FENLEDEX.Resources.Eula.Eula_ja.txt.
			var fileName = "FENLEDEX.Resources.Eula.Eula_" + Resources.Localize.LocalizeStrings.LocaleIdentifer + ".txt";

			var assembly = Assembly.GetExecutingAssembly();
			var sr = new StreamReader(assembly.GetManifestResourceStream(fileName), System.Text.Encoding.GetEncoding("utf-8"));
			string eula = sr?.ReadToEnd();
			sr?.Close();

			return eula ?? "";
		}
	}
}
