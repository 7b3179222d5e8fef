// Stand-in for the maker's cloud photo link service (what CloudLinkService talks to) and for the sign-in pages
// the app opens in a browser. The photos are the files under <root>/photos/ (subfolders = albums); the sign-in
// is a plain stand-in: opening its page answers with a redirect to the app's canonicspl:// callback carrying a
// test token. No real authentication is done and nothing beyond these test photos is ever granted.
//
// Sign-in service (https://auth.cloudlink.example/auth/):
//   POST /auth/client    device_id, app_id (form, JSON or query)    -> {"ClientId","ClientSecret"} (same pair
//                                                                      for the same device and application)
//   POST /auth/token     client_id, client_secret (or Basic auth)  -> {"AccessToken","TokenType":"Bearer","ExpiresIn"}
//   GET  /auth/signin?sid=<sid>&request=<r>   (the login page)      -> 302 canonicspl://cloudlink/callback?
//                                                                      sid=<sid>&status_code=200&token=<test token>
//                                                                      (status_code=400 for an unknown request)
//   GET  /auth/signout?sid=<sid>              (the logout page)     -> a small "signed out" page
// API (https://api.cloudlink.example/api), header Authorization: Bearer <AccessToken>, else 401:
//   GET    /api/services                     -> {"Services":[{"SID","Name","Icon"}],
//                                               "Terms":{"TermsVersion","Eula","PrivacyPolicy"}}
//   GET    /api/services/<sid>/login         -> {"Url"}: the login page, or the callback with status_code=200
//                                               when this client is already signed in to <sid>
//   DELETE /api/services/<sid>/login         -> signs out, {"Url"}: the logout page
//   GET    /api/services/<sid>/user          -> {"UserId"} ("" when not signed in)
//   GET    /api/services/<sid>/files?directory=<id>&count=<n>&page=<p>   (403 when not signed in)
//                                            -> {"Children":[{"EntryID","Name","MimeType","DateTime","Thumbnail":[url]}]}
//                                               directory "" = the albums and files at the top of photos/;
//                                               albums have MimeType text/directory; pages start at 1
//   GET    /api/services/<sid>/download?id=<EntryID>                     (403 when not signed in)
//                                            -> {"Url"}: the link to the file
// Links handed out above (no token needed, like signed links):
//   GET    /api/icons/<sid>/icon_s.png, icon_lb.png   -> a plain placeholder PNG
//   GET    /api/content?id=<EntryID>                  -> the photo file itself (also the thumbnail link)

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class CloudPhotos
    {
        private const string CallbackUrl = "canonicspl://cloudlink/callback";
        private const string TermsVersion = "1.0";
        private const int DefaultCount = 300;

        /// <summary>The service ids the app shows (CloudPhotoProvider.DisplayCloudList); all serve photos/.</summary>
        private static readonly string[] ServiceIds = { "0009", "000n", "000x" };

        private static readonly string[] PhotoExtensions = { ".jpg", ".jpeg", ".png", ".heic", ".heif" };

        // device + app -> client id, client id -> secret, access token -> client id
        private static readonly ConcurrentDictionary<string, string> _clients = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> _secrets = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        // pending sign-in request -> (client id, sid); "client id/sid" signed in
        private static readonly ConcurrentDictionary<string, Tuple<string, string>> _signInRequests = new ConcurrentDictionary<string, Tuple<string, string>>();
        private static readonly ConcurrentDictionary<string, bool> _signedIn = new ConcurrentDictionary<string, bool>();

        public static bool Handle(HttpRequest request, HttpResponse response, string path)
        {
            if (path.StartsWith("/auth/", StringComparison.Ordinal))
            {
                return HandleAuth(request, response, path.Substring("/auth/".Length));
            }
            if (path.StartsWith("/api/", StringComparison.Ordinal))
            {
                return HandleApi(request, response, path.Substring("/api/".Length).Split('/'));
            }
            return false;
        }

        private static bool HandleAuth(HttpRequest request, HttpResponse response, string name)
        {
            var parameters = Program.ReadParameters(request);
            switch (name)
            {
                case "client":
                {
                    string device = Program.Get(parameters, "device_id");
                    string app = Program.Get(parameters, "app_id", "application_id");
                    if (string.IsNullOrEmpty(device) || string.IsNullOrEmpty(app))
                    {
                        Program.WriteJson(response, 400, new { Error = "device_id and app_id are needed" });
                        return true;
                    }
                    string clientId = _clients.GetOrAdd(device + "\n" + app, _ => NewId());
                    string secret = _secrets.GetOrAdd(clientId, _ => NewId());
                    Program.WriteJson(response, 200, new { ClientId = clientId, ClientSecret = secret });
                    return true;
                }
                case "token":
                {
                    string clientId = Program.Get(parameters, "client_id");
                    string secret = Program.Get(parameters, "client_secret");
                    string basic = request.Headers.Authorization.ToString();
                    if (clientId == null && basic != null && basic.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                    {
                        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6).Trim())).Split(':', 2);
                        clientId = pair[0];
                        secret = pair.Length > 1 ? pair[1] : null;
                    }
                    if (clientId == null || !_secrets.TryGetValue(clientId, out var known) || known != secret)
                    {
                        Program.WriteJson(response, 401, new { Error = "unknown client" });
                        return true;
                    }
                    string token = NewId();
                    // The token is kept in memory until the process ends. The ExpiresIn of 3600
                    // seconds is announced but never checked here, so a token is never refused for
                    // being old.
                    _tokens[token] = clientId;
                    Program.WriteJson(response, 200, new { AccessToken = token, TokenType = "Bearer", ExpiresIn = 3600 });
                    return true;
                }
                case "signin":
                {
                    string sid = Program.Get(parameters, "sid");
                    string status = "400";
                    string query = "sid=" + Uri.EscapeDataString(sid ?? string.Empty);
                    if (_signInRequests.TryRemove(Program.Get(parameters, "request") ?? string.Empty, out var pending) &&
                        pending.Item2 == sid)
                    {
                        _signedIn[pending.Item1 + "/" + sid] = true;
                        status = "200";
                        query += "&token=test-" + NewId();
                    }
                    response.StatusCode = 302;
                    response.Headers.Location = CallbackUrl + "?" + query + "&status_code=" + status;
                    return true;
                }
                case "signout":
                    Program.WriteText(response, 200, "text/html; charset=utf-8",
                        "<html><body><p>Signed out.</p></body></html>");
                    return true;
                default:
                    return false;
            }
        }

        private static bool HandleApi(HttpRequest request, HttpResponse response, string[] parts)
        {
            var parameters = Program.ReadParameters(request);
            string baseUrl = Program.BaseUrl(request);

            // the links handed out: no token
            if (parts.Length == 3 && parts[0] == "icons" && ServiceIds.Contains(parts[1]) && parts[2].EndsWith(".png"))
            {
                Program.WriteBytes(response, 200, "image/png", PlaceholderPng(parts[1]));
                return true;
            }
            if (parts.Length == 1 && parts[0] == "content")
            {
                string file = PhotoPath(Program.Get(parameters, "id"));
                return Program.ServeFile(response, file != null && IsPhoto(file) ? file : null);
            }

            // the rest needs the access token
            string auth = request.Headers.Authorization.ToString();
            string token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                ? auth.Substring(7).Trim() : Program.Get(parameters, "access_token");
            if (token == null || !_tokens.TryGetValue(token, out var clientId))
            {
                Program.WriteJson(response, 401, new { Error = "access token needed" });
                return true;
            }

            if (parts.Length == 1 && parts[0] == "services")
            {
                Program.WriteJson(response, 200, new
                {
                    Services = ServiceIds.Select(sid => new
                    {
                        SID = sid,
                        Name = "Photo service " + sid,
                        Icon = baseUrl + "/api/icons/" + sid + "/icon_s.png"
                    }).ToArray(),
                    Terms = new
                    {
                        TermsVersion = TermsVersion,
                        Eula = baseUrl + "/terms/eula.html",
                        PrivacyPolicy = baseUrl + "/terms/privacy.html"
                    }
                });
                return true;
            }
            if (parts.Length != 3 || parts[0] != "services" || !ServiceIds.Contains(parts[1]))
            {
                return false;
            }

            string serviceId = parts[1];
            string signInKey = clientId + "/" + serviceId;
            bool signedIn = _signedIn.ContainsKey(signInKey);
            switch (parts[2])
            {
                case "login" when request.Method == "DELETE":
                    _signedIn.TryRemove(signInKey, out _);
                    Program.WriteJson(response, 200, new { Url = baseUrl + "/auth/signout?sid=" + Uri.EscapeDataString(serviceId) });
                    return true;
                case "login":
                {
                    string url;
                    if (signedIn)
                    {
                        url = CallbackUrl + "?sid=" + Uri.EscapeDataString(serviceId) + "&status_code=200";
                    }
                    else
                    {
                        string requestId = NewId();
                        _signInRequests[requestId] = Tuple.Create(clientId, serviceId);
                        url = baseUrl + "/auth/signin?sid=" + Uri.EscapeDataString(serviceId) + "&request=" + requestId;
                    }
                    Program.WriteJson(response, 200, new { Url = url });
                    return true;
                }
                case "user":
                    // Every signed-in client gets the same fixed user id for every service, not
                    // one tied to a real account.
                    Program.WriteJson(response, 200, new { UserId = signedIn ? "testuser" : string.Empty });
                    return true;
                case "files":
                case "download":
                    if (!signedIn)
                    {
                        Program.WriteJson(response, 403, new { Error = "not signed in to " + serviceId });
                        return true;
                    }
                    if (parts[2] == "files")
                    {
                        ListFiles(response, parameters, baseUrl);
                    }
                    else
                    {
                        string id = Program.Get(parameters, "id", "file_id");
                        string file = PhotoPath(id);
                        if (file == null || !File.Exists(file) || !IsPhoto(file))
                        {
                            Program.WriteJson(response, 404, new { Error = "no such file" });
                            return true;
                        }
                        Program.WriteJson(response, 200, new { Url = ContentUrl(baseUrl, id) });
                    }
                    return true;
                default:
                    return false;
            }
        }

        private static void ListFiles(HttpResponse response, Dictionary<string, string> parameters, string baseUrl)
        {
            string directory = Program.Get(parameters, "directory", "directory_id") ?? string.Empty;
            int count = int.TryParse(Program.Get(parameters, "count"), out var c) && c > 0 ? c : DefaultCount;
            int page = int.TryParse(Program.Get(parameters, "page"), out var p) && p > 0 ? p : 1;

            string folder = PhotoPath(directory);
            if (folder == null || !Directory.Exists(folder))
            {
                Program.WriteJson(response, 404, new { Error = "no such album" });
                return;
            }

            var entries = new List<object>();
            foreach (var sub in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                entries.Add(new
                {
                    EntryID = Join(directory, Path.GetFileName(sub)),
                    Name = Path.GetFileName(sub),
                    MimeType = "text/directory",
                    DateTime = Directory.GetLastWriteTimeUtc(sub).ToString("o"),
                    Thumbnail = new string[0]
                });
            }
            foreach (var file in Directory.GetFiles(folder).Where(IsPhoto).OrderBy(f => f, StringComparer.Ordinal))
            {
                string id = Join(directory, Path.GetFileName(file));
                entries.Add(new
                {
                    EntryID = id,
                    Name = Path.GetFileName(file),
                    MimeType = Program.ContentType(file),
                    DateTime = File.GetLastWriteTimeUtc(file).ToString("o"),
                    Thumbnail = new[] { ContentUrl(baseUrl, id) }
                });
            }
            Program.WriteJson(response, 200, new { Children = entries.Skip((page - 1) * count).Take(count).ToArray() });
        }

        /// <summary>The file or folder under photos/ that an EntryID ("album/file.jpg") names, or null.</summary>
        private static string PhotoPath(string id)
        {
            return id == null ? null : Program.SafePath(Path.Combine(Program.Root, "photos"), id);
        }

        private static bool IsPhoto(string file)
        {
            return PhotoExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()) && !Path.GetFileName(file).StartsWith(".");
        }

        private static string Join(string directory, string name)
        {
            return string.IsNullOrEmpty(directory) ? name : directory.TrimEnd('/') + "/" + name;
        }

        private static string ContentUrl(string baseUrl, string id)
        {
            return baseUrl + "/api/content?id=" + Uri.EscapeDataString(id);
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>A 64x64 PNG of one plain colour (taken from the service id), standing in for the service icon.</summary>
        private static byte[] PlaceholderPng(string serviceId)
        {
            const int size = 64;
            int hash = serviceId.Aggregate(17, (h, ch) => h * 31 + ch);
            byte r = (byte)(0x60 + (hash & 0x7f)), g = (byte)(0x60 + ((hash >> 7) & 0x7f)), b = (byte)(0x60 + ((hash >> 14) & 0x7f));

            var raw = new MemoryStream();
            for (int y = 0; y < size; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < size; x++)
                {
                    raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b);
                }
            }
            var packed = new MemoryStream();
            using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            header[3] = size; header[7] = size; header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            WriteBigEndian(png, (uint)data.Length);
            png.Write(typeAndData);
            uint crc = 0xFFFFFFFF;
            foreach (var value in typeAndData)
            {
                crc ^= value;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(png, ~crc);
        }

        private static void WriteBigEndian(Stream stream, uint value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}
