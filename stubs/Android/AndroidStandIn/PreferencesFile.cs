// The stand-in phone's SharedPreferences: one named store of typed values, kept in a JSON file
// under the app's data folder (shared_prefs/<name>.json) so that it outlives a restart. Reading a
// key as another type than it was written throws ClassCastException, as on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content;

namespace AndroidStandIn
{
    /// <summary>
    /// Keeps one named preference store in memory and writes it to its JSON file on each commit,
    /// with editors gathering changes and applying them under the store's lock.
    /// </summary>
    internal sealed class PreferencesFile : Java.Lang.Object, ISharedPreferences
    {
        string path;
        readonly object gate = new object();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PreferencesFile(string path)
        {
            Load(path);
        }

        // Reads the store from the file at path (nothing when there is none), which it keeps from
        // now on.
        internal void Load(string path)
        {
            lock (gate)
            {
                this.path = path;
                values.Clear();
                if (File.Exists(path))
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (var entry in doc.RootElement.EnumerateObject())
                        {
                            var value = entry.Value.GetProperty("value");
                            switch (entry.Value.GetProperty("type").GetString())
                            {
                                case "string":
                                    values[entry.Name] = value.GetString();
                                    break;
                                case "int":
                                    values[entry.Name] = value.GetInt32();
                                    break;
                                case "long":
                                    values[entry.Name] = value.GetInt64();
                                    break;
                                case "bool":
                                    values[entry.Name] = value.GetBoolean();
                                    break;
                            }
                        }
                    }
                }
            }
        }

        public bool Contains(string key)
        {
            lock (gate)
            {
                return values.ContainsKey(key);
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (gate)
            {
                if (!values.TryGetValue(key, out object value))
                {
                    return defValue;
                }
                if (value is T typed)
                {
                    return typed;
                }
                throw new Java.Lang.ClassCastException(value.GetType().Name + " cannot be cast to " + typeof(T).Name);
            }
        }

        public string GetString(string key, string defValue)
        {
            return Get(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return Get(key, defValue);
        }

        public long GetLong(string key, long defValue)
        {
            return Get(key, defValue);
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return Get(key, defValue);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        void Save()
        {
            var entries = new Dictionary<string, object>();
            foreach (var pair in values)
            {
                string type = pair.Value is string ? "string" : pair.Value is int ? "int" : pair.Value is long ? "long" : "bool";
                entries[pair.Key] = new Dictionary<string, object> { { "type", type }, { "value", pair.Value } };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(entries));
            File.Move(temp, path, true);
        }

        // Changes are gathered, then written together (a null string value removes the key).
        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly PreferencesFile file;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            readonly List<string> removals = new List<string>();
            bool clear;

            public Editor(PreferencesFile file)
            {
                this.file = file;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutLong(string key, long value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                removals.Add(key);
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public bool Commit()
            {
                lock (file.gate)
                {
                    if (clear)
                    {
                        file.values.Clear();
                    }
                    // All removals run before all puts, whatever order they were called in, so put
                    // then remove of the same key keeps the value; on Android the later call wins.
                    foreach (var key in removals)
                    {
                        file.values.Remove(key);
                    }
                    foreach (var pair in changes)
                    {
                        if (pair.Value == null)
                        {
                            file.values.Remove(pair.Key);
                        }
                        else
                        {
                            file.values[pair.Key] = pair.Value;
                        }
                    }
                    file.Save();
                }
                return true;
            }

            public void Apply()
            {
                // Apply writes to disk synchronously here; Android's apply updates memory at once
                // and writes in the background.
                Commit();
            }
        }
    }
}
