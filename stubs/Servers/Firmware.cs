// Stand-in for the maker's firmware download server: the catalogue (URL table) that PrinterFirmupService reads,
// the detail document of each printer's firmware, the firmware file and its change / caution / EULA pages, all
// made from what <root>/firmware/<usbid>/ holds (see Program.cs).

using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class Firmware
    {
        private const string Prefix = "/rmds/ic/firmware/";
        private const string CatalogueName = "selphy_urltable.xml";
        private const string DetailName = "detail.xml";

        public static bool Handle(HttpRequest request, HttpResponse response, string path)
        {
            if (!path.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return false;
            }
            string folder = Path.Combine(Program.Root, "firmware");
            string rest = path.Substring(Prefix.Length);
            string baseUrl = Program.BaseUrl(request) + Prefix;

            if (rest == CatalogueName)
            {
                var text = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<firmwarelist>\n");
                if (Directory.Exists(folder))
                {
                    foreach (var printer in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
                    {
                        string id = Path.GetFileName(printer);
                        var latest = Latest(printer);
                        if (latest != null)
                        {
                            text.Append($"  <item id=\"{X(id)}\" version=\"{X(latest.Item1)}\">" +
                                        $"<url>{X(baseUrl + Uri.EscapeDataString(id) + "/" + DetailName)}</url></item>\n");
                        }
                    }
                }
                text.Append("</firmwarelist>\n");
                Program.WriteText(response, 200, "application/xml", text.ToString());
                return true;
            }

            var parts = rest.Split('/');
            if (parts.Length != 2)
            {
                return false;
            }
            string printerFolder = Program.SafePath(folder, parts[0]);
            if (printerFolder == null || !Directory.Exists(printerFolder))
            {
                return false;
            }
            if (parts[1] == DetailName)
            {
                var latest = Latest(printerFolder);
                if (latest == null)
                {
                    return false;
                }
                string url = baseUrl + Uri.EscapeDataString(parts[0]) + "/";
                string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                             $"<item id=\"{X(parts[0])}\" version=\"{X(latest.Item1)}\">" +
                             $"<firmware>{X(url + Uri.EscapeDataString(Path.GetFileName(latest.Item2)))}</firmware>" +
                             $"<filesize>{new FileInfo(latest.Item2).Length}</filesize>" +
                             $"<changes>{X(url + "change.html")}</changes>" +
                             $"<eula>{X(url + "eula.html")}</eula>" +
                             $"<caution>{X(url + "caution.html")}</caution></item>\n";
                Program.WriteText(response, 200, "application/xml", xml);
                return true;
            }
            return Program.ServeFile(response, Program.SafePath(printerFolder, parts[1]));
        }

        /// <summary>The highest (version, file) among the folder's &lt;version&gt;.cnn files, or null.</summary>
        private static Tuple<string, string> Latest(string printerFolder)
        {
            return Directory.GetFiles(printerFolder, "*.cnn")
                .Select(f => Tuple.Create(Path.GetFileNameWithoutExtension(f), f))
                .Where(t => Version.TryParse(t.Item1, out _))
                .OrderByDescending(t => Version.Parse(t.Item1))
                .FirstOrDefault();
        }

        private static string X(string text)
        {
            return SecurityElement.Escape(text);
        }
    }
}
