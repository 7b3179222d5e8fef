/*
 * Print jobs are tested in two ways here. In the started app that the "App" collection shares, a
 * test registers a PrinterStandIn process as the current printer, renders pages with LayoutCreator
 * and LayoutRenderer into PrintHistoryService's temporary images, and pushes the print progress
 * screen. Other tests run the whole app from its start through PhoneProcess scripts.
 * PrinterStandIn starts Printer.dll on a loopback address, waits for its log, and exposes the PNG
 * pages it writes to its Out folder; tests poll for results with PrinterStandIn.Until.
 * PrinterService, PrintHistoryService, NavigationService and StubHost are shared singletons.
 * Register must run before Print, and Layout clears the temporary images before adding its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Permission;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.Printer.PrinterSpec;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Tests.AppTests;
using FENLEDEX.Tests.Library;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.ViewModels.Pages.Information;
using Android;
using Android.Content;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Pages;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>The printer stand-in (stubs/Printer) as a process on its own loopback address, saving what it prints in a temp folder.</summary>
    internal sealed class PrinterStandIn : IDisposable
    {
        /// <summary>
        /// The child dotnet process running Printer.dll. Its standard input stays open while the
        /// test runs, and Dispose closes it to end the process.
        /// </summary>
        private readonly Process _process;

        /// <summary>address: its loopback address (default: one of its own, so that runs side by side don't meet); error: --error.</summary>
        public PrinterStandIn(string model, string address = null, string error = null)
        {
            address = address ?? "127.0." + Random.Shared.Next(100, 250) + "." + Random.Shared.Next(2, 250);
            Address = address;
            // The "N" format gives 32 hex digits with no hyphens, so each instance gets its own
            // output folder. Dispose deletes it along with every page and the log.
            Out = Path.Combine(Path.GetTempPath(), "fenledex-printer-" + Guid.NewGuid().ToString("N"));
            var root = AppContext.BaseDirectory;
            // Precondition: the test binaries lie somewhere below the folder that holds
            // FENLEDEX.sln. The loop climbs one parent folder per pass until it finds that file.
            while (!File.Exists(Path.Combine(root, "FENLEDEX.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            var dll = Path.Combine(root, "stubs", "Printer", "bin", "Debug", "net10.0", "Printer.dll");
            // Printer.dll is built only when its Debug net10.0 output is missing, so later runs
            // reuse it.
            if (!File.Exists(dll))
            {
                // The build gets at most 300 000 ms (five minutes). Its exit code is not read, so
                // a failed build shows up only when the start check below times out.
                Process.Start("dotnet", "build \"" + Path.Combine(root, "stubs", "Printer", "Printer.csproj") + "\"").WaitForExit(300000);
            }
            // UseShellExecute must be false to redirect the streams. Arguments go through
            // ArgumentList one by one, so paths with spaces need no quoting.
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            // Every instance reports the same id, password and 80 % battery. Only --out and --bind
            // differ between instances.
            foreach (var arg in new[] { dll, "--model", model, "--id", "ABCA1B2C3", "--password", "PWDA1B2C3", "--battery", "80", "--out", Out, "--bind", address, "--stdin-exit" })
            {
                info.ArgumentList.Add(arg);
            }
            // --error is passed only when asked for. The tests here pass "paper" to make the
            // printer report that it is out of paper.
            if (error != null)
            {
                info.ArgumentList.Add("--error");
                info.ArgumentList.Add(error);
            }
            _process = Process.Start(info);
            // Redirected output is read and dropped so the child's output pipe is drained and
            // never fills up.
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            // Readiness check: the process counts as started once log.txt in Out contains "saving
            // to", within 60 s. On timeout, Dispose stops the process and removes the folder, then
            // Assert.Fail throws out of the constructor, so no instance reaches the using block.
            if (!Until(() => File.Exists(Log) && File.ReadAllText(Log).Contains("saving to"), 60))
            {
                Dispose();
                Assert.Fail("the printer stand-in did not start on " + address);
            }
        }

        public string Address { get; }

        public string Out { get; }

        /// <summary>
        /// The log lives inside Out, so it is gone once the instance is disposed.
        /// </summary>
        public string Log => Path.Combine(Out, "log.txt");

        /// <summary>The pages printed so far (pageNNN.png, decoded by the stand-in).</summary>
        public string[] Pages => Directory.GetFiles(Out, "page???.png").OrderBy(f => f).ToArray();

        /// <summary>
        /// Writes one line to the printer's standard input. The background test sends "clear"
        /// through it before resuming.
        /// </summary>
        public void Send(string line) => _process.StandardInput.WriteLine(line);

        /// <summary>
        /// Polls done on the calling thread every 100 ms. It returns true as soon as done is true
        /// and false once the deadline has passed, so done is checked at least once even when
        /// seconds is 0. Example: 60 seconds allows about 600 checks. Callers wrap it in
        /// Assert.True and pass the printer log as the failure message.
        /// </summary>
        public static bool Until(Func<bool> done, double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Both steps swallow their own errors, so a process that has already exited, or a folder
        /// still held open, does not fail the test in its cleanup.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Closing standard input is the normal way to end the process. Kill runs only if
                // it has not exited within 3000 ms.
                _process.StandardInput.Close();
                if (!_process.WaitForExit(3000))
                {
                    _process.Kill();
                }
            }
            catch (Exception)
            {
            }
            try
            {
                Directory.Delete(Out, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, so these share the started app and its
    /// singletons with the other "App" tests one at a time.
    /// </summary>
    [Collection("App")]
    public class PrintJobTests : IDisposable
    {
        /// <summary>A print screen a failed test left open is cancelled, so the next test starts on a quiet app.</summary>
        public void Dispose()
        {
            // xUnit creates a new instance per test and disposes it after the test. A print screen
            // that a failed test left open is cancelled on the main thread here. The result of the
            // 30 s wait for it to close is not checked.
            var progress = Progress();
            if (progress != null)
            {
                AppFixture.OnMain(() =>
                {
                    progress.OnCancel.Execute(null);
                    return Task.CompletedTask;
                }).Wait();
                PrinterStandIn.Until(() => Progress() == null, 30);
            }
        }

        /// <summary>Registers the stand-in as the app does after the QR code: search at its address, then keep it as the current printer.</summary>
        private static async Task Register(PrinterStandIn printer, PrinterType type)
        {
            // the location permission the printer selection asks for (the phone's dialog answers yes): the joined SSID is read with it
            await AppFixture.OnMain(() => DependencyService.Get<IPermissions>().RequestPermissionsAsync(DependencyService.Get<IContextService>(), PermissionGroup.Location));
            // found is set by the callback, which cancels the search at the first printer it is
            // given. The search is made at the printer's own address only.
            PrinterData found = null;
            var search = PrinterService.Instance.SearchAsync(type, printer.Address, p =>
            {
                found = p;
                PrinterService.Instance.CancelSearch();
            });
            // WhenAny returns whichever task ends first. Assert.Same fails unless the search
            // itself ended within 20 s rather than the delay.
            Assert.Same(search, await Task.WhenAny(search, Task.Delay(20000)));
            Assert.NotNull(found);
            // The QR text is chosen by type: "QX10" for QX10 and "CP1500" for any other type. The
            // Wi-Fi settings parsed from it are copied onto the printer that was found.
            var wifi = QRCodeUtil.GenerateWifiSettingsFromQRCode(type, "SPLQR:1$" + (type == PrinterType.QX10 ? "QX10" : "CP1500") + "$A1B2C3$PWD");
            found.Ssid = wifi.SsidName;
            found.Password = wifi.Password;
            found.SecurityType = wifi.SecurityType;
            found.RegistrationDate = DateTime.UtcNow;
            // Registering comes before switching the current type, so the printer is already
            // stored when its type becomes current.
            PrinterService.Instance.RegisterPrinter(found);
            PrinterService.Instance.SwitchCurrentPrinterType(type);
        }

        /// <summary>Lays out and renders one page a colour as the preview does for printing (into the temporary print
        /// images), with the settings of each page; overcoat: the pages that get that overcoat pattern.</summary>
        private static (List<HistoryImage> Images, List<PrintAttributes> Settings, SKSize Size) Layout(PrinterType type, LayoutType layout, PaperType paper, SKColor[] colors, params int[] overcoat)
        {
            // The history service is a shared singleton. Clearing its temporary images first makes
            // the result hold only this job's pages.
            var service = PrintHistoryService.Instance;
            service.ClearTmpImages();
            var settings = new List<PrintAttributes>();
            SKSize size = default;
            // One page per colour. The overcoat indices are zero-based, so Layout(..., Colors, 1)
            // gives only the second page the OVERCOAT_1 pattern, which the printer saves as
            // page002-overcoat.bin.
            for (int i = 0; i < colors.Length; i++)
            {
                var pageSettings = TestPhoto.Settings(type, layout, paper);
                if (overcoat.Contains(i))
                {
                    pageSettings.SetStringValue(AttributeKey.OvercoatType, OvercoatType.OVERCOAT_1.ToString());
                }
                // A new creator per page, each holding one photo of that page's colour. Page 0 of
                // that one-photo layout is the page that gets rendered.
                var creator = new LayoutCreator();
                creator.Initialize(layout, paper, new List<IBaseImage> { new TestPhoto("photo" + i, colors[i]) });
                var page = creator.CreateLayoutPage(0, pageSettings.Attributes);
                using (var stream = new MemoryStream())
                {
                    // The page is rendered into memory and decoded only to read its pixel size.
                    // The returned size is that of the last rendered page.
                    new LayoutRenderer().RenderPageImage(stream, page, CancellationToken.None);
                    var data = stream.ToArray();
                    using (var bitmap = SKBitmap.Decode(data))
                    {
                        size = new SKSize(bitmap.Width, bitmap.Height);
                    }
                    // The service's current settings are set to this page's attributes just before
                    // its image is added.
                    service.PrintSettingAttributes = pageSettings.Attributes;
                    service.AddTmpImage(new MemoryStream(data));
                    Thread.Sleep(20);
                }
                // The settings list is built in page order, one entry per colour, each with
                // PrinterType.Unknown.
                settings.Add(new PrintAttributes(pageSettings.Attributes, PrinterType.Unknown));
            }
            // The images come back reversed from EnumTmpImages. The tests pair this list in order
            // with their colours and expect printer pages in the same order.
            return (service.EnumTmpImages().Reverse().ToList(), settings, size);
        }

        /// <summary>Opens the print progress screen with the pages, as the preview's print button does.</summary>
        private static Task Print(List<HistoryImage> images, List<PrintAttributes> settings) => AppFixture.OnMain(() =>
            NavigationService.Instance.PushModalAsync<PrintProgressViewModel>(new Dictionary<string, object>
            {
                { PrintProgressViewModel.InitializeParamPrintImagesKey, images },
                { PrintProgressViewModel.InitializeParamPrintSettingsKey, settings },
            }, false));

        /// <summary>Registers the QX10 that is out of paper and prints the colours on it until the print pauses.</summary>
        private static async Task<((List<HistoryImage> Images, List<PrintAttributes> Settings, SKSize Size) Job, PrintProgressViewModel Progress)> PrintUntilPaused(PrinterStandIn printer)
        {
            await Register(printer, PrinterType.QX10);
            var job = Layout(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB, Colors);
            await Print(job.Images, job.Settings);
            // Success means the progress screen reaches the Pause state within 60 s. The printer
            // log is the failure message.
            Assert.True(PrinterStandIn.Until(() => Progress()?.ProgressState == (int)PrintProgressViewModel.PrintProgressStateType.Pause, 60), File.ReadAllText(printer.Log));
            // Progress() is read again here so the caller gets the screen's view model as it is at
            // the pause.
            return (job, Progress());
        }

        /// <summary>The print progress screen's view model while it is shown, else null.</summary>
        private static PrintProgressViewModel Progress()
        {
            // Stays null when the current page is not a PrintProgressPage or its binding context
            // is another type.
            PrintProgressViewModel shown = null;
            // Navigation state is read on the main thread, and Wait blocks the caller until that
            // read has run.
            AppFixture.OnMain(() =>
            {
                shown = (NavigationService.Instance.CurrentPage as PrintProgressPage)?.BindingContext as PrintProgressViewModel;
                return Task.CompletedTask;
            }).Wait();
            return shown;
        }

        /// <summary>Whether the print screen shows that frame (its states are frames of PrintProgressPage).</summary>
        private static bool Shows(string frame) => OnMain(() => ((PrintProgressPage)NavigationService.Instance.CurrentPage).FindByName<Frame>(frame).IsVisible);

        /// <summary>
        /// Red and blue are far apart, so the near-colour check on a page's centre pixel cannot
        /// confuse them.
        /// </summary>
        private static readonly SKColor[] Colors = { new SKColor(220, 30, 30), new SKColor(30, 60, 200) };

        /// <summary>
        /// The page count is checked first. Zip then pairs the page files, sorted by name, with the
        /// colours in order. Each page must have the rendered size and a centre pixel near its
        /// colour, and the page's file name is the failure message.
        /// </summary>
        private static void AssertPrinted(PrinterStandIn printer, SKSize size, params SKColor[] colors)
        {
            Assert.Equal(colors.Length, printer.Pages.Length);
            foreach (var (page, color) in printer.Pages.Zip(colors))
            {
                using (var picture = SKBitmap.Decode(page))
                {
                    Assert.Equal(size, new SKSize(picture.Width, picture.Height));
                    Assert.True(TestPhoto.Near(picture.GetPixel(picture.Width / 2, picture.Height / 2), color), page);
                }
            }
        }

        [Fact]
        public async Task Qx10_prints_each_page_with_its_overcoat_and_closes()
        {
            using (var printer = new PrinterStandIn("QX10"))
            {
                await Register(printer, PrinterType.QX10);
                var job = Layout(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB, Colors, 1);

                await Print(job.Images, job.Settings);
                var progress = Progress();
                // Records the progress value at every property change. The list is locked because
                // the handler and the later read may run on different threads.
                var shown = new List<PrintProgressView.ProgressType>();
                progress.PropertyChanged += (s, e) =>
                {
                    lock (shown)
                    {
                        shown.Add(progress.Progress);
                    }
                };
                // Done only when both pages exist and the print screen has closed by itself.
                Assert.True(PrinterStandIn.Until(() => printer.Pages.Length == 2 && Progress() == null, 60), File.ReadAllText(printer.Log));
                AssertPrinted(printer, job.Size, Colors);
                // the colour passes the printer reported, in order
                lock (shown)
                {
                    // Distinct keeps the first occurrence in order. With two pages the second
                    // page's passes repeat the first's and are dropped, leaving one Yellow,
                    // Magenta, Cyan, Gray sequence.
                    var passes = shown.Where(p => p != PrintProgressView.ProgressType.Prepare && p != PrintProgressView.ProgressType.None).Distinct().ToList();
                    Assert.Equal(new[] { PrintProgressView.ProgressType.Yellow, PrintProgressView.ProgressType.Magenta, PrintProgressView.ProgressType.Cyan, PrintProgressView.ProgressType.Gray }, passes);
                }
                // Only the second page was given an overcoat in Layout, so only page002 has an
                // overcoat file.
                Assert.False(File.Exists(Path.Combine(printer.Out, "page001-overcoat.bin")));
                Assert.True(File.Exists(Path.Combine(printer.Out, "page002-overcoat.bin")));
            }
        }

        [Fact]
        public async Task Cp1500_prints_and_shows_the_finish_message()
        {
            // The printer runs with the "CP" model and is registered as a CP1500, printing one
            // page of the plain single layout on P paper.
            using (var printer = new PrinterStandIn("CP"))
            {
                await Register(printer, PrinterType.CP1500);
                var job = Layout(PrinterType.CP1500, LayoutType.Single, PaperType.P, Colors.Take(1).ToArray());

                await Print(job.Images, job.Settings);
                // Unlike the QX10 run, this screen stays open in the Finish state until OK is
                // pressed.
                Assert.True(PrinterStandIn.Until(() => Progress()?.ProgressState == (int)PrintProgressViewModel.PrintProgressStateType.Finish, 60), File.ReadAllText(printer.Log));
                var progress = Progress();
                Assert.Equal(LocalizeStrings.ms_Print_Start, progress.StatusMessage);
                Assert.True(Shows("FinishFrame"));
                AssertPrinted(printer, job.Size, Colors[0]);

                // OnOk closes the screen, which must be gone within 10 s.
                await AppFixture.OnMain(() => progress.OnOk.Execute());
                Assert.True(PrinterStandIn.Until(() => Progress() == null, 10));
            }
        }

        /// <summary>Out of paper: the printer pauses, the screen shows why with the resume button; resume prints the page.</summary>
        [Fact]
        public async Task Paper_error_pauses_and_resume_prints()
        {
            using (var printer = new PrinterStandIn("QX10", error: "paper"))
            {
                await Register(printer, PrinterType.QX10);
                var job = Layout(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB, Colors.Take(1).ToArray());

                await Print(job.Images, job.Settings);
                // The wait is on the resume command becoming executable rather than on the state.
                // The state and message are then checked at that moment.
                Assert.True(PrinterStandIn.Until(() => Progress()?.OnReturnableErrorResumePrint.CanExecute(null) == true, 60), File.ReadAllText(printer.Log));
                var progress = Progress();
                Assert.Equal((int)PrintProgressViewModel.PrintProgressStateType.Pause, progress.ProgressState);
                Assert.Equal(LocalizeStrings.ms_Printer_Error_Paper_End_QX, progress.StatusMessage);
                Assert.True(Shows("PauseFrame"));

                // Resuming must print the one page and close the screen within 60 s.
                await AppFixture.OnMain(() => progress.OnReturnableErrorResumePrint.Execute());
                Assert.True(PrinterStandIn.Until(() => printer.Pages.Length == 1 && Progress() == null, 60), File.ReadAllText(printer.Log));
                AssertPrinted(printer, job.Size, Colors[0]);
            }
        }

        [Fact]
        public async Task Cancel_while_paused_ends_the_print()
        {
            using (var printer = new PrinterStandIn("QX10", error: "paper"))
            {
                // The print is started on the out-of-paper printer, and the call returns once the
                // screen is paused.
                var (_, progress) = await PrintUntilPaused(printer);
                await AppFixture.OnMain(() =>
                {
                    progress.OnCancel.Execute(null);
                    return Task.CompletedTask;
                });
                Assert.True(PrinterStandIn.Until(() => Progress() == null, 30), File.ReadAllText(printer.Log));
                // A log without "printed" shows that cancelling while paused sent no page to
                // paper.
                Assert.DoesNotContain("printed", File.ReadAllText(printer.Log));
            }
        }

        /// <summary>The app goes to the background while the printer waits out of paper: the job stops with pages
        /// left; back in front the screen offers to restart, and the restart prints the pages not yet printed.</summary>
        [Fact]
        public async Task Going_to_the_background_stops_and_restart_prints_the_rest()
        {
            using (var printer = new PrinterStandIn("QX10", error: "paper"))
            {
                var (job, progress) = await PrintUntilPaused(printer);
                OnMain(() =>
                {
                    // OnSleep and OnResume are the screen's background and foreground handlers,
                    // called on the main thread as the app's lifecycle would call them.
                    progress.OnSleep();
                    return true;
                });
                // "session closed" in the log shows the job stopped on the printer's side while
                // the app was in the background.
                Assert.True(PrinterStandIn.Until(() => File.ReadAllText(printer.Log).Contains("session closed"), 30), File.ReadAllText(printer.Log));
                // "clear" is sent before resuming, so the restart meets a printer that accepts the
                // pages.
                printer.Send("clear");
                OnMain(() =>
                {
                    progress.OnResume();
                    return true;
                });
                // The restart is offered as a confirmation dialog. StubHost.Dialogs is read on the
                // main thread until its last dialog has that message.
                Assert.True(PrinterStandIn.Until(() => OnMain(() => StubHost.Dialogs.LastOrDefault()?.Message) == LocalizeStrings.ms_Confirm_Restart_Print, 30));
                // Pressing the positive button restarts the print.
                OnMain(() => StubHost.Dialogs.Last().GetButton((int)DialogButtonType.Positive).PerformClick());

                Assert.True(PrinterStandIn.Until(() => Progress() == null, 60), File.ReadAllText(printer.Log));
                // the first page again (its first copy was not printed), then the second
                AssertPrinted(printer, job.Size, Colors[0], Colors[0], Colors[1]);
            }
        }

        /// <summary>
        /// Runs get on the main thread and blocks until it has run, giving its value to synchronous
        /// code. Callers that only need the side effect return true.
        /// </summary>
        private static T OnMain<T>(Func<T> get)
        {
            T value = default;
            AppFixture.OnMain(() =>
            {
                value = get();
                return Task.CompletedTask;
            }).Wait();
            return value;
        }

        /// <summary>A printed layout kept in the history is listed, zooms, reprints through the print screen and is deleted.</summary>
        [Fact]
        public async Task History_lists_reprints_and_deletes_a_printed_layout()
        {
            using (var printer = new PrinterStandIn("QX10"))
            {
                await Register(printer, PrinterType.QX10);
                // what the preview keeps of a printed page while "save print history" is on
                var job = Layout(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB, Colors.Take(1).ToArray());
                var service = PrintHistoryService.Instance;
                // The history entry takes the service's current print settings, so they are set
                // before the picture is added.
                service.PrintSettingAttributes = TestPhoto.Settings(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB).Attributes;
                using (var page = File.OpenRead(job.Images[0].Path))
                {
                    service.AddHistoryImage(page);
                }
                // The tests take the first entry of HistoryImageList as the one just added.
                var saved = service.HistoryImageList.First();

                await AppFixture.OnMain(() => NavigationService.Instance.PushAsync<PrintHistoryViewModel>(null, false));
                var history = OnMain(() => NavigationService.Instance.CurrentPage.BindingContext as PrintHistoryViewModel);
                // Gives, for an image, a function that returns its index in the page's list by
                // path, or -1 when it is not listed. It is re-evaluated at every poll.
                Func<int> Listed(HistoryImage image) => () => history.HistoryImages.ToList().FindIndex(i => i.Path == image.Path);
                Assert.True(PrinterStandIn.Until(() => Listed(saved)() >= 0, 10));

                OnMain(() =>
                {
                    // A single tap by index opens the zoom preview, which sets PreviewInfo.
                    history.SingleTappedItemCommand.Execute(Listed(saved)());
                    return history.PreviewInfo;
                });
                Assert.NotNull(history.PreviewInfo);
                OnMain(() =>
                {
                    // The preview's action on the listed item reprints it through the print
                    // screen.
                    history.PreviewActionCommand.Execute(history.HistoryImages.ElementAt(Listed(saved)()));
                    return true;
                });
                Assert.True(PrinterStandIn.Until(() => printer.Pages.Length == 1 && Progress() == null, 60), File.ReadAllText(printer.Log));
                AssertPrinted(printer, job.Size, Colors[0]);

                // the reprint is the newest entry now; select it and delete it
                var reprinted = service.HistoryImageList.First();
                // The reprint makes a new history entry with its own path.
                Assert.NotEqual(saved.Path, reprinted.Path);
                // After the reprint, the new entry is listed and the original one is no longer in
                // the list.
                Assert.True(PrinterStandIn.Until(() => Listed(reprinted)() >= 0 && Listed(saved)() < 0, 10));
                OnMain(() =>
                {
                    // In select mode a tap selects the item instead of opening the preview.
                    // ConfirmDeleteCommand then asks before deleting.
                    history.IsSelectMode = true;
                    history.SingleTappedItemCommand.Execute(Listed(reprinted)());
                    history.ConfirmDeleteCommand.Execute(null);
                    return true;
                });
                Assert.True(PrinterStandIn.Until(() => OnMain(() => StubHost.Dialogs.LastOrDefault()?.Message) == LocalizeStrings.ms_Confirm_Delete_PrintHistory, 10));
                OnMain(() => StubHost.Dialogs.Last().GetButton((int)DialogButtonType.Positive).PerformClick());
                Assert.True(PrinterStandIn.Until(() => Listed(reprinted)() < 0, 10));
                // Deleting removes both the picture and its settings file.
                Assert.False(File.Exists(reprinted.Path) || File.Exists(reprinted.JSONPath));
                // The history page is popped so the next test starts from the page below it.
                await AppFixture.OnMain(() => NavigationService.Instance.PopAsync(null, false));
            }
        }

        /// <summary>For the printer type the companion printing app prints for (CP), the history reprint hands
        /// the picture to that app: the phone gets its share intent with the history picture.</summary>
        [Fact]
        public async Task Companion_app_printer_gets_the_picture_by_share_intent()
        {
            // the companion app as the phone host installs it (install jp.co.selnevel.bsd.ad.pixmaprint)
            const string package = "jp.co.selnevel.bsd.ad.pixmaprint";
            // The app is registered from the phone host's install manifest. The finally block
            // removes it again, so other tests do not see it installed.
            var manifest = global::Phone.PhoneHost.Installable[package];
            var app = new InstalledApp(package, manifest.Activity, manifest.Actions, manifest.Schemes);
            StubHost.InstalledApps.Add(app);
            try
            {
                // CPIS is the current type, so the reprint goes to the other app instead of a
                // printer. That is why no printer is registered here.
                PrinterService.Instance.SwitchCurrentPrinterType(PrinterType.CPIS);
                var job = Layout(PrinterType.CPIS, LayoutType.Nup_4, PaperType.P, Colors.Take(1).ToArray());
                var service = PrintHistoryService.Instance;
                service.PrintSettingAttributes = TestPhoto.Settings(PrinterType.CPIS, LayoutType.Nup_4, PaperType.P).Attributes;
                using (var page = File.OpenRead(job.Images[0].Path))
                {
                    service.AddHistoryImage(page);
                }
                var saved = service.HistoryImageList.First();

                await AppFixture.OnMain(() => NavigationService.Instance.PushAsync<PrintHistoryViewModel>(null, false));
                var history = OnMain(() => NavigationService.Instance.CurrentPage.BindingContext as PrintHistoryViewModel);
                // Index of the saved entry in the page's list, or -1 while it is not listed.
                int Listed() => history.HistoryImages.ToList().FindIndex(i => i.Path == saved.Path);
                Assert.True(PrinterStandIn.Until(() => Listed() >= 0, 10));
                OnMain(() =>
                {
                    // The tap and the preview action run in the same main-thread call.
                    history.SingleTappedItemCommand.Execute(Listed());
                    history.PreviewActionCommand.Execute(history.HistoryImages.ElementAt(Listed()));
                    return true;
                });
                // the paper to load, then the companion app opens with the picture
                Assert.True(PrinterStandIn.Until(() => OnMain(() => StubHost.Dialogs.LastOrDefault()?.Message) == string.Format(LocalizeStrings.ms_Confirm_Reprint_Paper, LocalizeStrings.gl_Confirm_Reprint_Paper_P), 10));
                // The positive button is pressed, or the negative one when the dialog has no
                // positive button.
                OnMain(() => (StubHost.Dialogs.Last().GetButton((int)DialogButtonType.Positive) ?? StubHost.Dialogs.Last().GetButton((int)DialogButtonType.Negative)).PerformClick());
                // Success is an external activity started for the installed package within 20 s.
                Assert.True(PrinterStandIn.Until(() => StubHost.ExternalActivities.Any(a => a.Handler == app.Package), 20));

                var shared = StubHost.ExternalActivities.Last(a => a.Handler == app.Package);
                // The picture arrives as a multiple-item send intent whose stream extra must hold
                // exactly one URI.
                Assert.Equal(Intent.ActionSendMultiple, shared.Intent.Action);
                var uri = Assert.Single(((Java.Util.ArrayList)shared.Intent.GetParcelableExtra(Intent.ExtraStream)).ToArray());
                // The shared URI is opened through the content resolver, so the test decodes what
                // the receiving app would read.
                using (var picture = SKBitmap.Decode(global::Android.App.Application.Context.ContentResolver.OpenInputStream((global::Android.Net.Uri)uri)))
                {
                    Assert.Equal(job.Size, new SKSize(picture.Width, picture.Height));
                    // The pixel is sampled a quarter of the way in for the four-up layout, not at
                    // the centre as AssertPrinted samples.
                    Assert.True(TestPhoto.Near(picture.GetPixel(picture.Width / 4, picture.Height / 4), Colors[0]));
                }
                OnMain(() =>
                {
                    // Finishing the external activity returns to the app before the history page
                    // is popped.
                    shared.Finish();
                    return true;
                });
                await AppFixture.OnMain(() => NavigationService.Instance.PopAsync(null, false));
            }
            finally
            {
                // Runs even when an assertion above throws.
                StubHost.InstalledApps.Remove(app);
            }
        }

        /// <summary>From the start: a QX10 registered by its QR code, three photos of the phone chosen for the single
        /// layout, the preview's print button right away (no page swiped): the printer gets the three pages with those
        /// photos, at the size of the pages kept in the print history, which lists them.</summary>
        [Fact]
        public void Print_from_the_preview_reaches_the_printer()
        {
            // A third colour, green, joins red and blue so that three distinct pages can be
            // recognised.
            var colors = new[] { Colors[0], Colors[1], new SKColor(30, 160, 60) };
            using (var printer = new PrinterStandIn("QX10"))
            using (var phone = new PhoneProcess(printer.Address, prepare: data =>
            {
                WithTipsOff(data);
                for (var i = 0; i < colors.Length; i++)
                {
                    // The photos go in a Trip folder under the phone's Pictures, which the app
                    // lists as an album of that name.
                    var photo = Path.Combine(data, "sdcard", "Pictures", "Trip", "trip" + i + ".jpg");
                    Directory.CreateDirectory(Path.GetDirectoryName(photo));
                    using (var bitmap = new SKBitmap(1600, 1200))
                    using (var file = File.Create(photo))
                    {
                        bitmap.Erase(colors[i]);
                        bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 95);
                    }
                }
            }))
            {
                // RegisterByQr registers the printer at the address PhoneProcess was given, here
                // the printer's own address.
                phone.RegisterByQr("QX10", "SPLQR:1$QX10$A1B2C3$PWD");
                phone.Do("tap OK");
                phone.Do("tap Square single");
                phone.Do("tap OK");
                phone.Do("tap " + LocalizeStrings.gl_PhotoLocation_Local);
                phone.Do("tap Trip");
                for (var i = 0; i < colors.Length; i++)
                {
                    phone.Do("tap Item " + i);
                }
                phone.Do("tap ctl_photoSelect_ok");
                phone.WaitFor(new[] { "page LayoutPreviewPage" }, 30);
                phone.Do("tap ctl_preview_print");
                // Done when three pages exist and the printer has closed its session, within 90 s.
                // The phone's screen and the printer log are the failure message.
                Assert.True(PrinterStandIn.Until(() => printer.Pages.Length == 3 && File.ReadAllText(printer.Log).Contains("session closed"), 90), phone.Screen + File.ReadAllText(printer.Log));
                // After the print the app is back on the preview with no print screen left.
                phone.WaitFor(new[] { "page LayoutPreviewPage" }, 30);
                Assert.DoesNotContain("PrintProgressPage", phone.Screen);

                // The history folder must hold exactly one picture per printed page.
                var kept = Directory.GetFiles(Path.Combine(phone.Data, "data", "files", "Documents", ".Print", "History"), "*.jpg");
                Assert.Equal(3, kept.Length);
                // Every printed page must have the size of a kept history picture.
                using (var shown = SKBitmap.Decode(kept[0]))
                {
                    var printed = printer.Pages.Select(SKBitmap.Decode).ToList();
                    Assert.All(printed, p => Assert.Equal((shown.Width, shown.Height), (p.Width, p.Height)));
                    // Page order is not checked, only that each colour appears among the printed
                    // pages. The decoded bitmaps are disposed afterwards.
                    Assert.All(colors, c => Assert.Contains(printed, p => TestPhoto.Near(p.GetPixel(p.Width / 2, p.Height / 2), c)));
                    printed.ForEach(p => p.Dispose());
                }
                phone.Do("back");
                phone.Do("tap imageViewRightIcon");
                phone.Do("tap " + LocalizeStrings.gl_Menu_PrintHistory);
                // The history page lists one item per kept page. Each item prints HistoryImage's
                // full type name on its own line.
                Assert.Equal(3, phone.Screen.Split('\n').Count(l => l.Contains(typeof(HistoryImage).FullName)));
                Assert.Empty(phone.Errors());
            }
        }

        /// <summary>The QX10 single layout's tips dismissed ("don't show again"), as the app keeps it in its preferences.</summary>
        internal const string TipsOff = "\"TipsDisabledLayoutList\": \"{\\\"SquareSingle\\\":[0,1]}\"";

        /// <summary>
        /// Writes a preferences file holding only the dismissed tips, replacing any file already
        /// there.
        /// </summary>
        private static void WithTipsOff(string data)
        {
            Directory.CreateDirectory(Path.Combine(data, "data", "shared_prefs"));
            File.WriteAllText(Path.Combine(data, "data", "shared_prefs", "Default.json"), "{ " + TipsOff + " }");
        }

        /// <summary>A red photo shared from the gallery opens the preview; its print button is tapped.</summary>
        private static void SharePhotoAndPrint(PhoneProcess phone)
        {
            // The photo is written in the phone's data root, outside its Pictures folder, and
            // shared in from there.
            var photo = Path.Combine(phone.Data, "red.jpg");
            using (var bitmap = new SKBitmap(1600, 1200))
            using (var file = File.Create(photo))
            {
                bitmap.Erase(Colors[0]);
                bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 95);
            }
            phone.Do("share " + photo);
            // The preview must be shown right after the share, with no wait.
            Assert.Contains("page LayoutPreviewPage", phone.Screen);
            phone.Do("tap ctl_preview_print");
        }

        /// <summary>With "save print history" turned off in the app settings, the preview's print still reaches the
        /// printer, and the printed page is not kept in the history.</summary>
        [Fact]
        public void Print_with_history_off_keeps_no_history()
        {
            using (var printer = new PrinterStandIn("QX10"))
            using (var phone = new PhoneProcess(printer.Address, prepare: WithTipsOff))
            {
                phone.RegisterByQr("QX10", "SPLQR:1$QX10$A1B2C3$PWD");
                phone.Do("tap OK");
                phone.Do("tap imageViewRightIcon");
                phone.Do("tap " + LocalizeStrings.gl_Menu_AppSetting);
                // Tapping the "save print history" switch turns it off.
                phone.Do("tap " + LocalizeStrings.gl_AppSetting_Save_PrintHistory);
                // Two backs return to Home before the share.
                phone.Do("back");
                phone.Do("back");
                SharePhotoAndPrint(phone);
                Assert.True(PrinterStandIn.Until(() => printer.Pages.Length == 1, 60), phone.Screen + File.ReadAllText(printer.Log));

                var history = Path.Combine(phone.Data, "data", "files", "Documents", ".Print", "History");
                // The history folder may never be created, and a missing folder counts as empty.
                Assert.Empty(Directory.Exists(history) ? Directory.GetFiles(history, "*.jpg") : new string[0]);
                Assert.Empty(phone.Errors());
            }
        }

        /// <summary>From the start: a layout printed earlier (in the phone's print history) is listed under
        /// Information > Print history, its zoom preview prints it again on the QX10.</summary>
        [Fact]
        public void History_page_from_the_start_reprints_on_the_printer()
        {
            // The page is rendered in the test's own app before the phone starts, so the phone's
            // history holds a picture of known size and colour.
            var job = Layout(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB, Colors.Take(1).ToArray());
            var data = File.ReadAllBytes(job.Images[0].Path);
            using (var printer = new PrinterStandIn("QX10"))
            using (var phone = new PhoneProcess(printer.Address, prepare: root =>
            {
                // what the app keeps of a printed page: the picture and its print settings
                var folder = Path.Combine(root, "data", "files", "Documents", ".Print", "History");
                Directory.CreateDirectory(folder);
                // A history entry is a picture plus a JSON file of its print settings with the
                // same base name.
                File.WriteAllBytes(Path.Combine(folder, "2026121400000000.jpg"), data);
                FENLEDEX.Library.Common.JSonUtils.SerializeToFile(Path.Combine(folder, "2026121400000000.json"), new PrintAttributes(TestPhoto.Settings(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB).Attributes, PrinterType.QX10));
                // a later page whose settings file was left empty is passed over, not the whole list
                File.WriteAllBytes(Path.Combine(folder, "2026121500000000.jpg"), data);
                // The empty settings file is the entry that must be skipped while the valid one
                // still lists.
                File.WriteAllBytes(Path.Combine(folder, "2026121500000000.json"), new byte[0]);
            }))
            {
                phone.RegisterByQr("QX10", "SPLQR:1$QX10$A1B2C3$PWD");
                phone.Do("tap OK");
                phone.Do("tap imageViewRightIcon");
                phone.Do("tap " + LocalizeStrings.gl_Menu_PrintHistory);
                Assert.Contains("page PrintHistoryPage", phone.Screen);
                // The "no history" text must not be shown, so the valid entry was listed despite
                // the empty one.
                Assert.DoesNotContain(LocalizeStrings.gl_PrintHistory_No_History, phone.Screen);
                // Tapping the first item by its type name opens the zoom preview, whose print
                // button reprints it.
                phone.Do("tap " + typeof(HistoryImage).FullName);
                Assert.Contains("PreviewView", phone.Screen);
                phone.Do("tap " + LocalizeStrings.gl_PrintHistory_Print);
                // The printer closing its session marks the end of the reprint.
                Assert.True(PrinterStandIn.Until(() => File.ReadAllText(printer.Log).Contains("session closed"), 60), phone.Screen + File.ReadAllText(printer.Log));
                AssertPrinted(printer, job.Size, Colors[0]);
                // the print screen closes by itself after the finish, back on the history with its bar (back, selection)
                phone.WaitFor(new[] { "page PrintHistoryPage" }, 30);
                Assert.DoesNotContain("PrintProgressPage", phone.Screen);
                // The back icon and the selection button show the history page's bar was restored
                // after the print screen closed.
                Assert.Contains("#imageViewBack", phone.Screen);
                Assert.Contains("Button \"" + LocalizeStrings.gl_PrintHistory_SelectItem + "\" #textRight", phone.Screen);
                Assert.Empty(phone.Errors());
            }
        }
    }
}
