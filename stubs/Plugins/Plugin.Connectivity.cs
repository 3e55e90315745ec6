// Stand-in for Plugin.Connectivity: whether the phone is connected, read from its network switch.
using PhoneStandIn;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public sealed class ConnectivityImplementation
    {
        public bool IsConnected => Phone.Current.NetworkOn;
    }
}
