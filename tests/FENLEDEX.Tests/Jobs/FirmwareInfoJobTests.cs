using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup;
using FENLEDEX.Resources.Localize;
using SkiaSharp;
using Xunit;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>
    /// Firmware update and the information screens, each run from the start on the phone host
    /// (its own process) with the printer stand-in and the web services stand-in (stubs/Servers) on this machine.
    /// </summary>
    public class FirmwareInfoJobTests
    {
        internal static string Root
        {
            get
            {
                var root = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "FENLEDEX.sln")))
                {
                    root = Path.GetDirectoryName(root);
                }
                return root;
            }
        }

        /// <summary>The web services stand-in as a process on 127.0.0.1:port, serving a temp folder.</summary>
        internal sealed class Servers : IDisposable
        {
            private readonly Process _process;
            private readonly StringWriter _log = new StringWriter();

            public Servers(int port)
            {
                Folder = Path.Combine(Path.GetTempPath(), "fenledex-servers-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(Folder, "logs"));
                Address = "http://127.0.0.1:" + port;
                var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (var arg in new[] { Path.Combine(Root, "stubs", "Servers", "bin", "Debug", "net10.0", "Servers.dll"), "--root", Folder, "--port", port.ToString() })
                {
                    info.ArgumentList.Add(arg);
                }
                _process = Process.Start(info);
                _process.OutputDataReceived += (s, e) => { lock (_log) { _log.WriteLine(e.Data); } };
                _process.ErrorDataReceived += (s, e) => { lock (_log) { _log.WriteLine(e.Data); } };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                Assert.True(Until(() => Log.Contains("listening"), 30), "the servers stand-in did not start: " + Log);
            }

            public string Folder { get; }

            public string Address { get; }

            public string Log
            {
                get { lock (_log) { return _log.ToString(); } }
            }

            public void Dispose()
            {
                try
                {
                    _process.Kill();
                    _process.WaitForExit(3000);
                }
                catch (Exception)
                {
                }
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>The printer stand-in as a process at the address given (firmware 1.0.0.0), its log and what it received in a temp folder.</summary>
        internal sealed class Printer : IDisposable
        {
            private readonly Process _process;

            public Printer(string model, string address, int battery = 100)
            {
                Address = address;
                Out = Path.Combine(Path.GetTempPath(), "fenledex-fwprinter-" + Guid.NewGuid().ToString("N"));
                var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
                foreach (var arg in new[] { Path.Combine(Root, "stubs", "Printer", "bin", "Debug", "net10.0", "Printer.dll"), "--model", model, "--id", "ABCA1B2C3",
                    "--password", "PWDA1B2C3", "--battery", battery.ToString(), "--firmware", "1.0.0.0", "--out", Out, "--bind", address, "--stdin-exit" })
                {
                    info.ArgumentList.Add(arg);
                }
                _process = Process.Start(info);
                _process.OutputDataReceived += (s, e) => { };
                _process.BeginOutputReadLine();
                Assert.True(Until(() => File.Exists(Log) && File.ReadAllText(Log).Contains("saving to"), 30), "the printer stand-in did not start on " + address);
            }

            public string Address { get; }

            public string Out { get; }

            public string Log => Path.Combine(Out, "log.txt");

            public void Dispose()
            {
                try
                {
                    _process.StandardInput.Close();
                    if (!_process.WaitForExit(3000))
                    {
                        _process.Kill();
                    }
                    Directory.Delete(Out, true);
                }
                catch (Exception)
                {
                }
            }
        }

        internal static bool Until(Func<bool> done, double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Runs the phone host with a script against the printer and servers given; returns what it printed.</summary>
        private static string Phone(string data, string printer, string servers, params string[] commands)
        {
            var script = data + ".script";
            File.WriteAllLines(script, commands);
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", data, "--script", script, "--printer", printer, "--servers", servers })
            {
                info.ArgumentList.Add(arg);
            }
            using (var process = Process.Start(info))
            {
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(240000))
                {
                    process.Kill(true);
                }
                return output.Result + error.Result;
            }
        }

        /// <summary>First launch with a CP1500 (or the model given): EULA, survey (agreed), walkthrough skipped, the printer registered by its QR code.</summary>
        private static string[] FirstLaunchCp(string folder, string model = "CP1500")
        {
            var qr = Path.Combine(folder, "qr.png");
            var pixels = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300, Margin = 2 },
            }.Write("SPLQR:1$" + model + "$A1B2C3$PWD");
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888)))
            {
                System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                using (var file = File.Create(qr))
                {
                    bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
                }
            }
            // The quick start guide is paged through to its last page (the QX10's has seven), which has OK.
            return new[] { "tap ctl_eula_agree", "tap Agree", "tap Skip", "tap " + model }.Concat(Enumerable.Repeat("tap ic_preview_right_nml.png", 6))
                .Concat(new[] { "tap OK", "tap OK", "camera " + qr, "tap OK", "wait 5", "tap OK", "wait 2" }).ToArray();
        }

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "fenledex-fwinfo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Theory]
        [InlineData("CP", "CP1500", "3302", "32F2", 100, "127.0.0.46")]
        [InlineData("QX10", "QX10", "32F2", "3302", 100, "127.0.0.49")]
        [InlineData("QX10", "QX10", "32F2", "3302", 40, "127.0.0.50")]
        public void Firmware_from_the_catalogue_reaches_the_printer(string standIn, string model, string usbId, string otherUsbId, int battery, string address)
        {
            var folder = NewFolder();
            using (var printer = new Printer(standIn, address, battery))
            using (var servers = new Servers(8146))
            {
                // The catalogue offers 1.1.0.0 for the printer's model (CP1500: USB id 3302, QX10: 32f2): the file ends with its version, size and a spare word.
                var firmware = Directory.CreateDirectory(Path.Combine(servers.Folder, "firmware", usbId)).FullName;
                var payload = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
                File.WriteAllBytes(Path.Combine(firmware, "1.1.0.0.cnn"), payload.Concat(new byte[] { (byte)'1', (byte)'1', (byte)'0', (byte)'0' })
                    .Concat(BitConverter.GetBytes(payload.Length)).Concat(new byte[4]).ToArray());
                foreach (var page in new[] { "change", "caution", "eula" })
                {
                    File.WriteAllText(Path.Combine(firmware, page + ".html"), "<html><body>" + page + "</body></html>");
                }
                // The other model's entry is newer: the entry of the printer's own model is the one taken.
                File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(servers.Folder, "firmware", otherUsbId)).FullName, "1.2.0.0.cnn"), new byte[16]);

                // Home offers the update (the printer reports 1.0.0.0): declined, that version is skipped; then the Information
                // menu's firmware item takes the user through the update, and then finds nothing newer.
                var data = Path.Combine(folder, "phone");
                var screens = Phone(data, printer.Address, servers.Address, FirstLaunchCp(folder, model).Concat(new[]
                {
                    "tap Cancel", "tap OK", "tap imageViewRightIcon", "tap " + LocalizeStrings.gl_Menu_Firmup, "wait 2", "tap OK",
                    "tap " + LocalizeStrings.gl_Firmup_Changes, "back", "tap Next", "tap Agree", "tap " + LocalizeStrings.gl_Firmup_Download, "wait 3",
                    "tap OK", "wait 5", "tap OK", "tap " + LocalizeStrings.gl_Menu_Firmup, "wait 2",
                }).ToArray());

                Assert.Contains("change.html", screens);
                Assert.Contains("eula.html", screens);
                Assert.Contains("caution.html", screens);
                Assert.Contains("\"FirmUpdateSkipVersion\": \"1.1.0.0\"", File.ReadAllText(Path.Combine(data, "data", "shared_prefs", "Default.json")));
                if (battery < 50)
                {
                    // The QX10 takes an update only at its two upper battery levels: nothing is sent.
                    Assert.Contains(LocalizeStrings.ms_Firmup_Battery_Error, screens);
                    Assert.DoesNotContain("StartFirmup", File.ReadAllText(printer.Log));
                    return;
                }
                Assert.Contains(LocalizeStrings.gl_Firmup_Transfer_Completed_Title, screens);
                Assert.True(Until(() => File.ReadAllText(printer.Log).Contains("the printer now reports version 1.1.0.0"), 5), File.ReadAllText(printer.Log) + screens);
                // Checked again from the menu right after the transfer, the version sent counts: nothing to update.
                Assert.Contains(LocalizeStrings.ms_Firmup_Not_Required, screens);
            }
        }

        [Fact]
        public void Information_screens_are_reached_from_the_menu()
        {
            var folder = NewFolder();
            using (var printer = new Printer("CP", "127.0.0.47"))
            {
                var data = Path.Combine(folder, "phone");
                const string Servers = "http://127.0.0.1:8148";
                var screens = Phone(data, printer.Address, Servers, FirstLaunchCp(folder).Concat(new[]
                {
                    "tap Cancel", "tap OK", "tap imageViewRightIcon",
                    "tap About the app", "tap Version", "tap Version 1.0.0", "back", "tap License information", "back",
                    "tap Extended survey", "tap Disagree", "tap Privacy policy", "back", "back",
                    "tap App settings", "tap Item 0", "back",
                    "tap Printer manual", "tap Ink cassette", "back", "tap Web manual", "back", "back",
                    "tap Show introduction", "screen",
                }).ToArray());

                Assert.Contains("page VersionInfoPage", screens);
                Assert.Contains("Label \"Version 1.0.0\"", screens);
                Assert.Contains("Label \"Build ", screens);
                Assert.Contains("Open source software licenses", screens);
                Assert.Contains("page EulaPage \"Extended survey\"", screens);
                Assert.Contains("other app on top: browser: Intent { act=android.intent.action.VIEW dat=" + Servers + "/en/privacy/apps.html", screens);
                Assert.Contains("page AppSettingPage", screens);
                Assert.Contains("Label \"Save print history\"\n    Switch \"off\"", screens);
                Assert.Contains("page WalkThroughPage \"" + LocalizeStrings.gl_Manual_CP1500_Ink_Title + "\"", screens);
                Assert.Contains(Servers + "/P001/", screens);
                Assert.Contains("page WalkThroughPage  [stack: HomePage > InfomationMenuPage > WalkThroughPage]", screens);
                // The consent given at first launch is withdrawn on the survey page; the save-history switch, tapped off, is kept.
                var prefs = File.ReadAllText(Path.Combine(data, "data", "shared_prefs", "Default.json"));
                Assert.Contains("\"AnalyticsAgreement\": \"Disagree\"", prefs);
                Assert.Contains("\"IsSavePrintHistory\": false", prefs);
            }
        }

        [Fact]
        public void Newer_app_in_the_store_is_offered_and_opens_the_store()
        {
            var folder = NewFolder();
            using (var printer = new Printer("CP", "127.0.0.48"))
            using (var servers = new Servers(8149))
            {
                // The store's page of the app shows a version newer than the one running (1.0.0).
                Directory.CreateDirectory(Path.Combine(servers.Folder, "store"));
                File.WriteAllText(Path.Combine(servers.Folder, "store", "jp.co.selnevel.ic.photolayout.html"), "<html><div itemprop=\"softwareVersion\">1.1.0</div></html>");
                var data = Path.Combine(folder, "phone");
                var screens = Phone(data, printer.Address, servers.Address, FirstLaunchCp(folder).Concat(new[] { "tap Yes", "screen" }).ToArray());

                Assert.Contains(LocalizeStrings.ms_Prompt_VersionUp, screens);
                Assert.Contains("other app on top: store: Intent { act=android.intent.action.VIEW dat=market://details?id=jp.co.selnevel.ic.photolayout", screens);
            }
        }

        [Fact]
        public void Pushed_web_address_opens_in_the_browser()
        {
            // Pushed with the app shown (its messaging service posts the notification, which opens MainActivity) and
            // again with the browser on top (Firebase posts it; it opens LaunchActivity, which hands the address on).
            const string Servers = "http://127.0.0.1:8221";
            var screens = Phone(Path.Combine(NewFolder(), "phone"), "127.0.0.121", Servers,
                "tap ctl_eula_agree", "tap Agree", "tap Skip", "push " + Servers + "/news/1.html", "push " + Servers + "/news/2.html");

            Assert.Contains("notification 0: ", screens);
            Assert.Contains("other app on top: browser: Intent { act=android.intent.action.VIEW dat=" + Servers + "/news/1.html", screens);
            Assert.Contains("other app on top: browser: Intent { act=android.intent.action.VIEW dat=" + Servers + "/news/2.html", screens);
        }

        [Fact]
        public void Analytics_events_are_sent_only_with_consent()
        {
            // Consent given at first launch; the printer manual's pages log an event, until consent is withdrawn on the survey page.
            var folder = NewFolder();
            using (var printer = new Printer("CP", "127.0.0.122"))
            {
                var screens = Phone(Path.Combine(folder, "phone"), printer.Address, "http://127.0.0.1:8222", FirstLaunchCp(folder).Concat(new[]
                {
                    "tap Cancel", "tap OK", "tap imageViewRightIcon", "tap Printer manual", "tap Ink cassette", "back", "back",
                    "tap About the app", "tap Extended survey", "tap Disagree", "back", "tap Printer manual", "tap Ink cassette",
                }).ToArray());

                var withdrawn = screens.IndexOf("> tap Disagree", StringComparison.Ordinal);
                Assert.True(withdrawn > 0, screens);
                Assert.Contains("analytics: fenledex_manual_select str_manual=CP1500_Ink", screens.Substring(0, withdrawn));
                Assert.DoesNotContain("analytics:", screens.Substring(withdrawn));
                Assert.Contains("page WalkThroughPage \"" + LocalizeStrings.gl_Manual_CP1500_Ink_Title + "\"", screens.Substring(withdrawn));
            }
        }

        [Theory]
        [InlineData("1.0.0.0", "1.1.0.0", null, true)]
        [InlineData("1.1.0.0", "1.1.0.0", null, false)]
        [InlineData("1.2.0.0", "1.1.0.0", null, false)]
        [InlineData("1.9.0.0", "1.10.0.0", null, true)]
        [InlineData("1.0.0.0", "", null, false)]
        [InlineData("1.0.0.0", "1.1.0.0", "1.1.0.0", false)]
        public void Firmware_is_offered_only_when_newer_than_the_printers(string printerVersion, string catalogue, string transferred, bool offered)
        {
            // After a transfer the printer restarts and the app compares against the version it sent (TmpExtFirmVersion).
            var printer = new PrinterData { ExtFirmVersion = printerVersion, TmpExtFirmVersion = transferred };
            Assert.Equal(offered, Firmup.NeedsFirmup(printer, catalogue, true));
        }
    }

    /// <summary>
    /// The printer log: the CP printer's usage history (HTTP 52280 at the printer's address) is collected as before
    /// a print and posted to the log server. In-process: the phone host can't reach a print yet, the one place
    /// that collects the log.
    /// </summary>
    [Collection("App")]
    public class PrinterLogJobTests
    {
        [Fact]
        public void Printer_log_reaches_the_log_server()
        {
            var data = FENLEDEX.App.ApplicationCurrentDataModel.PrinterDataModel;
            var type = data.CurrentPrinterType;
            var agreement = FENLEDEX.Models.Preference.PreferenceUtil.Load("AnalyticsAgreement", "Unknown");
            using (var printer = new FirmwareInfoJobTests.Printer("CP", FENLEDEX.Constants.PrinterConstants.PrinterIPAddress))
            using (var servers = new FirmwareInfoJobTests.Servers(8147))
            {
                Environment.SetEnvironmentVariable("FENLEDEX_PRINTERLOG_URL", servers.Address + "/pesp");
                try
                {
                    data.CurrentPrinterType = FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP1500;
                    FENLEDEX.Models.Analyst.AnalystLogger.SetAgreement(FENLEDEX.Models.Analyst.AnalystLogger.AgreementStatus.Agree);
                    // PrinterLogger is internal to the app: called as the print progress (collect, write) and Home (post) call it.
                    var logger = typeof(FENLEDEX.App).Assembly.GetType("FENLEDEX.Models.Printer.PrinterLogger");
                    var info = ((System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, object>>)logger.GetMethod("GetInfo").Invoke(null, new object[] { null })).Result;
                    logger.GetMethod("WriteFile").Invoke(null, new object[] { info });
                    logger.GetMethod("PostToServer", System.Type.EmptyTypes).Invoke(null, null);

                    var logs = Path.Combine(servers.Folder, "logs");
                    Assert.True(FirmwareInfoJobTests.Until(() => Directory.GetFiles(logs).Length > 0, 30), servers.Log);
                    var log = File.ReadAllText(Directory.GetFiles(logs)[0]);
                    Assert.Contains("<Model>CP1500</Model>", log);
                    Assert.Contains("/scapi/prt_hist/", File.ReadAllText(printer.Log));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("FENLEDEX_PRINTERLOG_URL", "http://127.0.0.1:9/");
                    data.CurrentPrinterType = type;
                    FENLEDEX.Models.Preference.PreferenceUtil.Save("AnalyticsAgreement", agreement);
                    FENLEDEX.Models.Analyst.AnalystLogger.GetAgreement();
                }
            }
        }
    }
}
