using Newtonsoft.Json;

namespace MigrationHelpers
{
    /// <summary>
    /// Reads what the app's older version kept in secure storage, so it can be moved into the
    /// current store. Here the old values are a JSON object of strings in LegacySecureStorage.json in
    /// the data folder; without that file nothing is stored.
    /// </summary>
    public static class LegacySecureStorage
    {
        private static readonly object sync = new object();

        private static string FilePath => Path.Combine(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory, "LegacySecureStorage.json");

        /// <summary>
        /// Null when the key is not stored.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (sync)
            {
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static bool Remove(string key)
        {
            lock (sync)
            {
                var values = Load();
                if (!values.Remove(key))
                {
                    return false;
                }
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                return true;
            }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
        }
    }
}
