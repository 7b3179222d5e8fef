// Stand-in for Android.OS: the API level the phone reports (StubHost.SdkInt), Bundle, cancellation
// signals, file descriptors and the shared-storage folders (under StubHost.DataRoot/sdcard).
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)StubHost.SdkInt;
        }
    }

    public interface IParcelable
    {
    }

    /// <summary>A window token; opaque.</summary>
    public interface IBinder
    {
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutString(string key, string value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;

        internal object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;

        internal void Put(string key, object value) => _values[key] = value;
    }

    public class OperationCanceledException : Java.Lang.Throwable
    {
        public OperationCanceledException() : base("The operation has been canceled.")
        {
        }
    }

    public sealed class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public void Cancel() => IsCanceled = true;

        public void ThrowIfCanceled()
        {
            if (IsCanceled)
            {
                throw new OperationCanceledException();
            }
        }
    }

    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(string path) => FileDescriptor = new Java.IO.FileDescriptor(path);

        public Java.IO.FileDescriptor FileDescriptor { get; }

        /// <summary>
        /// Close does nothing in this stub, so the FileDescriptor stays usable afterwards;
        /// Android's ParcelFileDescriptor.close releases the underlying descriptor.
        /// </summary>
        public void Close()
        {
        }
    }

    /// <summary>Shared storage: StubHost.DataRoot/sdcard.</summary>
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDcim = "DCIM";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(StubHost.ExternalStorageDir);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(StubHost.ExternalStorageDir, type ?? string.Empty));
        }
    }
}
