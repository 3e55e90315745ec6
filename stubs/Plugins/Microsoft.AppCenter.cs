// Stand-in for Microsoft.AppCenter: the analytics/push service is not reached from here. Start
// remembers that it ran; the install id is made once and kept in the phone's data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using PhoneStandIn;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly object gate = new object();
        static bool started;

        public static void Start(string appSecret, params Type[] services)
        {
            lock (gate) started = true;
        }

        /// <summary>The id of this installation; null until Start has run.</summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (gate)
            {
                if (!started) return Task.FromResult<Guid?>(null);
                var file = Path.Combine(Phone.Current.DataFolder, "appcenter_install_id");
                if (!File.Exists(file) || !Guid.TryParse(File.ReadAllText(file).Trim(), out var id))
                {
                    id = Guid.NewGuid();
                    File.WriteAllText(file, id.ToString());
                }
                return Task.FromResult<Guid?>(id);
            }
        }
    }
}
