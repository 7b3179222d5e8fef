// Stand-in for Xamarin.Essentials.Browser and BrowserLaunchMode. There is no browser on the host: each
// address opened is recorded in OpenedUris and announced through Opened, so the host can show it (the Android
// stand-in starts its browser activity there, over the app until Back).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External,
    }

    public static class Browser
    {
        private static readonly object _lock = new object();
        private static readonly List<Uri> _openedUris = new List<Uri>();

        /// <summary>Raised for each address opened, with the way it was asked to open.</summary>
        public static event Action<Uri, BrowserLaunchMode> Opened;

        /// <summary>The addresses opened so far, oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get
            {
                lock (_lock)
                {
                    return _openedUris.ToArray();
                }
            }
        }

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri), "Uri cannot be empty.");
            }
            return OpenAsync(new Uri(uri), launchMode);
        }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            lock (_lock)
            {
                _openedUris.Add(uri);
            }
            Opened?.Invoke(uri, launchMode);
            return Task.CompletedTask;
        }
    }
}
