/*
 * Holds app-wide state in a lazily created singleton. It owns a Xamarin.Auth account store, which
 * is either built on demand from the Android application context or swapped in through SetStore.
 * Accounts are saved, removed and looked up per service name, and every non-null save raises
 * AccountLogged. The signed-in practitioner is resolved from the cloud account's practitionerId
 * property through PractitionerManager and then cached.
 */
using cyriLia.Certificati.Core.Business;
using Xamarin.Auth;
using System;
using System.Linq;
using Android.App;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core
{
    /// <summary>
    /// Classe di contesto per la Business App
    /// </summary>
    public class Context
    {
        /// <summary>
        /// Created on first access to Current, without locking.
        /// </summary>
        private static Context _current;
        private AccountStore _store;
        /// <summary>
        /// Cached after the first successful read, until an account is saved or removed.
        /// </summary>
        private Practitioner _currentPractitioner;

        /// <summary>
        /// Contesto corrente dell'applicazione
        /// </summary>
        public static Context Current => _current ?? (_current = new Context());
        private Context()
        {
        }

        public event EventHandler<EventArgs<Account>> AccountLogged;

        private void OnAccountLogged(Account account)
        {
            // Subscribers receive a null sender and find the saved account in Result.
            AccountLogged?.Invoke(null, new EventArgs<Account>() { Result = account });
        }

        private AccountStore GetCurrentStore()
        {
            // After ResetStore, or before any SetStore, the next call builds the platform store
            // from Application.Context.
            if (_store == null)
            {
                _store = AccountStore.Create(Application.Context);
            }
            return _store;
        }

        private void RefreshStore()
        {
            _store = null;
        }

        /// <summary>
        /// Svuota l'account
        /// </summary>
        /// <param name="serviceName">Servizio yied</param>
        public void RemoveAccount(string serviceName)
        {
            // Passing null deletes the stored account without saving a new one or raising
            // AccountLogged.
            SaveAccount(serviceName, null);
        }

        /// <summary>
        /// Salva un'account
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="account"></param>
        public void SaveAccount(string serviceName, Account account)
        {
            // Only the first account for the service is replaced, which keeps one account per
            // service as long as all saves go through here.
            _currentPractitioner = null;
            var previousAccount = AccountFor(serviceName);
            if (previousAccount.IsLogged())
                GetCurrentStore().Delete(previousAccount, serviceName);
            if (account != null)
            {
                GetCurrentStore().Save(account, serviceName);
                // Raised on every non-null save, including a re-save of the same account.
                OnAccountLogged(account);
            }
        }

        /// <summary>
        /// Ottiene un'account
        /// </summary>
        /// <param name="serviceName">Servizio YIED</param>
        /// <returns>L'account formattato dal servizio specificato</returns>
        public Account AccountFor(string serviceName)
        {
            // Returns null when the service has no account.
            return GetCurrentStore().FindAccountsForService(serviceName).FirstOrDefault();
        }

        /// <summary>
        /// Utilizza un'account in Memory. Utile in caso di test.
        /// </summary>
        /// <param name="store">Negozio in Memory</param>
        public void SetStore(AccountStore store)
        {
            _store = store;
        }

        /// <summary>
        /// Resetta l'account store in Memory
        /// </summary>
        public void ResetStore()
        {
            SetStore(null);
        }

        /// <summary>
        /// Modalità dell'app
        /// </summary>
        public AppMode AppMode { get; set; }

        /// <summary>
        /// Restituisce il medico loggato
        /// </summary>
        /// <returns>Medico corrente</returns>
        public Practitioner GetCurrentPractitioner()
        {
            try
            {
                if (_currentPractitioner is null)
                {
                    var account = AccountFor(Constants.Slave.Account.CloudServiceName);
                    if (account is null)
                        return null;
                    // The property holds the full URN built by GetFullPractitionerId, and
                    // stripping the prefix leaves the bare Id. A missing property throws and ends
                    // in the catch below.
                    var practitionerId = account.Properties["practitionerId"].Replace("urn:rete.valvivex.it:personnelregistry:personnel:", "");
                    var pm = new PractitionerManager();
                    _currentPractitioner = pm.Read(practitionerId);
                    // This placeholder carries only the Id and is not cached, so the next call
                    // asks PractitionerManager again.
                    if (_currentPractitioner is null) // account è valido, ma non ho dati sul medico; esco
                        return new Practitioner() { Id = practitionerId };
                }
                return _currentPractitioner;
            }
            catch (Exception ex)
            {
                // Any failure is broadcast as Messages.ExceptionOccurred, and the caller gets null
                // just as when no account exists.
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, ex);
                return null;
            }
        }
    }
}
