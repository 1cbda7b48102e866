// Stand-in for Mono.Android's Android.Content.Context: the app's data folder (files, databases,
// shared preferences), its resources, the system services the app asks for and starting activities.
// The folder is AppDataFolder, set by the device (or a test).
using System;
using System.IO;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";

        /// <summary>The app's private data folder on this machine.</summary>
        public static string AppDataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "cyrilia-app");

        public virtual Java.IO.File FilesDir => Folder("files");

        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Folder("databases").AbsolutePath, name));

        public virtual object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return Android.Net.ConnectivityManager.Instance;
                case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                default: return null;
            }
        }

        public Context ApplicationContext => Android.App.Application.Context;
        public string PackageName => Android.App.ActivityThread.PackageName;
        public Res.Resources Resources => Res.Resources.Instance;
        public Res.AssetManager Assets => Res.AssetManager.Instance;

        public string GetString(int resId) => Resources.GetString(resId);

        public Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);

        /// <summary>
        /// defStyleAttr and defStyleRes are ignored here, whereas Android also fills attributes
        /// from the theme and the given style.
        /// </summary>
        public Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) =>
            new Res.TypedArray(set, attrs);

        public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.Start(intent, null, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>
        /// Each call makes a new object that rereads the file on every read, unlike Android, which
        /// returns one cached instance per name.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new SharedPreferences(Path.Combine(Folder("shared_prefs").AbsolutePath, name + ".xml"));

        static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(AppDataFolder, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public enum FileCreationMode { Private = 0, Append = 32768 }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}
