// Stand-in for the host SDK (Crestron.SimplSharp), not the SDK: only the types and members the project calls.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Crestron.SimplSharp
{
    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET
        {
            GET_MAC_ADDRESS,
        }

        /// <summary>The MAC address of this machine's first non-loopback network interface, as colon-separated hex.</summary>
        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short ethernetAdapter)
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .First(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return string.Join(":", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")));
        }
    }

    public static class CrestronConsole
    {
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>Answers "ver -m" with this stand-in's own version; any other command is not sent.</summary>
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            if (command != "ver -m")
            {
                return false;
            }
            Version v = typeof(CrestronConsole).Assembly.GetName().Version;
            response = string.Format("Version: {0}.{1}.{2}", v.Major, v.Minor, v.Build);
            return true;
        }
    }

    public static class ErrorLog
    {
        public static void Error(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
