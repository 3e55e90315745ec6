using Microsoft.AppCenter;
using Xamarin.Forms;

[assembly: Dependency(typeof(Savings.Droid.DeviceId))]
namespace Savings.Droid
{
    /// <summary>The phone's push token: the id this install is registered under for push.</summary>
    public class DeviceId : IDeviceId
    {
        public string GetDeviceId()
        {
            return AppCenter.GetInstallIdAsync().Result?.ToString();
        }
    }
}
