// Stand-in for Xamarin.Essentials (Preferences only): key/value preferences kept in a text file
// in the phone's data folder, one escaped "key=value" a line, so they outlive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneStandIn;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string StoreFile => Path.Combine(Phone.Current.DataFolder, "essentials_preferences");

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(StoreFile)) return values;
            foreach (var line in File.ReadAllLines(StoreFile))
            {
                var at = line.IndexOf('=');
                if (at > 0) values[Uri.UnescapeDataString(line.Substring(0, at))] = Uri.UnescapeDataString(line.Substring(at + 1));
            }
            return values;
        }

        public static bool ContainsKey(string key)
        {
            lock (gate) return Load().ContainsKey(key);
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate) return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>Stores the value; a null value removes the key, as on the phone.</summary>
        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null) values.Remove(key); else values[key] = value;
                File.WriteAllLines(StoreFile, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            }
        }
    }
}
