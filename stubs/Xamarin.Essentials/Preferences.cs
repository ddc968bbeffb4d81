// Stand-in for Xamarin.Essentials Preferences and SecureStorage: values are kept in JSON files in the app-data folder,
// so they survive a restart as on a phone. No device keystore is used.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string FileName = "preferences.json";

        public static string Get(string key, string defaultValue) => AppDataStore.Get(FileName, key, defaultValue);

        public static bool Get(string key, bool defaultValue) => AppDataStore.Get(FileName, key, defaultValue);

        public static int Get(string key, int defaultValue) => AppDataStore.Get(FileName, key, defaultValue);

        public static long Get(string key, long defaultValue) => AppDataStore.Get(FileName, key, defaultValue);

        // A null string removes the key, as on the phone.
        public static void Set(string key, string value) => AppDataStore.Set(FileName, key, value == null ? null : new JValue(value));

        public static void Set(string key, bool value) => AppDataStore.Set(FileName, key, new JValue(value));

        public static void Set(string key, int value) => AppDataStore.Set(FileName, key, new JValue(value));

        public static void Set(string key, long value) => AppDataStore.Set(FileName, key, new JValue(value));

        public static void Remove(string key) => AppDataStore.Set(FileName, key, null);

        public static bool ContainsKey(string key) => AppDataStore.Contains(FileName, key);
    }

    public static class SecureStorage
    {
        const string FileName = "securestorage.json";

        public static Task<string> GetAsync(string key) => Task.FromResult(AppDataStore.Get<string>(FileName, key, null));

        public static Task SetAsync(string key, string value)
        {
            // Xamarin.Essentials throws ArgumentNullException for a null value here; this stub
            // instead writes a JSON null under the key.
            AppDataStore.Set(FileName, key, new JValue(value));
            return Task.CompletedTask;
        }
    }

    // One JSON object per file in the app-data folder; the folder is looked up on every access.
    internal static class AppDataStore
    {
        static readonly object gate = new object();

        public static T Get<T>(string fileName, string key, T defaultValue)
        {
            lock (gate)
            {
                var value = Load(fileName)[key];
                return value == null ? defaultValue : value.ToObject<T>();
            }
        }

        public static bool Contains(string fileName, string key)
        {
            lock (gate)
            {
                return Load(fileName).ContainsKey(key);
            }
        }

        public static void Set(string fileName, string key, JToken value)
        {
            lock (gate)
            {
                var values = Load(fileName);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                File.WriteAllText(PathOf(fileName), values.ToString());
            }
        }

        static JObject Load(string fileName)
        {
            var path = PathOf(fileName);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        static string PathOf(string fileName) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), fileName);
    }
}
