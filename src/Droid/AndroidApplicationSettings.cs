/*
 * Stores the app's string settings in a private SharedPreferences file, which is opened again on
 * each read and write.
 */
using Android.App;
using Android.Content;

namespace cyriLia.Certificati.Droid
{
    /// <summary>
    /// Impostazioni dell'app nelle SharedPreferences private.
    /// </summary>
    public class AndroidApplicationSettings : IApplicationSettings, IDeviceService
    {
        internal static ISharedPreferences Preferences
        {
            // Opened on every access rather than cached.
            get { return Application.Context.GetSharedPreferences("cyriLia.Certificati.settings", FileCreationMode.Private); }
        }

        public string Get(string name)
        {
            // A missing key returns null.
            return Preferences.GetString(name, null);
        }

        public void Set(string name, string value)
        {
            var editor = Preferences.Edit();
            editor.PutString(name, value);
            // Commit writes synchronously on the calling thread.
            editor.Commit();
        }
    }
}
