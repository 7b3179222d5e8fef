// Stand-in for the maker's web services that can't be had here: the firmware catalogue and files, the
// printer-log upload, the cloud photo API with its sign-in, and the app store's details page of the app. One
// small HTTP server (Kestrel, from the shared framework) on 127.0.0.1 that serves what a folder holds; every
// `*.example` host the app names maps to it.
//
//   dotnet run --project stubs/Servers -- --root <folder> [--port N] [--bind 127.0.0.1]     (port 8080 by default)
//
// Folder layout (<root>):
//   firmware/<usbid>/<version>.cnn        the firmware file of one printer (usbid as in
//                                         PrinterFirmupServiceConstants, e.g. 32f2, 3302; version like 1.2.0.0;
//                                         the highest version in the folder is offered)
//   firmware/<usbid>/change.html          the change, caution and licence pages the app downloads with it
//   firmware/<usbid>/caution.html
//   firmware/<usbid>/eula.html
//   logs/                                 printer logs received (written by the server, one .xml per upload)
//   photos/<album>/<file>                 the cloud photos: subfolders are albums (.jpg .jpeg .png .heic .heif)
//   store/<package id>.html               the app store's details page of an app (the app reads its version
//                                         from itemprop="softwareVersion", e.g. <div itemprop="softwareVersion">1.2.0</div>)
//   pages/<path>                          any other page a browser is sent to (privacy, manual, terms:
//                                         pages/terms/eula.html, pages/terms/privacy.html); a path ending in /
//                                         gives its index.html
//
// Endpoints (paths as the app's addresses name them). The server speaks plain http, so the settings give http://
// addresses; any Host header is answered (127.0.0.1:N or a *.example name mapped here) and the links handed out
// use that Host. The printer's own history API (192.168.0.1:52280/scapi/prt_hist/) is the printer's, not here.
//   GET  /rmds/ic/firmware/selphy_urltable.xml   catalogue <firmwarelist><item id version><url/></item>...
//   GET  /rmds/ic/firmware/<usbid>/detail.xml    <item id version><firmware/><filesize/><changes/><eula/><caution/>
//   GET  /rmds/ic/firmware/<usbid>/<file>        the firmware file or one of its pages
//   POST /pesp/GetProhVerListSc                  "[RETURN_CODE]\r\n0\r\n[ID]\r\n<session>\r\n"
//   POST /pesp/PutLogFileSc                      form PLI=<xml>&TIMESTAMP=..., Cookie JSESSIONID=<session>;
//                                                saves the xml to logs/, "[RETURN_CODE]\r\n0\r\n" (1 for an
//                                                unknown session or an empty PLI)
//   POST /pesp/CancelSc                          ends the session, "[RETURN_CODE]\r\n0\r\n"
//   /auth/... and /api/...                       the cloud photo API and its sign-in, see CloudPhotos.cs
//   GET  /store/apps/details?id=<package id>     store/<package id>.html, else 404
//   GET  anything else                           pages/<path>, else 404

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Servers
{
    public static class Program
    {
        public static string Root { get; private set; }

        public static int Main(string[] args)
        {
            string root = null;
            string bind = "127.0.0.1";
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--root": root = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--bind": bind = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            if (root == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: Servers --root <folder> [--port N] [--bind 127.0.0.1]");
                return 2;
            }
            Root = Path.GetFullPath(root);
            Directory.CreateDirectory(Root);

            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options =>
            {
                options.AllowSynchronousIO = true;
                options.Listen(IPAddress.Parse(bind), port);
            });
            var app = builder.Build();
            app.Run(context =>
            {
                Handle(context);
                return System.Threading.Tasks.Task.CompletedTask;
            });
            Console.WriteLine($"listening on http://{bind}:{port}/ root {Root}");
            app.Run();
            return 0;
        }

        private static void Handle(HttpContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = request.Path.Value ?? "/";
                bool handled =
                    Firmware.Handle(request, response, path) ||
                    PrinterLog.Handle(request, response, path) ||
                    CloudPhotos.Handle(request, response, path) ||
                    (request.Method == "GET" && path == "/store/apps/details" && ServeFile(response, StorePage(request))) ||
                    (request.Method == "GET" && ServeFile(response, PageFile(path)));
                if (!handled)
                {
                    WriteText(response, 404, "text/plain", "not found");
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                if (!response.HasStarted)
                {
                    WriteText(response, 500, "text/plain", ex.Message);
                }
            }
            Console.WriteLine($"{request.Method} {request.Host}{request.Path}{request.QueryString} -> {response.StatusCode}");
        }

        /// <summary>The store's details page of the app named by ?id=, or null.</summary>
        private static string StorePage(HttpRequest request)
        {
            string id = request.Query["id"];
            return string.IsNullOrEmpty(id) ? null : SafePath(Path.Combine(Root, "store"), id + ".html");
        }

        /// <summary>The file under pages/ that a browser path names, or null.</summary>
        private static string PageFile(string path)
        {
            string relative = path.TrimStart('/');
            if (relative.Length == 0 || relative.EndsWith("/"))
            {
                relative += "index.html";
            }
            return SafePath(Path.Combine(Root, "pages"), relative);
        }

        /// <summary>Combines a folder and a relative path; null when the result leaves the folder.</summary>
        public static string SafePath(string folder, string relative)
        {
            string full = Path.GetFullPath(Path.Combine(folder, relative));
            string prefix = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(prefix, StringComparison.Ordinal) || full + Path.DirectorySeparatorChar == prefix ? full : null;
        }

        /// <summary>Sends a file with 200; false when it does not exist.</summary>
        public static bool ServeFile(HttpResponse response, string file)
        {
            if (file == null || !File.Exists(file))
            {
                return false;
            }
            response.StatusCode = 200;
            response.ContentType = ContentType(file);
            using (var stream = File.OpenRead(file))
            {
                response.ContentLength = stream.Length;
                stream.CopyTo(response.Body);
            }
            return true;
        }

        public static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".html": case ".htm": return "text/html; charset=utf-8";
                case ".xml": return "application/xml";
                case ".txt": return "text/plain; charset=utf-8";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".heic": return "image/heic";
                case ".heif": return "image/heif";
                default: return "application/octet-stream";
            }
        }

        public static void WriteBytes(HttpResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength = bytes.Length;
            response.Body.Write(bytes, 0, bytes.Length);
        }

        public static void WriteText(HttpResponse response, int status, string contentType, string text)
        {
            WriteBytes(response, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        public static void WriteJson(HttpResponse response, int status, object value)
        {
            WriteText(response, status, "application/json; charset=utf-8", JsonSerializer.Serialize(value));
        }

        /// <summary>"http://host:port" as the client addressed this server.</summary>
        public static string BaseUrl(HttpRequest request)
        {
            return "http://" + request.Host.Value;
        }

        /// <summary>
        /// The query string and the body (form-urlencoded or a flat JSON object) as one dictionary; keys are
        /// compared without case, '_' and '-', so client_id, clientId and ClientId are one key.
        /// </summary>
        public static Dictionary<string, string> ReadParameters(HttpRequest request)
        {
            var result = new Dictionary<string, string>();
            AddForm(result, request.QueryString.Value?.TrimStart('?') ?? string.Empty);
            string body;
            using (var reader = new StreamReader(request.Body, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            if (body.TrimStart().StartsWith("{"))
            {
                using (var doc = JsonDocument.Parse(body))
                {
                    foreach (var property in doc.RootElement.EnumerateObject())
                    {
                        result[Key(property.Name)] = property.Value.ValueKind == JsonValueKind.String
                            ? property.Value.GetString() : property.Value.GetRawText();
                    }
                }
            }
            else
            {
                AddForm(result, body);
            }
            return result;
        }

        public static string Get(Dictionary<string, string> parameters, params string[] names)
        {
            foreach (var name in names)
            {
                if (parameters.TryGetValue(Key(name), out var value))
                {
                    return value;
                }
            }
            return null;
        }

        private static void AddForm(Dictionary<string, string> result, string form)
        {
            foreach (var pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                result[Key(WebUtility.UrlDecode(name))] = WebUtility.UrlDecode(value);
            }
        }

        private static string Key(string name)
        {
            return name.Replace("_", string.Empty).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
