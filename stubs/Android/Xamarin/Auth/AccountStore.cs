// Stand-in for Xamarin.Auth's AccountStore and Account: accounts (a user name and properties) kept
// for each service in a file of the app's data folder (accounts.json), so they outlive a restart.
// Saving an account replaces the service's account of the same user name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using AndroidStandIn;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username) : this(username, new Dictionary<string, string>())
        {
        }

        internal Account(string username, Dictionary<string, string> properties)
        {
            Username = username;
            Properties = properties;
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }
    }

    public class AccountStore
    {
        // service -> user name -> properties
        sealed class Saved : Dictionary<string, Dictionary<string, Dictionary<string, string>>>
        {
        }

        static readonly object gate = new object();

        AccountStore()
        {
        }

        public static AccountStore Create()
        {
            return new AccountStore();
        }

        static string FilePath
        {
            get { return Path.Combine(Device.DataDir, "accounts.json"); }
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (gate)
            {
                var saved = Read();
                if (!saved.TryGetValue(serviceId, out var accounts))
                {
                    return new List<Account>();
                }
                return accounts.Select(a => new Account(a.Key, new Dictionary<string, string>(a.Value))).ToList();
            }
        }

        public void Save(Account account, string serviceId)
        {
            lock (gate)
            {
                var saved = Read();
                if (!saved.TryGetValue(serviceId, out var accounts))
                {
                    accounts = new Dictionary<string, Dictionary<string, string>>();
                    saved[serviceId] = accounts;
                }
                // Kept in the order saved: the last one saved comes last.
                accounts.Remove(account.Username);
                accounts[account.Username] = new Dictionary<string, string>(account.Properties);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
            }
        }

        static Saved Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath)) : new Saved();
        }
    }
}
