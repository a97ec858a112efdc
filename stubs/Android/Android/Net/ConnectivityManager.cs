// Stand-in for android.net.ConnectivityManager and NetworkInfo: the phone's network, as the app
// asks whether it is online. The stand-in phone is on this machine's network: it is connected
// while the machine has a network interface that is up (the loopback one counts, since the shop's
// server stand-in is on this machine).
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        ConnectivityManager()
        {
        }

        // The network in use; null when there is none.
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                bool up = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                return up ? new NetworkInfo() : null;
            }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }
    }
}
