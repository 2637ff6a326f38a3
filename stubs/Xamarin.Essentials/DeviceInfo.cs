// Stand-in for Xamarin.Essentials (its netstandard build reports an unknown platform here): the
// app asks whether it runs on iOS to choose how it reads the signature image. The console host
// stands in for the Android platform, so Platform is Android.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }
    }

    /// <summary>
    /// A platform name, compared by value.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DevicePlatform left, DevicePlatform right)
        {
            return !left.Equals(right);
        }

        public bool Equals(DevicePlatform other)
        {
            return string.Equals(name, other.name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is DevicePlatform other && Equals(other);
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }
}
