// Stand-in for Xam.Plugins.Settings (package not served here): the settings the app keeps
// (server address, store, display options, licence delay date) persist in a JSON file, as they
// persist in the platform's preferences on a device. Folder: $SOLRONIA_DATA if set, otherwise
// <LocalApplicationData>/SolroNia; file: settings.json.
using Stubs.Shared;
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly ISettings current = new FileSettings();

        public static ISettings Current
        {
            get { return current; }
        }
    }

    /// <summary>
    /// Settings stored as one JSON object: bools as JSON booleans, strings as strings,
    /// DateTimes as round-trip (ISO 8601) strings.
    /// </summary>
    internal sealed class FileSettings : ISettings
    {
        private readonly JsonFileStore store = new JsonFileStore("settings.json");

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            JToken token = store.Get(key);
            if (token == null)
            {
                return defaultValue;
            }

            if (token.Type == JTokenType.Boolean)
            {
                return (bool)token;
            }

            bool parsed;
            return bool.TryParse(token.ToString(), out parsed) ? parsed : defaultValue;
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            JToken token = store.Get(key);
            if (token == null || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }

            return token.Type == JTokenType.String ? (string)token : token.ToString();
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            JToken token = store.Get(key);
            if (token == null || token.Type != JTokenType.String)
            {
                return defaultValue;
            }

            DateTime parsed;
            return DateTime.TryParse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out parsed)
                ? parsed
                : defaultValue;
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            return store.Set(key, new JValue(value));
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            return store.Set(key, value == null ? null : new JValue(value));
        }

        public bool AddOrUpdateValue(string key, DateTime value)
        {
            return store.Set(key, new JValue(value.ToString("o", CultureInfo.InvariantCulture)));
        }
    }
}
