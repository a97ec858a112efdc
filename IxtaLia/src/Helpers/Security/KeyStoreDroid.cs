/*
 * Wraps the Xamarin.Auth AccountStore under the service name "user", keeping one static Account
 * that all instance methods share. GetInstance must run first, because it is the only place that
 * fills that static account, and DeleteLoginDetails, SaveCredentials and SaveRandomKey all use it.
 * The save methods change the cached account and then write it to the store. GetKey, GetPassword
 * and GetUserName instead read the last account found in the store, not the cached one.
 */
using System;
using System.Linq;
using Xamarin.Auth;
namespace IxtaLia.Helpers.Security
{
    public class KeyStoreDroid
    {
        private static KeyStoreDroid instance;
        static Account account;
        public KeyStoreDroid()
        {
        }

        /// <summary>
        /// If no account is stored, Last() throws on the empty sequence and the catch creates a
        /// fresh Account("user"). The null check below covers the case where the store returns a
        /// null entry.
        /// </summary>
        public static KeyStoreDroid GetInstance()
        {
            if (instance == null)
            {
                instance = new KeyStoreDroid();
            }

            if (account == null)
            {
                try
                {
                    account = AccountStore.Create().FindAccountsForService("user").Last();
                }
                catch (Exception ex)
                {
                    account = new Account("user");
                }


                if (account == null)
                    account = new Account("user"); 
            }

            return instance;
        }

        /// <summary>
        /// The method only checks the password for emptiness, not userId. DeleteLoginDetails first
        /// strips both keys from the cached account, so the Add calls below do not hit duplicate
        /// keys. Any stored "Key" survives the save.
        /// </summary>
        public void SaveCredentials(string userId, string password)
        {
            if (!String.IsNullOrEmpty(password))
            { 
                DeleteLoginDetails();

                if (!account.Properties.ContainsKey("UserId")
                                            || !account.Properties.ContainsKey("Password"))
                {
                    account.Properties.Add("UserId", userId);
                    account.Properties.Add("Password", password);
                    AccountStore.Create().Save(account, "user");
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws when "Key" is already present, so "Key" must be absent from the
        /// cached account before this call.
        /// </summary>
        public void SaveRandomKey(string key)
        {
            if (!String.IsNullOrEmpty(key))
            {
                account.Properties.Add("Key", key);
                AccountStore.Create().Save(account, "user");
            }
        }

        /// <summary>
        /// Returns null when no account is stored or when the last account has no "Key" entry,
        /// because both cases throw and are caught.
        /// </summary>
        public string GetKey()
        {
            try
            {
                return AccountStore.Create().FindAccountsForService("user").ToList().Last().Properties["Key"];
            }
            catch(Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Only the in-memory account changes; nothing is saved here. The store keeps the old
        /// values until the next Save. The method returns false only if an exception occurs, for
        /// example when account is still null because GetInstance was never called.
        /// </summary>
        public bool DeleteLoginDetails()
        {
            try
            {
                if (account.Properties.ContainsKey("Password") == true)
                {
                    account.Properties.Remove("Password");
                }
                if (account.Properties.ContainsKey("UserId") == true)
                {
                    account.Properties.Remove("UserId");
                }


                return true;

            }
            catch (Exception ex)
            {

                return false;
            }

        }

        /// <summary>
        /// Like GetKey, this reads the last stored account and returns null when none is stored or
        /// "Password" is missing.
        /// </summary>
        public string GetPassword()
        {
            try
            {
                return AccountStore.Create().FindAccountsForService("user").ToList().Last().Properties["Password"];
            }
            catch (Exception ex)
            {
                return null;
            }


        }


        /// <summary>
        /// Returns true when at least one account is stored under "user", whatever its properties
        /// hold.
        /// </summary>
        public bool LoginExists()
        {
            if (AccountStore.Create().FindAccountsForService("user").Count() > 0)
            {
                var accountCount = AccountStore.Create().FindAccountsForService("user").Count();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike GetPassword, this has no try/catch. It throws when no account is stored or when
        /// "UserId" is missing.
        /// </summary>
        public string GetUserName()
        {
            return AccountStore.Create().FindAccountsForService("user").ToList().Last().Properties["UserId"];
        }

        public bool TestHello()
        {
            return true;
        }
    }
}
