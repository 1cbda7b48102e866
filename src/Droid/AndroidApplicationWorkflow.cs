/*
 * Maps page identifiers to activities and performs navigation on Android. Arguments are stored
 * under a fresh GUID handle, and only that handle travels in the Intent, to be read back with
 * GetArgument. Map, phone, SMS and mail pages open other apps instead. Lifecycle callbacks keep
 * the list of running activities and the current one, which NavigateTo, NavigateBack and
 * RunOnMainThread depend on. Kill finishes every running activity, as when Welcome restarts the
 * app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Droid.Activities;

namespace cyriLia.Certificati.Droid
{
    /// <summary>
    /// Navigazione tra le pagine: ogni pagina è un'activity avviata per risultato; gli argomenti restano qui
    /// sotto un handle passato nell'Intent ("PageIdentifier", al ritorno "ReturnArgumentIdentifier").
    /// Tiene traccia delle activity vive tramite i callback del ciclo di vita.
    /// </summary>
    public class AndroidApplicationWorkflow : Java.Lang.Object, IApplicationWorkflow, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Codice di richiesta delle pagine senza un trattamento particolare del risultato.
        /// </summary>
        const int NavigateRequest = 1;

        /// <summary>
        /// La pagina NewCertificate (CertificateActivity) si chiude quando torna la pagina SendMEF.
        /// </summary>
        internal const int SendMEFRequest = 3;

        /// <summary>
        /// The pages that open inside the app. An identifier absent both here and from
        /// GetExternalIntent throws KeyNotFoundException in NavigateTo.
        /// </summary>
        static readonly Dictionary<string, Type> activities = new Dictionary<string, Type>
        {
            { Pages.Identifiers.AccessCode, typeof(AccessCodeActivity) },
            { Pages.Identifiers.SetAccessCode, typeof(SetAccessCodeActivity) },
            { Pages.Identifiers.Patients, typeof(PatientsActivity) },
            { Pages.Identifiers.SogeiAuthorization, typeof(AuthorizationActivity) },
            { Pages.Identifiers.UsageRights, typeof(UsageRightsActivity) },
            { Pages.Identifiers.Welcome, typeof(WelcomeActivity) },
            { Pages.Identifiers.PatientDetail, typeof(PatientDetailActivity) },
            { Pages.Identifiers.EditPatient, typeof(EditPatientActivity) },
            { Pages.Identifiers.SendMEF, typeof(SendMEFActivity) },
            { Pages.Identifiers.SicknessNotesSent, typeof(SicknessNotesSentActivity) },
            { Pages.Identifiers.Settings, typeof(SettingsActivity) },
            { Pages.Identifiers.NewCertificate, typeof(CertificateActivity) },
            { Pages.Identifiers.RegionSelector, typeof(RegionSelectorActivity) },
            { Pages.Identifiers.AslSelector, typeof(AslSelectorActivity) },
        };

        /// <summary>
        /// Argument sets keyed by handle, guarded by locks because pages can read them from other
        /// threads. An entry stays until CleanUpArguments is called for it.
        /// </summary>
        readonly Dictionary<string, IDictionary<string, object>> arguments = new Dictionary<string, IDictionary<string, object>>();
        /// <summary>
        /// Activities in order of creation; the last one becomes the fallback current activity.
        /// </summary>
        readonly List<Activity> running = new List<Activity>();

        public Activity CurrentActivity { get; set; }

        #region IApplicationWorkflow

        public void NavigateTo(string identifier)
        {
            NavigateTo(identifier, null, null);
        }

        public void NavigateTo(string identifier, IDictionary<string, object> arguments)
        {
            NavigateTo(identifier, null, arguments);
        }

        /// <summary>
        /// External intents are tried first and started at once without a handle; in-app pages get
        /// a handle and a request code.
        /// </summary>
        public void NavigateTo(string identifier, object state, IDictionary<string, object> arguments)
        {
            Intent intent = GetExternalIntent(identifier, arguments);
            if (intent != null)
            {
                RunOnMainThread(() => CurrentActivity.StartActivity(intent));
                return;
            }

            // Captured before Kill, which finishes every running activity, this one included. It
            // is then used as the Intent context and to start Welcome.
            Activity activity = CurrentActivity;
            // The welcome page starts over: nothing of the session before it stays behind it.
            if (identifier == Pages.Identifiers.Welcome)
                Kill();
            intent = new Intent(activity, activities[identifier]);
            // An empty set is stored even when there are no arguments, so every in-app page
            // receives a handle.
            intent.PutExtra("PageIdentifier", Keep(arguments ?? new Dictionary<string, object>()));

            // Most pages use NavigateRequest. AccessCode uses ShowError from ActivityBase, and
            // SendMEF uses SendMEFRequest.
            int requestCode = NavigateRequest;
            if (identifier == Pages.Identifiers.AccessCode)
                requestCode = ActivityBase<AccessCodeViewModel>.ShowError;
            else if (identifier == Pages.Identifiers.SendMEF)
                requestCode = SendMEFRequest;

            // Started for a result, so the caller's OnActivityResult runs when the page finishes.
            activity.RunOnUiThread(() => activity.StartActivityForResult(intent, requestCode));
        }

        public void NavigateBack()
        {
            NavigateBack(null);
        }

        /// <summary>
        /// Null arguments leave the result unset, so the caller sees Android's default cancelled
        /// result. A non-null set sends Result.Ok with a new handle.
        /// </summary>
        public void NavigateBack(IDictionary<string, object> arguments)
        {
            Activity activity = CurrentActivity;
            if (activity == null)
                return;

            if (arguments != null)
            {
                var data = new Intent();
                data.PutExtra("ReturnArgumentIdentifier", Keep(arguments));
                activity.SetResult(Result.Ok, data);
            }
            activity.Finish();
        }

        /// <summary>
        /// Without a current activity, the action is posted to the main looper instead.
        /// </summary>
        public void RunOnMainThread(Action action)
        {
            if (CurrentActivity != null)
                CurrentActivity.RunOnUiThread(action);
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// A null handle, a missing handle or name, or a value of another type all return
        /// default(T); for example, a stored long asked for as int gives 0.
        /// </summary>
        public T GetArgument<T>(string handle, string name)
        {
            lock (arguments)
            {
                IDictionary<string, object> values;
                object value;
                if (handle != null && arguments.TryGetValue(handle, out values) && values.TryGetValue(name, out value) && value is T)
                    return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Removes the entry for a handle; a null handle is ignored.
        /// </summary>
        public void CleanUpArguments(string handle)
        {
            if (handle == null)
                return;
            lock (arguments)
            {
                arguments.Remove(handle);
            }
        }

        #endregion

        /// <summary>
        /// Chiude tutte le activity dell'app.
        /// </summary>
        public void Kill()
        {
            // Iterates over a copy, so the running list can change while activities are finishing.
            foreach (var activity in running.ToList())
                activity.Finish();
        }

        string Keep(IDictionary<string, object> values)
        {
            // A fresh GUID for each call, so two pages never share a handle.
            string handle = Guid.NewGuid().ToString();
            lock (arguments)
            {
                arguments.Add(handle, values);
            }
            return handle;
        }

        /// <summary>
        /// Le pagine servite da altre app: mappa, telefono, SMS e posta.
        /// </summary>
        static Intent GetExternalIntent(string identifier, IDictionary<string, object> arguments)
        {
            // A geo URI with coordinates 0,0 and the encoded address as the query, for example
            // "geo:0,0?q=Via%20Roma%201". A missing map_address key throws.
            if (identifier == Pages.Identifiers.Map)
                return new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:0,0?q=" + Android.Net.Uri.Encode((string)arguments["map_address"])));

            if (identifier == Pages.Identifiers.Phone)
                return new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + arguments["phone_number"]));

            if (identifier == Pages.Identifiers.SendSMS)
            {
                var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("smsto:" + arguments["sms_target"]));
                // The text is passed as the sms_body extra of a smsto: URI.
                intent.PutExtra("sms_body", (string)arguments["sms_text"]);
                return intent;
            }

            if (identifier == Pages.Identifiers.SendMail)
            {
                // Subject and body are passed as Intent extras; the address goes in the mailto:
                // URI.
                var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + arguments["email_address"]));
                intent.PutExtra(Intent.ExtraSubject, (string)arguments["email_subject"]);
                intent.PutExtra(Intent.ExtraText, (string)arguments["email_body"]);
                return intent;
            }

            return null;
        }

        #region Application.IActivityLifecycleCallbacks

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Each new activity is added to the list and becomes the current one.
            running.Add(activity);
            CurrentActivity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            // Resuming also makes an activity current, such as one revealed when the activity
            // above it closes.
            CurrentActivity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            running.Remove(activity);
            // When the current activity is destroyed, the newest one still running takes its
            // place, or null if none remain.
            if (CurrentActivity == activity)
                CurrentActivity = running.LastOrDefault();
        }

        /// <summary>
        /// The interface requires these callbacks; they do not change any state used for
        /// navigation.
        /// </summary>
        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        #endregion
    }
}
