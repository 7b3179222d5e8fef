// Stand-in for the maker's printer-log collection server (the exchange PrinterLogger and PrinterLogPesp name):
// open a session, take the form-encoded log, or cancel; every log received is kept in <root>/logs/.

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class PrinterLog
    {
        private const string Prefix = "/pesp/";

        private static readonly ConcurrentDictionary<string, bool> _sessions = new ConcurrentDictionary<string, bool>();

        public static bool Handle(HttpRequest request, HttpResponse response, string path)
        {
            if (!path.StartsWith(Prefix, StringComparison.Ordinal) || request.Method != "POST")
            {
                return false;
            }
            string session = request.Cookies["JSESSIONID"];
            switch (path.Substring(Prefix.Length))
            {
                case "GetProhVerListSc":
                {
                    string id = Guid.NewGuid().ToString("N").ToUpperInvariant();
                    _sessions[id] = true;
                    Answer(response, "0", "[ID]\r\n" + id + "\r\n");
                    return true;
                }
                case "PutLogFileSc":
                {
                    if (session == null || !_sessions.TryRemove(session, out _))
                    {
                        Answer(response, "1", string.Empty);
                        return true;
                    }
                    var form = Program.ReadParameters(request);
                    string log = Program.Get(form, "PLI");
                    if (string.IsNullOrEmpty(log))
                    {
                        Answer(response, "1", string.Empty);
                        return true;
                    }
                    string folder = Path.Combine(Program.Root, "logs");
                    Directory.CreateDirectory(folder);
                    string name = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + session + ".xml";
                    File.WriteAllText(Path.Combine(folder, name), log, new UTF8Encoding(false));
                    Console.WriteLine($"printer log saved: logs/{name} (TIMESTAMP {Program.Get(form, "TIMESTAMP")})");
                    Answer(response, "0", string.Empty);
                    return true;
                }
                case "CancelSc":
                {
                    if (session != null)
                    {
                        _sessions.TryRemove(session, out _);
                    }
                    Answer(response, "0", string.Empty);
                    return true;
                }
                default:
                    return false;
            }
        }

        private static void Answer(HttpResponse response, string returnCode, string more)
        {
            Program.WriteText(response, 200, "text/plain", "[RETURN_CODE]\r\n" + returnCode + "\r\n" + more);
        }
    }
}
