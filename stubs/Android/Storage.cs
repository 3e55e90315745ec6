// Stand-in for the phone's web cookie store (Android.Webkit.CookieManager) and secure settings
// (Android.Provider.Settings.Secure): kept in the phone's data folder, so they outlive a restart.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneStandIn;

namespace Android.Webkit
{
    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        string File => Path.Combine(Phone.Current.DataFolder, "cookies");

        Dictionary<string, string> Read() =>
            System.IO.File.Exists(File)
                ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();

        void Write(Dictionary<string, string> cookies) =>
            System.IO.File.WriteAllLines(File, cookies.Select(c => c.Key + "\t" + c.Value));

        /// <summary>The cookies kept for the address, or null when there are none.</summary>
        public string GetCookie(string url) => Read().TryGetValue(url, out var value) ? value : null;

        /// <summary>Keeps the cookie for the address; a null value keeps nothing.</summary>
        public void SetCookie(string url, string value)
        {
            if (value == null) return;
            var cookies = Read();
            cookies[url] = value.Replace('\t', ' ').Replace('\n', ' ');
            Write(cookies);
        }

        public void RemoveAllCookie() => System.IO.File.Delete(File);

        /// <summary>Session cookies end with the app's process; what is kept on file stays.</summary>
        public void RemoveSessionCookie() { }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Content.ContentResolver resolver, string name) =>
                name == AndroidId ? Phone.Current.AndroidId : null;
        }
    }
}
