using System;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.Runtime;
using FENLEDEX.Android;
using FENLEDEX.Android.Models.FileAccess;
using FENLEDEX.Models.FileAccess;
using Xunit;

namespace FENLEDEX.Tests.AppTests
{
    /// <summary>
    /// Starts the app once on the Android stand-in, as the launcher does (application object, then
    /// MainActivity: Forms.Init, view model registration, App), with its data in a temporary folder
    /// and every address the app reads pointed at this machine.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private static readonly string[] ServerSettings =
        {
            "FENLEDEX_FIRMWARE_URL", "FENLEDEX_FIRMWARE_STAGING_URL", "FENLEDEX_PRINTERLOG_URL",
            "FENLEDEX_PRINTERLOG_PESP_URL", "FENLEDEX_CLOUDLINK_AUTH_URL", "FENLEDEX_CLOUDLINK_API_URL", "FENLEDEX_STORE_URL",
        };

        public string DataRoot { get; }

        public AppFixture()
        {
            // a loopback address of its own, so that runs side by side don't meet
            Environment.SetEnvironmentVariable("FENLEDEX_PRINTER_ADDRESS", "127.9." + Random.Shared.Next(256) + "." + Random.Shared.Next(1, 255));
            foreach (var name in ServerSettings)
            {
                Environment.SetEnvironmentVariable(name, "http://127.0.0.1:9/");
            }
            StubHost.DataRoot = Path.Combine(Path.GetTempPath(), "fenledex-app-" + Guid.NewGuid().ToString("N"));
            // The platform code fixes the app's Documents folder for the process the first time it reads it (as a
            // phone does); when a Phone-collection test read it first, under its own temporary root, the app runs
            // there, so that its files are in its files folder (FileProvider shares only those).
            DataRoot = Path.GetFullPath(Path.Combine(new PathExDependOS_Android().GetDirectoryPath(DirectoryKey.Documents), "..", "..", ".."));
            StubHost.DataRoot = DataRoot;
            StubHost.Invoke(() => new FENLEDEXApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate());
            StubHost.Launch(typeof(MainActivity));
            Assert.True(StubHost.WaitForIdle(TimeSpan.FromSeconds(60)));
        }

        /// <summary>Runs UI work on the phone's main thread, as the app's own code runs.</summary>
        public static Task OnMain(Func<Task> action)
        {
            var done = new TaskCompletionSource<bool>();
            StubHost.Post(async () =>
            {
                try
                {
                    await action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(DataRoot, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>Tests that use the started app (Forms, DependencyService, App's data models) run one at a time.</summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
