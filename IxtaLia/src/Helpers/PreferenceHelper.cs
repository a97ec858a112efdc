/*
 * Wraps the app's default shared preferences behind one process-wide instance, with plain and
 * encrypted getters and setters. The context given to the first With call picks the preferences,
 * and later contexts are ignored. Encrypted values are always stored as strings: ints and booleans
 * go through ToString, then Common.Encrypt, and are read back with Common.Decrypt and parsing.
 * Each Put commits synchronously and returns the shared instance so calls can be chained.
 */
using Android.Content;
using Android.Preferences;

namespace IxtaLia.Helpers
{
    public class PreferenceHelper
    {
        private static readonly string TAG = "PreferenceHelper";
        private static PreferenceHelper singleton = null;
        private ISharedPreferences preferences;

        private PreferenceHelper(Context context)
        {
            if (preferences == null)
            {
                preferences = PreferenceManager.GetDefaultSharedPreferences(context);
            }
        }

        /// <summary>
        /// Creates the instance on first use only. The context matters only on that first call.
        /// </summary>
        public static PreferenceHelper With(Context context)
        {
            if (singleton == null)
            {
                singleton = new PreferenceHelper(context);
            }
            return singleton;
        }

        public ISharedPreferencesEditor Edit()
        {
            return preferences.Edit();
        }

        public void Clear()
        {
            // Removes every key, including encrypted ones, and commits immediately.
            preferences.Edit().Clear().Commit();
        }

        public bool Contains(string key)
        {
            if (preferences.Contains(key))
            {
                return true;
            }
            return false;
        }

        public void Remove(string key)
        {
            preferences.Edit().Remove(key).Commit();
        }

        public string GetString(string key, string defaultValue = null)
        {
            return preferences.GetString(key, defaultValue);
        }
        public PreferenceHelper PutString(string key, string value)
        {
            var prefsEditor = preferences.Edit();
            prefsEditor.PutString(key, value);
            prefsEditor.Commit();
            // Returns the shared instance so further Put calls can be chained.
            return singleton;
        }

        public string GetDecryptedString(string key, string defaultValue = "")
        {
            // A missing key returns defaultValue without decrypting, so the default passed to
            // GetString here is never used.
            if(preferences.Contains(key))
            return Common.Decrypt(preferences.GetString(key, defaultValue));
            return defaultValue;
        }
        public PreferenceHelper PutEncryptedString(string key, string value)
        {
            var prefsEditor = preferences.Edit();
            prefsEditor.PutString(key, Common.Encrypt(value));
            prefsEditor.Commit();
            return singleton;
        }

        public int GetInt(string key, int defaultValue)
        {
            return preferences.GetInt(key, defaultValue);
        }
        public PreferenceHelper PutInt(string key, int value)
        {
            var prefsEditor = preferences.Edit();
            prefsEditor.PutInt(key, value);
            prefsEditor.Commit();
            return singleton;
        }
        public int GetDecryptedInt(string key, int defaultValue)
        {
            if (preferences.Contains(key))
                return int.Parse(Common.Decrypt(preferences.GetString(key, defaultValue.ToString())));
            return defaultValue;
        }
        public PreferenceHelper PutEncryptedInt(string key, int value)
        {
            var prefsEditor = preferences.Edit();
            prefsEditor.PutString(key, Common.Encrypt(value.ToString()));
            prefsEditor.Commit();
            return singleton;
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            return preferences.GetBoolean(key, defaultValue);
        }

        public PreferenceHelper PutBoolean(string key, bool value)
        {
            var prefsEditor = preferences.Edit();
            prefsEditor.PutBoolean(key, value);
            prefsEditor.Commit();
            return singleton;
        }

        /// <summary>
        /// Unlike GetDecryptedInt, a decrypt or parse failure falls back to defaultValue. A
        /// decrypted "True" gives true.
        /// </summary>
        public bool GetDecryptedBoolean(string key, bool defaultValue = false)
        {
            if (preferences.Contains(key))
            {
                var result = false;
                try
                {
                    result = bool.Parse(Common.Decrypt(preferences.GetString(key, defaultValue.ToString())));
                }
                catch(System.Exception)
                {
                    result = defaultValue;
                }
                return result;
            }

            return defaultValue;
        }
        public PreferenceHelper PutEncryptedBoolean(string key, bool value)
        {
            var prefsEditor = preferences.Edit();
            prefsEditor.PutString(key, Common.Encrypt(value.ToString()));
            prefsEditor.Commit();
            return singleton;
        }
    }
}
