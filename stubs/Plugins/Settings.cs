// Stand-in for the Xam.Plugins.Settings package: the phone's preferences, kept as JSON in a file in
// the phone's data folder so that they survive a restart. Called members only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly object _Lock = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "settings.json");

        Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        string Get(string key)
        {
            lock (_Lock)
            {
                return Read().TryGetValue(key, out var value) ? value : null;
            }
        }

        bool Set(string key, string value)
        {
            lock (_Lock)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key) ?? defaultValue;

        // A DateTime is kept as its binary form, so it comes back with the same ticks and kind.
        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture));
        }

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }
}
