// Stand-in for Xamarin.Essentials.DeviceInfo and DevicePlatform: the device the app runs on reports
// Android. Model and manufacturer are read from the machine (Linux DMI data, else the machine name and
// "unknown", as Android reports an unset value); all three strings can be set by the host.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model { get; set; } = ReadDmi("product_name") ?? Environment.MachineName;

        public static string Manufacturer { get; set; } = ReadDmi("sys_vendor") ?? "unknown";

        /// <summary>The operating system version.</summary>
        public static string VersionString { get; set; } = Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;

        private static string ReadDmi(string name)
        {
            try
            {
                var value = File.ReadAllText(Path.Combine("/sys/devices/virtual/dmi/id", name)).Trim();
                return value.Length > 0 ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _devicePlatform;

        private DevicePlatform(string devicePlatform)
        {
            _devicePlatform = devicePlatform;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => _devicePlatform == other._devicePlatform;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _devicePlatform?.GetHashCode() ?? 0;

        public override string ToString() => _devicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
