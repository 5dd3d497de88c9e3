// Stand-in for Xamarin.Essentials (the served package throws on this host): preferences kept in
// preferences.json in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object mLock = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        /// <summary>
        /// Every call reads preferences.json again and each Set rewrites all of it, whereas
        /// Xamarin.Essentials uses the platform's own settings store.
        /// </summary>
        static JObject Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        static T Read<T>(string key, T defaultValue)
        {
            lock (mLock)
            {
                var values = Load();
                return values.TryGetValue(key, out var token) && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
            }
        }

        static void Write(string key, JToken value)
        {
            lock (mLock)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, values.ToString(Formatting.Indented));
            }
        }

        public static bool ContainsKey(string key)
        {
            lock (mLock) return Load().ContainsKey(key);
        }

        public static void Remove(string key)
        {
            lock (mLock)
            {
                var values = Load();
                if (values.Remove(key))
                    File.WriteAllText(FilePath, values.ToString(Formatting.Indented));
            }
        }

        public static void Clear()
        {
            lock (mLock) File.WriteAllText(FilePath, "{}");
        }

        /// <summary>
        /// No overloads take a sharedName, unlike Xamarin.Essentials, so all keys share one file.
        /// </summary>
        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);
        public static float Get(string key, float defaultValue) => Read(key, defaultValue);
        public static long Get(string key, long defaultValue) => Read(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, double value) => Write(key, value);
        public static void Set(string key, float value) => Write(key, value);
        public static void Set(string key, long value) => Write(key, value);
        public static void Set(string key, DateTime value) => Write(key, value);
    }
}
