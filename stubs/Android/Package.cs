// Stand-in for the phone's package manager: the installed app's package name and version come
// from the app's AndroidManifest.xml, as Android reads them.
using System;
using System.Linq;
using System.Xml.Linq;
using PhoneStandIn;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        [Obsolete("deprecated")]
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        public static PackageManager Current => new PackageManager(Phone.Current.Manifest);

        readonly XElement manifest;
        PackageManager(XDocument document) { manifest = document?.Root; }

        public string PackageName => (string)manifest?.Attribute("package") ?? "";

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known here, so any other name throws
            // NameNotFoundException, unlike Android, which also finds other installed packages;
            // the flags are ignored.
            if (manifest == null || packageName != PackageName)
                throw new NameNotFoundException(packageName);
            var code = int.Parse((string)manifest.Attribute(android + "versionCode") ?? "0");
#pragma warning disable CS0618
            return new PackageInfo
            {
                PackageName = PackageName,
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = code
            };
#pragma warning restore CS0618
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
