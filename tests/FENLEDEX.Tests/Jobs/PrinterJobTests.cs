/*
 * Runs the phone host as a child process against a PrinterStandIn at a random loopback address,
 * and checks the registration, battery and password flows end to end, along with the QR code, ID
 * and password rules those flows rest on. Each end-to-end test builds a PhoneProcess, which
 * launches Phone.dll through dotnet with a storage folder, a printer address and a servers
 * address. It then alternates one command on standard input with one screen read from standard
 * output, ending at an empty line. Screens are checked as text, while the printer's log and the
 * phone's Printer.json show what reached each side. Each end-to-end test ends by asserting that no
 * "error:" line followed any command.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.Printer.PrinterSpec;
using FENLEDEX.Resources.Localize;
using SkiaSharp;
using Xunit;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>
    /// The printer jobs, each from the start on the phone host with the printer stand-in:
    /// choosing and registering a printer (QR code, manual ID, not found), its battery level and the
    /// password change.
    /// </summary>
    public class PrinterJobTests
    {
        /// <summary>
        /// The QX10 tests register with this code; the rules test shows it yields network
        /// "QX10-A1B2C3" and password "PWDA1B2C3", which is the third field after the type and the
        /// third field after the fourth.
        /// </summary>
        private const string QX10Code = "SPLQR:1$QX10$A1B2C3$PWD";

        /// <summary>
        /// Registers by QR, then checks that the record is saved, that Home can switch printer
        /// types, and that the chosen type survives a restart of the app.
        /// </summary>
        [Fact]
        public void QrRegistrationKeepsTheQX10AndHomeSwitchesPrinters()
        {
            using (var printer = new PrinterStandIn("QX10", Address()))
            using (var phone = new PhoneProcess(printer.Address))
            {
                phone.RegisterByQr("QX10", QX10Code);
                // A registration_date in Printer.json shows the record was written to storage, not
                // just that the success dialog appeared.
                Assert.Contains("registration_date", File.ReadAllText(PrinterFile(phone.Data, "QX10")));
                phone.Do("tap OK");
                Assert.Contains("page HomePage", phone.Screen);

                // Home's printer button opens the type list, the registered type is switched to at once.
                phone.Do("tap imageViewLeftIcon");
                Assert.Contains("PrinterTypeSelectPage", phone.Screen);
                phone.Do("tap QX10");
                // Only HomePage left on the stack means the type page closed itself right after
                // the tap.
                Assert.Contains("[stack: HomePage]", phone.Screen);

                // The next start keeps the type: Home without the type list.
                phone.Restart();
                Assert.Contains("[stack: HomePage]", phone.Screen);
                Assert.DoesNotContain("PrinterTypeSelectPage", phone.Screen);
                Assert.Empty(phone.Errors());
            }
        }

        /// <summary>
        /// Nothing listens at the address at first, so a valid ID can't connect and the error
        /// appears; the success comes only inside the PrinterStandIn's using.
        /// </summary>
        [Fact]
        public void ManualIdIsNotFoundWhilePrinterIsOffThenRegisters()
        {
            var address = Address();
            using (var phone = new PhoneProcess(address))
            {
                phone.FirstLaunchToQrReader("QX10");
                phone.Do("tap " + LocalizeStrings.gl_QR_Manual_Register);
                Assert.Contains("popup ManualInputDialog", phone.Screen);
                // The hyphen makes the ID invalid (see ManualIdIsNineLettersOrDigits), so OK stays
                // disabled before any connection is tried.
                phone.Do("type \"" + LocalizeStrings.gl_QR_Manual_Input_ID_PH_QX10 + "\" ABC-1B2C3");
                Assert.Contains("NoShadowButton \"OK\" (disabled)", phone.Screen);
                phone.Do("type \"" + LocalizeStrings.gl_QR_Manual_Input_ID_PH_QX10 + "\" ABCA1B2C3");
                phone.Do("tap OK");
                phone.Do("tap OK");
                // Either error text is accepted; the wait lasts up to 40 seconds of wall time, one
                // "wait 1" command at a time.
                phone.WaitFor(new[] { LocalizeStrings.ms_Manual_Connect_Error_Android, LocalizeStrings.ms_Manual_Connect_Error_Android12 }, 40);
                phone.Do("tap OK");
                // After the error the manual dialog is back, so the same ID can be typed again
                // without repeating the first launch.
                Assert.Contains("popup ManualInputDialog", phone.Screen);

                // The printer comes up only now, at the same address the phone was started with,
                // and is disposed once the success message shows.
                using (new PrinterStandIn("QX10", address))
                {
                    phone.Do("type \"" + LocalizeStrings.gl_QR_Manual_Input_ID_PH_QX10 + "\" ABCA1B2C3");
                    phone.Do("tap OK");
                    phone.Do("tap OK");
                    phone.WaitFor(new[] { LocalizeStrings.ms_Printer_Regist_Done_QX10 }, 40);
                }
                // The typed ID "ABCA1B2C3" gives the same ssid as the QX10 QR code, as
                // QrCodeAndPrinterIdGiveTheSameNetworkOfThatType asserts.
                Assert.Contains("\"ssid\":\"QX10-A1B2C3\"", File.ReadAllText(PrinterFile(phone.Data, "QX10")));
                Assert.Empty(phone.Errors());
            }
        }

        [Fact]
        public void BatteryInformationShowsThePrintersLevel()
        {
            using (var printer = new PrinterStandIn("QX10", Address()))
            using (var phone = new PhoneProcess(printer.Address))
            {
                phone.RegisterByQr("QX10", QX10Code);
                phone.Do("tap OK");
                phone.Do("tap imageViewRightIcon");
                phone.Do("tap " + LocalizeStrings.gl_Menu_Battery_Infomation);
                // The printer's log line "battery N% (level D)" gives the one-digit level D; the
                // log must already hold it here, since the dialog is only awaited afterwards, or
                // the property name below lacks its digit.
                var level = Regex.Match(File.ReadAllText(printer.Log), @"battery \d+% \(level (\d)\)").Groups[1].Value;
                // Looks the expected text up by name on LocalizeStrings, e.g. level 3 reads
                // gl_Battery_QX_Level3; the property is static, hence GetValue(null).
                var text = (string)typeof(LocalizeStrings).GetProperty("gl_Battery_QX_Level" + level).GetValue(null);
                phone.WaitFor(new[] { "popup ButteryLevelDialog" }, 40);
                // Matching inside quotes requires the whole label on the screen, not just part of
                // a longer one.
                Assert.Contains("\"" + text + "\"", phone.Screen);
                Assert.Empty(phone.Errors());
            }
        }

        [Fact]
        public void PasswordChangeReachesThePrinter()
        {
            using (var printer = new PrinterStandIn("CP", Address()))
            using (var phone = new PhoneProcess(printer.Address))
            {
                // The CP1500 code's fields give the passphrase PWDA1B2C3, which the printer log
                // later reports as the old one.
                phone.RegisterByQr("CP1500", "SPLQR:1$CP1500$A1B2C3$PWD");
                phone.Do("tap OK");
                phone.Do("tap imageViewRightIcon");
                phone.Do("tap " + LocalizeStrings.gl_Menu_AppSetting);
                phone.Do("tap " + LocalizeStrings.gl_Menu_Change_Password);
                Assert.Contains("popup NewPasswordDialog", phone.Screen);
                phone.Do("type \"" + LocalizeStrings.gl_New_Password_PH + "\" NewPass123");
                phone.Do("type \"" + LocalizeStrings.gl_New_Password_Confirm_PH + "\" NewPass124");
                // The confirmation differs in its last digit, so OK must be disabled; the next
                // type replaces that field's text, since the later success expects NewPass123.
                Assert.Contains("\"OK\" (disabled)", phone.Screen);
                phone.Do("type \"" + LocalizeStrings.gl_New_Password_Confirm_PH + "\" NewPass123");
                phone.Do("tap OK");
                phone.WaitFor(new[] { LocalizeStrings.ms_Change_Passowrd_Success, LocalizeStrings.ms_Change_Passowrd_Success_Android10 }, 60);
                // The log shows the old passphrase replaced by the new one, so the change reached
                // the printer and not just the app.
                Assert.Contains("passphrase PWDA1B2C3 -> NewPass123", File.ReadAllText(printer.Log));
                Assert.Empty(phone.Errors());
            }
        }

        // ---- the rules the registration rests on ----

        [Fact]
        public void QrCodeAndPrinterIdGiveTheSameNetworkOfThatType()
        {
            // The third field is joined to the type for the ssid and after the fourth field for
            // the password: QX10 plus A1B2C3 gives QX10-A1B2C3, PWD plus A1B2C3 gives PWDA1B2C3,
            // with WPA2; the typed ID then yields that same ssid.
            var qx10 = QRCodeUtil.GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType.QX10, QX10Code);
            Assert.Equal(("QX10-A1B2C3", "PWDA1B2C3", SecurityType.WPA2), (qx10.SsidName, qx10.Password, qx10.SecurityType));
            Assert.Equal(qx10.SsidName, QRCodeUtil.GenerateSsidFromId(PrinterTypeConstans.PrinterType.QX10, "ABCA1B2C3"));

            // Same pattern for CP1500: D4E5F6 gives CP1500-D4E5F6 and, after XYZ, XYZD4E5F6.
            var cp = QRCodeUtil.GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType.CP1500, "SPLQR:1$CP1500$D4E5F6$XYZ");
            Assert.Equal(("CP1500-D4E5F6", "XYZD4E5F6"), (cp.SsidName, cp.Password));
            Assert.Equal(cp.SsidName, QRCodeUtil.GenerateSsidFromId(PrinterTypeConstans.PrinterType.CP1500, "ABCD4E5F6"));

            // A code of the other printer type, a foreign code, a code with a part missing: not this printer.
            Assert.Null(QRCodeUtil.GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType.CP1500, QX10Code));
            Assert.Null(QRCodeUtil.GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType.QX10, "SPLQR:1$CP1500$D4E5F6$XYZ"));
            // A plain Wi-Fi QR text naming the same ssid is still rejected for the QX10.
            Assert.Null(QRCodeUtil.GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType.QX10, "WIFI:S:QX10-A1B2C3;P:x;;"));
            Assert.Null(QRCodeUtil.GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType.QX10, "SPLQR:1$QX10$A1B2C3"));
        }

        /// <summary>
        /// Nine characters pass in either case; null, empty, eight, ten, or nine holding a hyphen
        /// or a space fail.
        /// </summary>
        [Theory]
        [InlineData("ABCA1B2C3", true)]
        [InlineData("abca1b2c3", true)]
        [InlineData("", false)]
        [InlineData(null, false)]
        [InlineData("ABCA1B2C", false)]
        [InlineData("ABCA1B2C34", false)]
        [InlineData("ABC-1B2C3", false)]
        [InlineData("ABC A1B2C", false)]
        public void ManualIdIsNineLettersOrDigits(string id, bool valid)
        {
            Assert.Equal(valid, QRCodeUtil.CheckId(PrinterTypeConstans.PrinterType.QX10, id));
        }

        /// <summary>
        /// Eight and sixteen characters pass, seven and seventeen fail, so both ends are inclusive;
        /// a hyphen or null fails.
        /// </summary>
        [Theory]
        [InlineData("NewPass1", true)]
        [InlineData("NewPass123456789", true)]
        [InlineData(null, false)]
        [InlineData("NewPas1", false)]
        [InlineData("NewPass1234567890", false)]
        [InlineData("New-Pass1", false)]
        public void NewPasswordIsEightToSixteenLettersOrDigits(string password, bool valid)
        {
            Assert.Equal(valid, QRCodeUtil.CheckPassword(PrinterTypeConstans.PrinterType.CP1500, password));
        }

        /// <summary>A loopback address of this run's own, so that test runs side by side don't share the printer's ports.</summary>
        private static string Address() => "127.8." + Random.Shared.Next(256) + "." + Random.Shared.Next(1, 255);

        private static string PrinterFile(string data, string model)
        {
            // E.g. model QX10 gives
            // <data>/data/files/Documents/.PrinterInfo/PrinterQX10/Printer.json, so the model text
            // must match the folder the phone writes.
            return Path.Combine(data, "data", "files", "Documents", ".PrinterInfo", "Printer" + model, "Printer.json");
        }

        /// <summary>A picture of a QR code, as the camera sees it.</summary>
        internal static string QrPicture(string folder, string text)
        {
            // ZXing renders the text as raw 300 by 300 pixel data with margin 2, four bytes per
            // pixel, matching the Bgra8888 bitmap below.
            var pixels = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300, Margin = 2 },
            }.Write(text);
            // The file name is fixed, so each call overwrites the previous picture in that folder.
            var path = Path.Combine(folder, "qr.png");
            using (var bitmap = new SKBitmap(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul))
            {
                // Copies the pixel bytes straight into the bitmap's memory; the count has to fit
                // it, width times height times four.
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                // Data and file are disposed before the path is returned, so the PNG is complete
                // when the phone opens it.
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
            }
            return path;
        }
    }

    /// <summary>
    /// The phone host (stubs/Phone) in its own process, driven command by command through its standard
    /// input, so a test can wait for what the app shows; its storage is a new temp folder.
    /// </summary>
    internal sealed class PhoneProcess : IDisposable
    {
        /// <summary>
        /// Handed to every start, so a Restart reaches the same printer.
        /// </summary>
        private readonly string _printer;
        private readonly string _servers;
        /// <summary>
        /// Gathers "command -&gt; line" entries across all commands and restarts for Errors().
        /// </summary>
        private readonly StringBuilder _errors = new StringBuilder();
        /// <summary>
        /// Replaced on each start, so Do and Stop act on the latest child.
        /// </summary>
        private Process _process;
        /// <summary>
        /// A new collection per start, so lines from a stopped child can't reach the new one's
        /// screens.
        /// </summary>
        private BlockingCollection<string> _lines;

        /// <summary>servers: the web services' address; prepare: puts things into the phone's storage (Data) before the start.</summary>
        public PhoneProcess(string printerAddress, string servers = "http://127.0.0.1:9", Action<string> prepare = null)
        {
            _printer = printerAddress;
            _servers = servers;
            // A fresh folder per instance, kept across Restart and deleted on Dispose.
            Data = Path.Combine(Path.GetTempPath(), "fenledex-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Data);
            // prepare runs before the start, so the phone finds those files on its first launch.
            prepare?.Invoke(Data);
            Start();
        }

        public string Data { get; }

        /// <summary>
        /// The last screen read; Do, WaitFor and the tests check against it.
        /// </summary>
        public string Screen { get; private set; }

        /// <summary>Exceptions that escaped the app ("error:" lines), each after the command it followed.</summary>
        public string[] Errors() => _errors.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);

        /// <summary>One phone command (fails when the phone can't do it); returns the screen after it.</summary>
        public string Do(string command)
        {
            // One line per command; ReadScreen then waits up to 90 seconds for each output line.
            _process.StandardInput.WriteLine(command);
            Screen = ReadScreen();
            // A screen starting with "! " means the phone couldn't do the command; the message
            // shows the command and that screen.
            Assert.False(Screen.StartsWith("! "), command + " -> " + Screen);
            // Error lines are recorded, not failed on, so a test runs on and checks them all at
            // its end.
            foreach (var line in Screen.Split('\n').Where(l => l.StartsWith("error:")))
            {
                _errors.Append(command).Append(" -> ").Append(line).Append('\n');
            }
            return Screen;
        }

        /// <summary>Lets the app run until one of the texts shows, at most seconds.</summary>
        public void WaitFor(string[] texts, double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The current screen is checked first, so a text already shown returns at once without
            // sending a command.
            while (!texts.Any(t => Screen.Contains(t)) && DateTime.UtcNow < end)
            {
                // The deadline is checked only between waits, so the total can exceed seconds by
                // one command's duration.
                Do("wait 1");
            }
            // Only the first text goes into the failure message, together with the last screen.
            Assert.True(texts.Any(t => Screen.Contains(t)), "not shown: " + texts[0] + "\n" + Screen);
        }

        /// <summary>First launch: licence, survey, introduction, then the printer type and its quick start guide up to the QR reader.</summary>
        public void FirstLaunchToQrReader(string model)
        {
            Do("tap ctl_eula_agree");
            Do("tap Agree");
            Do("tap Skip");
            Do("tap " + model);
            // Pages forward through the guide until an OK button shows, with at most 20 taps.
            for (var i = 0; i < 20 && !Screen.Contains("ButtonEx \"OK\""); i++)
            {
                Do("tap ic_preview_right_nml.png");
            }
            Do("tap OK");
            Do("tap OK");
            Assert.Contains("page QRCodeReaderPage", Screen);
        }

        /// <summary>From the first launch to the "registered" message, the printer read from its QR code.</summary>
        public void RegisterByQr(string model, string code)
        {
            FirstLaunchToQrReader(model);
            // The picture is written into the phone's own storage and given to it as the camera
            // image; the phone echoes the decoded text.
            Do("camera " + PrinterJobTests.QrPicture(Data, code));
            Assert.Contains("camera: " + code, Screen);
            Do("tap OK");
            // Any model other than QX10 waits for the CP2ndG message.
            var done = model == "QX10" ? LocalizeStrings.ms_Printer_Regist_Done_QX10 : LocalizeStrings.ms_Printer_Regist_Done_CP2ndG;
            WaitFor(new[] { done }, 40);
        }

        /// <summary>Quits the app and starts it again on the same storage.</summary>
        public void Restart()
        {
            // Stop and Start reuse Data, so a registered printer survives the restart.
            Stop();
            Start();
        }

        private void Start()
        {
            // Redirecting standard input, output and error requires UseShellExecute to be false.
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // ArgumentList passes each value as its own argument, so a temp path with spaces needs
            // no quoting.
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", Data, "--printer", _printer, "--servers", _servers })
            {
                info.ArgumentList.Add(arg);
            }
            // The handler captures this local, so a previous child's late lines go to its own
            // collection, not to the current _lines.
            var lines = new BlockingCollection<string>();
            _lines = lines;
            _process = Process.Start(info);
            _process.OutputDataReceived += (s, e) =>
            {
                // Null Data marks the end of output; completing the collection makes a waiting
                // ReadScreen fail at once instead of after 90 seconds.
                if (e.Data == null)
                {
                    lines.CompleteAdding();
                }
                else
                {
                    lines.Add(e.Data);
                }
            };
            // Standard error is read and dropped, so a full pipe can't block the child.
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // The phone prints a screen at start-up, read here so Screen is set before the first
            // command.
            Screen = ReadScreen();
        }

        /// <summary>One screen: the lines up to the empty line the phone ends it with.</summary>
        private string ReadScreen()
        {
            var screen = new StringBuilder();
            while (true)
            {
                // Ninety seconds without a line, or ended output, throws with whatever part of the
                // screen arrived.
                if (!_lines.TryTake(out var line, TimeSpan.FromSeconds(90)))
                {
                    throw new TimeoutException("the phone printed no screen:\n" + screen);
                }
                // Empty lines before any content are skipped; the first empty line after content
                // ends the screen.
                if (line.Length == 0 && screen.Length > 0)
                {
                    return screen.ToString();
                }
                screen.Append(line).Append('\n');
            }
        }

        private void Stop()
        {
            try
            {
                // Asks the app to quit and closes its input; an IOException means the pipe is
                // already gone, e.g. the child exited.
                _process.StandardInput.WriteLine("quit");
                _process.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            // Waits up to 15 seconds, then kills the child together with its descendants.
            if (!_process.WaitForExit(15000))
            {
                _process.Kill(true);
            }
            _process.Dispose();
        }

        public void Dispose()
        {
            Stop();
            try
            {
                // Deletes recursively; an IOException, such as a file still held open, leaves the
                // folder behind rather than failing the test.
                Directory.Delete(Data, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
