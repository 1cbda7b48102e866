/*
 * Reports device, app and operating system details through IDeviceInfo, reading each value from
 * the Android APIs again on every property access. ArchiveId is the one stored value. It is
 * generated on first request and kept in the shared preferences from AndroidApplicationSettings,
 * so later calls and later runs of the app get the same id.
 */
using System;
using Android.App;
using Android.OS;
using Android.Provider;

namespace cyriLia.Certificati.Droid
{
    /// <summary>
    /// Dati del dispositivo e dell'app; l'ArchiveId è creato alla prima richiesta e poi conservato.
    /// </summary>
    public class AndroidDeviceInfo : IDeviceInfo, IDeviceService
    {
        /// <summary>
        /// Changing this key makes every existing install create a new ArchiveId.
        /// </summary>
        const string ArchiveIdKey = "archive_id";

        public string DeviceId
        {
            get { return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId); }
        }

        public string DeviceName
        {
            get { return Build.Manufacturer + " " + Build.Model; }
        }

        public string ApplicationName
        {
            get { return Application.Context.GetString(Resource.String.app_name); }
        }

        public string ApplicationVersion
        {
            get { return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName; }
        }

        public string ArchiveId
        {
            get
            {
                var preferences = AndroidApplicationSettings.Preferences;
                var archiveId = preferences.GetString(ArchiveIdKey, null);
                if (string.IsNullOrEmpty(archiveId))
                {
                    // Format "N" gives 32 hex digits without hyphens; an empty stored string
                    // counts as missing and is replaced as well.
                    archiveId = Guid.NewGuid().ToString("N");
                    var editor = preferences.Edit();
                    editor.PutString(ArchiveIdKey, archiveId);
                    editor.Commit();
                }
                return archiveId;
            }
        }

        public string OS
        {
            get { return "Android"; }
        }

        public string OSVersion
        {
            get { return Build.VERSION.Release; }
        }

        public string OSArchitecture
        {
            // This is the first entry of the device's ABI list, which Android orders by
            // preference.
            get { return Build.SupportedAbis[0]; }
        }
    }
}
