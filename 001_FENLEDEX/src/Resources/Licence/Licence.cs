/*
 * Reads the licence text for the running platform from an embedded UTF-8 resource, choosing the
 * Android file or the iOS file.
 */
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace FENLEDEX.Resources.Licence {
	public static class Licence {

		private const string ResourceNameSpace = "FENLEDEX.Resources.Licence.";

		/// <summary>
		/// Geting Licence Description
		/// </summary>
		/// <returns>Licence Description</returns>
		public static string Get() {

			var licence = "";
			Assembly assembly = Assembly.GetExecutingAssembly();

			var platform = Device.RuntimePlatform;
			var licenceResourceName = "";
			if (platform == Device.Android) {
				licenceResourceName = ResourceNameSpace + "License_Android.txt";
			} else if(platform == Device.iOS) {
				licenceResourceName = ResourceNameSpace + "License_iOS.txt";
			}

			// On any other platform no resource name is set, so the read is skipped and the method
			// returns an empty string.
			if (!string.IsNullOrEmpty(licenceResourceName)) {
				var sr = new StreamReader(assembly.GetManifestResourceStream(licenceResourceName), System.Text.Encoding.GetEncoding("utf-8"));
				licence = sr?.ReadToEnd();
				sr?.Close();
			}

			return licence ?? "";
		}
	}
}
