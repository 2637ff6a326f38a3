// Stand-in for Xamarin.Essentials (its netstandard build throws NotImplementedInReferenceAssembly
// here): Preferences persist in a JSON file, as they persist in the platform's shared
// preferences on a device. Folder: $SOLRONIA_DATA if set, otherwise
// <LocalApplicationData>/SolroNia; file: preferences.json. The app stores strings only.
using Stubs.Shared;
using System;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly JsonFileStore store = new JsonFileStore("preferences.json");

        public static string Get(string key, string defaultValue)
        {
            JToken token = store.Get(key);
            if (token == null || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }

            return token.Type == JTokenType.String ? (string)token : token.ToString();
        }

        /// <summary>
        /// Stores the value; null removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            store.Set(key, value == null ? null : new JValue(value));
        }
    }
}
