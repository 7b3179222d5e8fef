// Stand-in for the photo printer (a device) the app prints to over Wi-Fi. Its own code: it reads the bytes the
// app sends and answers as the app's printer code expects (see Device.cs for UDP, Session.cs for TCP).
//
//   dotnet run --project stubs/Printer -- --model QX10|CP --id <printer id> --password <pw> --battery <0-100>
//       --firmware <version, e.g. 1.0.0.0> --out <folder> [--bind 127.0.0.1] [--error <name>] [--stdin-exit]
//
// Listens on the bind address (127.0.0.1 by default):
//   UDP 8609   NIC info (search; MAC from the id, the bind address as the printer's address), device id
//              (MFG:Selnevel;MDL:QX10 or CP1500), connectionless status (status, battery, error, firmware version,
//              image size limits, JPEG)
//   TCP 8609   the print / passphrase / firmware session (port: CPNP_TCP_PORT to change it)
//   HTTP 52280 GET /scapi/prt_hist/: the printer's usage history (JSON text), CP only, as PrinterLogger reads it
// --error: paper, paper-abnormal, feed, cover, ink, no-cassette, unknown-cassette (shown as error-pausing, then
//   resume-waiting, once a page's data is in; cleared by ResumePrint, which the QX10 Resume button sends), jam,
//   ink-abnormal, other, low-battery (printer in error), firmfile (after a firmware transfer), busy.
//   Lines on standard input: "error <name>" sets one, "clear" clears it (the CP path has no ResumePrint).
// Writes to --out: log.txt (a line per request and per status change, also printed), pageNNN.png (each page
// decoded) beside the data as received, pageNNN-overcoat.png/.bin, firmwareN.bin.
// Runs until killed, or until standard input closes with --stdin-exit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Printer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var options = new Dictionary<string, string>
            {
                { "--model", "QX10" }, { "--id", "ABC000001" }, { "--password", "ABC000001" }, { "--battery", "100" },
                { "--firmware", "1.0.0.0" }, { "--out", "printer-out" }, { "--bind", "127.0.0.1" }, { "--error", null },
            };
            bool stdinExit = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--stdin-exit")
                {
                    stdinExit = true;
                }
                else if (options.ContainsKey(args[i]) && i + 1 < args.Length)
                {
                    options[args[i]] = args[++i];
                }
                else
                {
                    return Usage($"unknown argument {args[i]}");
                }
            }

            string[] version = options["--firmware"].Split('.');
            if (version.Length != 4 || Array.Exists(version, v => v.Length != 1))
            {
                return Usage("--firmware must be four one-character parts, e.g. 1.0.0.0");
            }
            if (!int.TryParse(options["--battery"], out int battery) || battery < 0 || battery > 100)
            {
                return Usage("--battery must be 0-100");
            }
            if (options["--model"] != "QX10" && options["--model"] != "CP")
            {
                return Usage("--model must be QX10 or CP");
            }
            if (options["--error"] != null && !Device.Errors.ContainsKey(options["--error"]))
            {
                return Usage("--error must be one of: " + string.Join(", ", Device.Errors.Keys));
            }
            IPAddress bind = IPAddress.Parse(options["--bind"]);

            var dev = new Device
            {
                IsQX = options["--model"] == "QX10",
                Id = options["--id"],
                Password = options["--password"],
                Mac = MacFromId(options["--id"]),
                ReportedAddress = bind.Equals(IPAddress.Any) ? "127.0.0.1" : bind.ToString(),
                Battery = battery,
                ExtVersion = Array.ConvertAll(version, v => (byte)v[0]),
                OutDir = Path.GetFullPath(options["--out"]),
            };
            dev.SetError(options["--error"]);
            Directory.CreateDirectory(dev.OutDir);
            File.WriteAllText(Path.Combine(dev.OutDir, "log.txt"), "");

            try
            {
                var udp = new UdpClient(new IPEndPoint(bind, Device.UdpPort));
                var tcp = new TcpListener(bind, Session.Port);
                tcp.Start();
                Start(() => UdpLoop(dev, udp));
                Start(() => TcpLoop(dev, tcp));
                if (!dev.IsQX)
                {
                    var http = new HttpListener();
                    http.Prefixes.Add($"http://{(bind.Equals(IPAddress.Any) ? "*" : bind.ToString())}:{Device.HttpPort}/");
                    http.Start();
                    Start(() => HttpLoop(dev, http));
                }
            }
            catch (Exception e) when (e is SocketException || e is HttpListenerException)
            {
                Console.Error.WriteLine($"cannot listen on {bind}: {e.Message}");
                return 1;
            }
            dev.Log($"printer {dev.Model} id {dev.Id} passphrase {dev.Password} MAC {BitConverter.ToString(dev.Mac).Replace('-', ':')} " +
                    $"battery {battery}% (level {dev.BatteryLevel}) firmware {Device.Version(dev.ExtVersion)} error {dev.ErrorName ?? "none"}: " +
                    $"UDP {bind}:{Device.UdpPort}, TCP {bind}:{Session.Port}" + (dev.IsQX ? "" : $", HTTP {bind}:{Device.HttpPort}") +
                    $", saving to {dev.OutDir}");

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                lock (dev.Lock)
                {
                    if (words.Length == 2 && words[0] == "error" && Device.Errors.ContainsKey(words[1]))
                    {
                        dev.SetError(words[1]);
                        dev.Log($"error set: {words[1]} (0x{dev.Error:X})");
                    }
                    else if (words.Length == 1 && words[0] == "clear")
                    {
                        dev.SetError(null);
                        dev.Log("error cleared");
                    }
                }
            }
            if (!stdinExit)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            dev.Log("standard input closed: stopping");
            return 0;
        }

        private static int Usage(string message)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine("usage: Printer --model QX10|CP --id <printer id> --password <pw> --battery <0-100> " +
                                    "--firmware <version> --out <folder> [--bind 127.0.0.1] [--error <name>] [--stdin-exit]");
            return 2;
        }

        /// <summary>The id holds the last three MAC bytes at 3-8 (QX10QRCodeUtil); the first three are a local prefix.</summary>
        private static byte[] MacFromId(string id)
        {
            var mac = new byte[] { 0x02, 0x00, 0x00, 0, 0, 0 };
            byte[] tail;
            try
            {
                tail = Convert.FromHexString(id.Substring(3, 6));
            }
            catch (Exception)
            {
                tail = BitConverter.GetBytes(id.GetHashCode());
            }
            Array.Copy(tail, 0, mac, 3, 3);
            return mac;
        }

        private static void Start(ThreadStart loop) => new Thread(loop) { IsBackground = true }.Start();

        private static void UdpLoop(Device dev, UdpClient udp)
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try
                {
                    request = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                byte[] reply;
                string what;
                lock (dev.Lock)
                {
                    reply = dev.AnswerUdp(request, out what);
                }
                dev.Log($"udp {from}: {what}" + (reply == null ? "" : $" ({reply.Length} bytes)"));
                try
                {
                    if (reply != null)
                    {
                        udp.Send(reply, reply.Length, from);
                    }
                }
                catch (SocketException e)
                {
                    dev.Log($"udp {from}: the answer could not be sent: {e.Message}");
                }
            }
        }

        private static void TcpLoop(Device dev, TcpListener tcp)
        {
            while (true)
            {
                try
                {
                    TcpClient client = tcp.AcceptTcpClient();
                    client.NoDelay = true;
                    Start(new Session(dev, client).Run);
                }
                catch (SocketException e)
                {
                    dev.Log($"tcp: accept failed: {e.Message}");
                }
            }
        }

        private static void HttpLoop(Device dev, HttpListener http)
        {
            while (true)
            {
                HttpListenerContext context = http.GetContext();
                string from = context.Request.RemoteEndPoint?.ToString();
                string path = context.Request.Url.AbsolutePath;
                byte[] body;
                if (context.Request.HttpMethod == "GET" && path == "/scapi/prt_hist/")
                {
                    lock (dev.Lock)
                    {
                        body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(dev.History()));
                    }
                    context.Response.StatusCode = 200;
                }
                else
                {
                    body = Encoding.UTF8.GetBytes("not found");
                    context.Response.StatusCode = 404;
                }
                dev.Log($"http {from}: {context.Request.HttpMethod} {path} -> {context.Response.StatusCode} {Encoding.UTF8.GetString(body)}");
                try
                {
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    dev.Log($"http {from}: the answer could not be sent: {e.Message}");
                }
            }
        }
    }
}
