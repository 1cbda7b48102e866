/*
 * Loads the editable settings and the read-only device details into bindable properties, then
 * saves them back and applies the sign-out and database-reset choices. Init fills every property
 * from the stored settings, the cyriLia cloud account and the device information. Save writes only
 * what the calling page showed, raises the NotLogged and DeleteDB flags, and calls
 * ApplicationController.Init. It then calls Init again, so the page shows what was stored, and
 * navigates either to the Welcome page or back to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using cyriLia.Certificati.Core.Client;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Impostazioni: server, credenziali MEF, uscita dall'account cyriLia, azzeramento del
    /// database e informazioni sul dispositivo.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Nullable so that it can bind to a check box; Save counts only true as a request, and
        /// both null and false mean keep.
        /// </summary>
        public bool? MustCleanAccount
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? MustCleanDatabase
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public string ServerHost
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string MEFUsername
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string MEFPassword
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string MEFPincode
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CloudName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Read-only copies of the device information, set only by Init and not notified on change.
        /// </summary>
        public string AppVersion { get; private set; }
        public string ArchiveId { get; private set; }
        public string DeviceName { get; private set; }
        public string DeviceId { get; private set; }

        /// <summary>
        /// Resets both clean flags to false on every call, so a choice that Save has already
        /// applied is not shown again when the page reloads.
        /// </summary>
        public void Init()
        {
            var settings = ApplicationController.Current.Settings;
            MustCleanAccount = false;
            MustCleanDatabase = false;
            var host = settings.Get(Constants.Settings.HostName);
            // An empty or missing stored host shows the default host, so saving without changes
            // stores the default explicitly.
            ServerHost = string.IsNullOrEmpty(host) ? Constants.Master.DefaultHost : host;
            MEFUsername = settings.Get(Constants.Settings.MEFUsername);
            MEFPassword = settings.Get(Constants.Settings.MEFPassword);
            MEFPincode = settings.Get(Constants.Settings.MEFPincode);
            // No cloud account gives a null CloudName.
            CloudName = Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName)?.Username;

            var deviceInfo = ApplicationController.Current.DeviceInfo;
            AppVersion = deviceInfo.ApplicationVersion;
            ArchiveId = deviceInfo.ArchiveId;
            DeviceName = deviceInfo.DeviceName;
            DeviceId = deviceInfo.DeviceId;
        }

        /// <summary>
        /// Salva le impostazioni; l'uscita dall'account e l'azzeramento del database passano per i
        /// flag che ApplicationController.Init esegue, poi si riparte dalla pagina di benvenuto.
        /// </summary>
        /// <param name="isStandalone">aperta dalle impostazioni di sistema: solo il database</param>
        /// <param name="mefVisible">le credenziali MEF sono mostrate</param>
        public async Task Save(bool isStandalone, bool mefVisible)
        {
            var settings = ApplicationController.Current.Settings;
            // Copied before any await, so the choice in force when Save started is the one
            // applied.
            bool cleanAccount = MustCleanAccount == true;
            bool cleanDatabase = MustCleanDatabase == true;

            // A standalone page only resets the database: host and MEF fields are not stored even
            // if they were edited.
            if (!isStandalone)
            {
                settings.Set(Constants.Settings.HostName, ServerHost);
                // MEF fields that were hidden are not stored, so their saved values are kept.
                if (mefVisible)
                {
                    settings.Set(Constants.Settings.MEFUsername, MEFUsername);
                    settings.Set(Constants.Settings.MEFPassword, MEFPassword);
                    settings.Set(Constants.Settings.MEFPincode, MEFPincode);
                }
            }

            if (cleanAccount)
            {
                // Revoca il token sul server (all'indirizzo attuale); l'account locale si toglie comunque.
                LoadingMessage = "uscita dall'account";
                IsLoading = true;
                try
                {
                    // Posts an empty body to the logout endpoint on a worker thread so the UI
                    // thread is not blocked during the request.
                    await Task.Run(() => new NvcClient().Post("oauth/logout", new MemoryStream()));
                }
                catch (Exception ex)
                {
                    // A failed logout is reported through the message centre instead of being
                    // thrown, so Save goes on to mark the account as not logged.
                    MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, ex);
                }
                finally
                {
                    IsLoading = false;
                }
                // Set only after the logout attempt, whatever its outcome.
                settings.Set(Constants.Settings.NotLogged, "1");
            }

            if (cleanDatabase)
                settings.Set(Constants.Settings.DeleteDB, "1");

            // Must come after every settings write above, because ApplicationController.Init acts
            // on the flags stored here.
            ApplicationController.Current.Init();
            // Reloads the properties, which resets both clean flags and re-reads the host and MEF
            // values just stored.
            Init();

            // From the app, a sign-out or database reset restarts at Welcome. Otherwise GoBack
            // passes an empty, non-null dictionary, so the caller receives a Result.Ok result.
            if (!isStandalone && (cleanAccount || cleanDatabase))
                ApplicationController.Current.NavigateTo(Pages.Identifiers.Welcome, null);
            else
                GoBack(new Dictionary<string, object>());
        }
    }
}
