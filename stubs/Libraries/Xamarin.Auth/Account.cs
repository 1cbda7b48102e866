// Stand-in for Xamarin.Auth's Account and AccountStore. AccountStore.Create keeps the accounts of
// each service in a file of the app's private files folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account() : this("") { }
        public Account(string username) : this(username, null) { }
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
        }

        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; }
    }

    public abstract class AccountStore
    {
        public abstract IEnumerable<Account> FindAccountsForService(string serviceId);
        public abstract void Save(Account account, string serviceId);
        public abstract void Delete(Account account, string serviceId);

        public static AccountStore Create(Android.Content.Context context) => new FileAccountStore(context.FilesDir.AbsolutePath);

        class FileAccountStore : AccountStore
        {
            readonly string _folder;
            public FileAccountStore(string folder) { _folder = folder; }

            string PathOf(string serviceId) => Path.Combine(_folder, "accounts-" + serviceId + ".json");

            List<Account> Read(string serviceId)
            {
                var path = PathOf(serviceId);
                if (!File.Exists(path))
                    return new List<Account>();
                var items = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(path));
                return items.Select(d => { var a = new Account(d["\0user"], d); a.Properties.Remove("\0user"); return a; }).ToList();
            }

            void Write(string serviceId, List<Account> accounts) =>
                File.WriteAllText(PathOf(serviceId), JsonSerializer.Serialize(accounts.Select(a => new Dictionary<string, string>(a.Properties) { ["\0user"] = a.Username }).ToList()));

            public override IEnumerable<Account> FindAccountsForService(string serviceId) => Read(serviceId);

            public override void Save(Account account, string serviceId)
            {
                var accounts = Read(serviceId);
                accounts.RemoveAll(a => a.Username == account.Username);
                accounts.Add(account);
                Write(serviceId, accounts);
            }

            public override void Delete(Account account, string serviceId)
            {
                var accounts = Read(serviceId);
                accounts.RemoveAll(a => a.Username == account.Username);
                Write(serviceId, accounts);
            }
        }
    }
}
