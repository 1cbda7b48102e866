/*
 * Entry point of the app's shared code: holds the workflow and the platform services, the
 * settings, the global values, and prepares the data and the cloud address at start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;
using Microsoft.Data.Sqlite;

namespace cyriLia.Certificati
{
    public partial class ApplicationController
    {
        private static ApplicationController _current;
        private readonly List<IDeviceService> _services = new List<IDeviceService>();

        public static ApplicationController Current => _current ?? (_current = new ApplicationController());

        private ApplicationController()
        {
            Global = new Dictionary<string, string>();
        }

        /// <summary>
        /// Valori condivisi tra le pagine per la vita del processo.
        /// </summary>
        public IDictionary<string, string> Global { get; }

        public IApplicationSettings Settings => GetService<IApplicationSettings>();

        public IDeviceInfo DeviceInfo => GetService<IDeviceInfo>();

        private IApplicationWorkflow Workflow => GetService<IApplicationWorkflow>();

        public void RegisterWorkflow(IApplicationWorkflow workflow)
        {
            RegisterServices(workflow);
        }

        /// <summary>
        /// A service registered later takes the place of an earlier one of the same kind.
        /// </summary>
        public void RegisterServices(params IDeviceService[] services)
        {
            _services.AddRange(services);
        }

        public T GetService<T>()
        {
            return _services.OfType<T>().LastOrDefault();
        }

        public string GetRootPageIdentifier()
        {
            return Pages.Identifiers.Welcome;
        }

        public void NavigateTo(string identifier)
        {
            Workflow.NavigateTo(identifier);
        }

        public void NavigateTo(string identifier, IDictionary<string, object> arguments)
        {
            Workflow.NavigateTo(identifier, arguments);
        }

        public void NavigateBack()
        {
            Workflow.NavigateBack();
        }

        public void NavigateBack(IDictionary<string, object> arguments)
        {
            Workflow.NavigateBack(arguments);
        }

        public T GetArgument<T>(string handle, string name)
        {
            return Workflow.GetArgument<T>(handle, name);
        }

        public void CleanUpArguments(string handle)
        {
            Workflow.CleanUpArguments(handle);
        }

        /// <summary>
        /// Applies the DeleteDB and NotLogged flags, points the cloud at the HostName setting and
        /// makes sure the databases exist.
        /// </summary>
        public void Init()
        {
            if (Settings.Get(Constants.Settings.DeleteDB) == "1")
            {
                ConnectionProvider.Initialize();
                Settings.Set(Constants.Settings.DeleteDB, "");
            }

            if (Settings.Get(Constants.Settings.NotLogged) == "1")
            {
                Context.Current.RemoveAccount(Constants.Slave.Account.CloudServiceName);
                Context.Current.RemoveAccount(Constants.Slave.Account.MEFServiceName);
                // A new activation sets a new access code, with all its attempts; the kept
                // databases go back to the archive id, their key while no access code is set.
                ConnectionProvider.ClearPool();
                foreach (var database in new[] { Databases.AppData, Databases.ClinicalRecords })
                    ConnectionProvider.TryChangePassword(ConnectionProvider.GetDatabasePath(database), GetService<ISecurityService>().GetAccessCode(), DeviceInfo.ArchiveId);
                GetService<ISecurityService>().SetAccessCode("");
                Settings.Set("NumberOfRetry", "");
                Settings.Set(Constants.Settings.NotLogged, "");
            }

            var host = Settings.Get(Constants.Settings.HostName);
            Constants.Master.BaseAddress = string.Format(Constants.Master.BaseAddressFormat, string.IsNullOrEmpty(host) ? Constants.Master.DefaultHost : host);

            var basePath = ConnectionProvider.GetDatabasePath(Databases.Base);
            if (!File.Exists(basePath))
                CreateBaseDatabase(basePath);
            ConnectionProvider.CreateDatabase();
        }

        /// <summary>
        /// base.db is built from the script shipped with the app.
        /// </summary>
        private static void CreateBaseDatabase(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string script;
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("base.sql")))
                script = reader.ReadToEnd();
            using (var conn = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                conn.Open();
                var command = conn.CreateCommand();
                command.CommandText = script;
                command.ExecuteNonQuery();
            }
        }
    }
}
