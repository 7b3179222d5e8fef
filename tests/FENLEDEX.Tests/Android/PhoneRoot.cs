using System;
using System.IO;
using FENLEDEX.Library.Common;
using AndroidApp = Android.App.Application;
using StubHost = Android.StubHost;

namespace FENLEDEX.Tests.Android
{
    /// <summary>
    /// A fresh phone storage for one test: points the stand-in's data root at a new temp folder (and the
    /// API level at the one asked for), makes sure there is an application context, and puts both back
    /// afterwards.
    /// </summary>
    internal sealed class PhoneRoot : IDisposable
    {
        private readonly string _oldRoot = StubHost.DataRoot;
        private readonly int _oldSdk = StubHost.SdkInt;

        public PhoneRoot(int sdkInt = 28)
        {
            Root = Path.Combine(Path.GetTempPath(), "fenledex-phone-" + Guid.NewGuid().ToString("N"));
            StubHost.DataRoot = Root;
            StubHost.SdkInt = sdkInt;
            if (AndroidApp.Context == null)
            {
                new AndroidApp();
            }
        }

        public string Root { get; }

        public string Sdcard(params string[] parts) => Path.Combine(StubHost.ExternalStorageDir, Path.Combine(parts));

        public void Dispose()
        {
            StubHost.DataRoot = _oldRoot;
            StubHost.SdkInt = _oldSdk;
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>The app's context as the platform services ask for it.</summary>
    internal sealed class AppContextService : IContextService
    {
        public object Current => AndroidApp.Context;

        public void FinishApp()
        {
        }
    }
}
