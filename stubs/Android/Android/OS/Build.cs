// Stand-in for Mono.Android's device facts the app reads: Android.OS.Build (this machine as the
// device), Android.Provider.Settings.Secure.AndroidId (an id made once for this app-data folder,
// kept in it) and the package info of the app (its manifest's versionName).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer => "StandIn";
        public static string Model => Environment.MachineName;
        public static string[] SupportedAbis => new[] { RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64-v8a" : "x86_64" };

        public static class VERSION
        {
            public static string Release => Environment.OSVersion.Version.ToString();
        }
    }
}

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }

    public partial class Context
    {
        public ContentResolver ContentResolver => ContentResolver.Instance;
        public PM.PackageManager PackageManager => PM.PackageManager.Instance;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>
        /// Any packageName gets this app's versionName, where Android throws NameNotFoundException
        /// for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { PackageName = packageName, VersionName = Android.Content.Res.ResourceTable.VersionName };
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Names other than android_id give null here, whereas Android returns other secure
                // settings too.
                if (name != AndroidId)
                    return null;
                var path = Path.Combine(Android.Content.Context.AppDataFolder, "android_id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Android.Content.Context.AppDataFolder);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
                }
                return File.ReadAllText(path);
            }
        }
    }
}
