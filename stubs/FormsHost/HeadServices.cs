// Stands in for the Android platform head (no Android here): the DependencyService services the
// Droid project registers for the shared code (device facts, app name and version, keyboard).
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using SolroNia.Contracts.Data;

namespace FormsHost
{
    /// <summary>
    /// Device facts: the machine's name, its LAN IPv4 address and an id kept in the data folder.
    /// </summary>
    public sealed class DeviceService : IDeviceService
    {
        private static readonly object gate = new object();

        public string GetDeviceID()
        {
            // Android's ANDROID_ID: 16 hex digits, fixed for the device.
            lock (gate)
            {
                string file = Path.Combine(Host.DataFolder, "DeviceId.txt");
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0)
                    {
                        return id;
                    }
                }

                string created = Guid.NewGuid().ToString("N").Substring(0, 16);
                Directory.CreateDirectory(Host.DataFolder);
                File.WriteAllText(file, created);
                return created;
            }
        }

        public string GetDeviceName()
        {
            return Environment.MachineName;
        }

        public string GetIpAddress()
        {
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }

                    UnicastIPAddressInformation address = nic.GetIPProperties().UnicastAddresses
                        .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a.Address));
                    if (address != null)
                    {
                        return address.Address.ToString();
                    }
                }
            }
            catch (NetworkInformationException)
            {
            }

            return "127.0.0.1";
        }
    }

    /// <summary>
    /// The installed app's label and version name, read from the app assembly.
    /// </summary>
    public sealed class AppService : IAppService
    {
        public string GetNameOfApp()
        {
            Assembly assembly = typeof(SolroNia.Application).Assembly;
            return assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
        }

        public string GetVersionNumber()
        {
            Assembly assembly = typeof(SolroNia.Application).Assembly;
            string version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (string.IsNullOrEmpty(version))
            {
                return assembly.GetName().Version.ToString(3);
            }

            int plus = version.IndexOf('+');
            return plus < 0 ? version : version.Substring(0, plus);
        }
    }

    /// <summary>
    /// There is no soft keyboard in a console: hiding it does nothing.
    /// </summary>
    public sealed class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
        }
    }
}
