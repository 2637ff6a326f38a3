// Stand-in for Xam.Plugins.Settings (package not served here): the settings contract AppSettings
// reads and writes, with the value types the app uses (bool, string, DateTime).
using System;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Named values that outlive the process.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);

        string GetValueOrDefault(string key, string defaultValue);

        DateTime GetValueOrDefault(string key, DateTime defaultValue);

        /// <summary>
        /// Stores the value; returns true when the stored value changed.
        /// </summary>
        bool AddOrUpdateValue(string key, bool value);

        /// <summary>
        /// Stores the value (null removes the key); returns true when the stored value changed.
        /// </summary>
        bool AddOrUpdateValue(string key, string value);

        /// <summary>
        /// Stores the value; returns true when the stored value changed.
        /// </summary>
        bool AddOrUpdateValue(string key, DateTime value);
    }
}
