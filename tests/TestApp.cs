// Test host: a fresh app-data folder and the services the platform registers at start, with a
// workflow that records the pages the app opens.
using System.Reflection;
using cyriLia.Certificati;
using cyriLia.Certificati.Code.Data;
using Xamarin.Auth;

namespace cyriLia.Certificati.Tests
{
    public class TestApp
    {
        /// <summary>
        /// These three fields are the same instances that Start registers as services, so tests
        /// read what the app wrote through them.
        /// </summary>
        public readonly Settings AppSettings = new Settings();
        public readonly Workflow Pages = new Workflow();
        public readonly Security AccessCodes = new Security();

        /// <summary>
        /// The static constructor runs once per process, before the first Start, and sets up the
        /// SQLite provider that every new database needs.
        /// </summary>
        static TestApp() { SQLitePCL.Batteries_V2.Init(); }

        /// <summary>Starts the app on a new data folder, as at first install.</summary>
        public static TestApp Start(Action<TestApp> beforeInit = null)
        {
            // Start resets shared static state in order: connection pool, data folder, network
            // flag, address format, store and practitioner, then registers services. Only after
            // that it runs beforeInit and Init, so values seeded in beforeInit are in place when
            // Init reads them.
            var app = new TestApp();
            ConnectionProvider.ClearPool();
            // CreateTempSubdirectory makes a new uniquely named folder for each call, so no data
            // is shared between starts.
            Android.Content.Context.AppDataFolder = Directory.CreateTempSubdirectory("cyrilia-test").FullName;
            // Tests switch the network flag off, so it is turned back on for every start.
            Android.Net.ConnectivityManager.IsNetworkOn = true;
            Constants.Master.BaseAddressFormat = "http://{0}/";
            Core.Context.Current.ResetStore();
            // Context.Current outlives each start, so its private cached practitioner is cleared
            // by reflection. If the field is renamed, GetField returns null and SetValue throws
            // NullReferenceException.
            typeof(Core.Context).GetField("_currentPractitioner", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Core.Context.Current, null);
            Core.Context.Current.AppMode = Core.AppMode.Default;
            // The global values that the application controller holds are cleared, so none carry
            // over from an earlier start.
            ApplicationController.Current.Global.Clear();
            ApplicationController.Current.RegisterWorkflow(app.Pages);
            ApplicationController.Current.RegisterServices(app.AppSettings, new DeviceInfo(), app.AccessCodes, new Dispatcher(), new Dialogs());
            beforeInit?.Invoke(app);
            ApplicationController.Current.Init();
            return app;
        }

        /// <summary>A cloud account as the activation leaves it.</summary>
        public static void SignIn(string practitionerId, string token = "token", string secret = "secret")
        {
            // The account name, token and secret are fixed test values. practitionerId gets the
            // personnel prefix, and the settings test reads the bare id back through
            // GetCurrentPractitioner.
            var account = new Account("doctor");
            account.Properties["oauth_token"] = token;
            account.Properties["oauth_token_secret"] = secret;
            account.Properties["practitionerId"] = "urn:rete.valvivex.it:personnelregistry:personnel:" + practitionerId;
            Core.Context.Current.SaveAccount(Constants.Slave.Account.CloudServiceName, account);
        }

        public class Settings : IApplicationSettings
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            /// <summary>
            /// A missing key gives null, which lets the tests check that a setting was never
            /// written.
            /// </summary>
            public string Get(string name) => Values.TryGetValue(name, out var v) ? v : null;
            public void Set(string name, string value) => Values[name] = value;
        }

        public class Workflow : IApplicationWorkflow
        {
            /// <summary>
            /// Every navigation is recorded with its arguments. Arguments is null when NavigateTo
            /// is called with the identifier only, so Argument in ViewModelTests then throws.
            /// </summary>
            public readonly List<(string Page, IDictionary<string, object> Arguments)> Opened = new List<(string, IDictionary<string, object>)>();
            public readonly List<IDictionary<string, object>> Returned = new List<IDictionary<string, object>>();
            public string Last => Opened.Count == 0 ? null : Opened[^1].Page;
            public void NavigateTo(string identifier) => NavigateTo(identifier, null);
            public void NavigateTo(string identifier, IDictionary<string, object> arguments) => Opened.Add((identifier, arguments));
            /// <summary>
            /// The state argument is dropped and only the identifier and arguments are recorded.
            /// </summary>
            public void NavigateTo(string identifier, object state, IDictionary<string, object> arguments) => NavigateTo(identifier, arguments);
            public void NavigateBack() => NavigateBack(null);
            /// <summary>
            /// Each NavigateBack adds one entry, which is how the usage-rights test counts two
            /// returns.
            /// </summary>
            public void NavigateBack(IDictionary<string, object> arguments) => Returned.Add(arguments);
            /// <summary>
            /// The action runs at once on the calling thread, so work sent to the main thread has
            /// finished when the call returns.
            /// </summary>
            public void RunOnMainThread(Action action) => action();
            /// <summary>
            /// Every request returns default(T), so no view model gets arguments back from here.
            /// </summary>
            public T GetArgument<T>(string handle, string name) => default(T);
            public void CleanUpArguments(string handle) { }
        }

        public class Security : ISecurityService
        {
            /// <summary>
            /// An empty code means no access code has been set.
            /// </summary>
            string _code = "";
            public bool HasAccessCode() => _code != "";
            public bool IsAccessCodeValid(string accessCode) => accessCode == _code;
            public void SetAccessCode(string accessCode) => _code = accessCode;
            public string GetAccessCode() => _code;
        }

        class DeviceInfo : IDeviceInfo
        {
            /// <summary>
            /// The fixed DeviceId "test-device" is what the settings test expects the settings page
            /// to show.
            /// </summary>
            public string DeviceId => "test-device";
            public string DeviceName => "Test device";
            public string ApplicationName => "Certificati";
            public string ApplicationVersion => "1.0";
            public string ArchiveId => "test-archive";
            public string OS => "Android";
            public string OSVersion => "9";
            public string OSArchitecture => "x86_64";
        }

        class Dispatcher : IDispatcherService
        {
            /// <summary>
            /// The action runs inline, with no thread switch.
            /// </summary>
            public void Dispatch(Action action) => action();
        }

        class Dialogs : IDialogService
        {
            /// <summary>
            /// Ask always answers Button2. A test that needs the first button registers
            /// ConfirmDialogs instead.
            /// </summary>
            public Task<MessagingResult> Ask(string title, string message, string button1Text, string button2Text) => Task.FromResult(MessagingResult.Button2);
            public Task<MessagingResult> Inform(string title, string message, string buttonText) => Task.FromResult(MessagingResult.Button1);
        }
    }
}
