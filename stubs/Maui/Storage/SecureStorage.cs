// Stand-in for MAUI's SecureStorage (Microsoft.Maui.Storage): the served package's net10.0 build
// throws NotImplementedInReferenceAssemblyException. Values are kept as plain JSON, unencrypted, in
// SecureStorage.json in the device's data folder (the user-profile folder, i.e. HOME).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{
    public static class SecureStorage
    {
        private static readonly object sync = new object();

        /// <summary>
        /// Re-read on every call, so a change of HOME takes effect at once.
        /// </summary>
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SecureStorage.json");

        /// <summary>
        /// Returns null when the key is not stored.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return Task.FromException<string>(new ArgumentNullException(nameof(key)));
            }
            lock (sync)
            {
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
            }
        }

        /// <summary>
        /// A blank key or a null value gives a faulted task and stores nothing.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key) || value == null)
            {
                return Task.FromException(new ArgumentNullException(value == null ? nameof(value) : nameof(key)));
            }
            lock (sync)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns whether the key was stored.
        /// </summary>
        public static bool Remove(string key)
        {
            CheckKey(key);
            lock (sync)
            {
                var values = Load();
                if (!values.Remove(key))
                {
                    return false;
                }
                Save(values);
                return true;
            }
        }

        private static void CheckKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Writes a temporary file and moves it over the old one, so a reader never sees half a file.
        /// </summary>
        private static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values));
            File.Move(temp, path, true);
        }
    }
}
