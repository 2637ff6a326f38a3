// Stand-in for Xamarin.Essentials (its netstandard build throws NotImplementedInReferenceAssembly
// for Connectivity here): the app's "Check Internet" job asks whether the device is online.
// The answer comes from this machine's own network interfaces; no host is contacted.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        /// <summary>
        /// Internet when a non-loopback interface is up and has a gateway; Local when interfaces
        /// are up (loopback included) but none has a gateway; None when no interface is up;
        /// Unknown when the interfaces cannot be read.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                NetworkInterface[] interfaces;
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (Exception ex) when (ex is NetworkInformationException || ex is PlatformNotSupportedException)
                {
                    return NetworkAccess.Unknown;
                }

                bool anyUp = false;
                foreach (NetworkInterface networkInterface in interfaces)
                {
                    bool loopback = networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback;
                    // Linux reports the loopback interface's state as Unknown while it works.
                    bool up = networkInterface.OperationalStatus == OperationalStatus.Up
                        || (loopback && networkInterface.OperationalStatus == OperationalStatus.Unknown);
                    if (!up)
                    {
                        continue;
                    }

                    anyUp = true;
                    if (!loopback && HasGateway(networkInterface))
                    {
                        return NetworkAccess.Internet;
                    }
                }

                return anyUp ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        private static bool HasGateway(NetworkInterface networkInterface)
        {
            try
            {
                return networkInterface.GetIPProperties().GatewayAddresses
                    .Any(gateway => gateway.Address != null
                        && !gateway.Address.Equals(IPAddress.Any)
                        && !gateway.Address.Equals(IPAddress.IPv6Any));
            }
            catch (Exception ex) when (ex is NetworkInformationException || ex is PlatformNotSupportedException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// How far the device can reach.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        Internet
    }
}
