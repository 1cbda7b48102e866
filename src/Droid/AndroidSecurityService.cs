/*
 * Keeps the user's access code in the shared preferences from AndroidApplicationSettings and reads
 * it back on every call, with the empty string meaning no code is set.
 */
namespace cyriLia.Certificati.Droid
{
    /// <summary>
    /// Codice di accesso dell'utente (è anche la chiave degli archivi); "" vuol dire nessun codice.
    /// </summary>
    public class AndroidSecurityService : ISecurityService, IDeviceService
    {
        const string AccessCodeKey = "access_code";

        public bool HasAccessCode()
        {
            return !string.IsNullOrEmpty(GetAccessCode());
        }

        public bool IsAccessCodeValid(string accessCode)
        {
            // The check is an exact, case-sensitive match; with no code stored, every input fails,
            // even the empty string.
            return HasAccessCode() && accessCode == GetAccessCode();
        }

        public void SetAccessCode(string accessCode)
        {
            var editor = AndroidApplicationSettings.Preferences.Edit();
            editor.PutString(AccessCodeKey, accessCode ?? "");
            editor.Commit();
        }

        public string GetAccessCode()
        {
            return AndroidApplicationSettings.Preferences.GetString(AccessCodeKey, "");
        }
    }
}
