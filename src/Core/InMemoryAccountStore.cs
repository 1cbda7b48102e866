/*
 * Keeps accounts in a dictionary of lists keyed by service, so it can replace the device store
 * through Context.SetStore.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Auth;

namespace cyriLia.Certificati.Core
{
    /// <summary>
    /// Negozio in memory degli account
    /// </summary>
	public class InMemoryAccountStore : AccountStore
	{
		/// <summary>
		/// The dictionary is static, so every instance shares the same accounts for the life of the
		/// process.
		/// </summary>
		static IDictionary<string, List<Account>> accounts = new Dictionary<string, List<Account>>();

        /// <summary>
        /// Prende l'account per il servizio
        /// </summary>
        /// <param name="serviceId">Servizio yed</param>
        /// <returns>Account per il servizio</returns>
		public override IEnumerable<Account> FindAccountsForService(string serviceId)
		{
			if (!accounts.ContainsKey(serviceId))
				return new List<Account>();
			// The stored list itself is returned, so later saves and deletes show up in an
			// enumeration already handed out.
			return accounts[serviceId];
		}

        /// <summary>
        /// Salva l'account per il servizio
        /// </summary>
        /// <param name="account">Account</param>
        /// <param name="serviceId">Servizio</param>
		public override void Save(Account account, string serviceId)
		{
			if (!accounts.ContainsKey(serviceId))
				accounts.Add(serviceId, new List<Account>());
			// Save appends without checking for duplicates, and Context.AccountFor reads only the
			// first entry.
			accounts[serviceId].Add(account);
		}

        /// <summary>
        /// Elimina l'account per il servizio
        /// </summary>
        /// <param name="account">Account</param>
        /// <param name="serviceId">Servizio</param>
		public override void Delete(Account account, string serviceId)
		{
			// The username check ignores case, but Remove matches by reference, so only that same
			// Account object is dropped.
			if (accounts.ContainsKey(serviceId) && accounts[serviceId].Any(a => a.Username.EqualsIgnoreCase(account.Username)))
				accounts[serviceId].Remove(account);
		}
	}
}
