// Stand-in for Mono.Android's Android.Content.Context: the app's data folder (files, databases)
// and the system services the app asks for. The folder is AppDataFolder, set by the device (or a test).
using System;
using System.IO;

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";

        /// <summary>The app's private data folder on this machine.</summary>
        public static string AppDataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "cyrilia-app");

        public virtual Java.IO.File FilesDir => Folder("files");

        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Folder("databases").AbsolutePath, name));

        public virtual object GetSystemService(string name) =>
            name == ConnectivityService ? Android.Net.ConnectivityManager.Instance : null;

        static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(AppDataFolder, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
