// Shared by the Plugin.Settings and Xamarin.Essentials stand-ins: the file behind CrossSettings
// and Preferences (linked into both projects, and into FormsHost for the data folder).
// One JSON object per file, read on every access and rewritten on every change (through a
// temporary file), so a value set by one part of the app, or by an earlier run, is seen by the
// next read. The folder is $SOLRONIA_DATA when set (tests point it at their own folder),
// otherwise <LocalApplicationData>/SolroNia.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Shared
{
    internal sealed class JsonFileStore
    {
        internal const string DataFolderVariable = "SOLRONIA_DATA";

        private static readonly object gate = new object();
        private readonly string fileName;

        internal JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        internal static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    return folder;
                }

                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(local))
                {
                    local = Path.GetTempPath();
                }

                return Path.Combine(local, "SolroNia");
            }
        }

        private string FilePath
        {
            get { return Path.Combine(DataFolder, fileName); }
        }

        /// <summary>
        /// The stored value, or null when the key is absent.
        /// </summary>
        internal JToken Get(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (gate)
            {
                JToken token;
                return Load(FilePath).TryGetValue(key, out token) ? token : null;
            }
        }

        /// <summary>
        /// Stores the value (null removes the key); returns true when the file changed.
        /// </summary>
        internal bool Set(string key, JToken value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (gate)
            {
                string path = FilePath;
                JObject values = Load(path);
                JToken old;
                bool had = values.TryGetValue(key, out old);
                if (value == null)
                {
                    if (!had)
                    {
                        return false;
                    }

                    values.Remove(key);
                }
                else
                {
                    if (had && JToken.DeepEquals(old, value))
                    {
                        return false;
                    }

                    values[key] = value;
                }

                Save(path, values);
                return true;
            }
        }

        private static JObject Load(string path)
        {
            if (!File.Exists(path))
            {
                return new JObject();
            }

            try
            {
                using (var reader = new JsonTextReader(new StreamReader(path)))
                {
                    // Dates stay strings, so a DateTime reads back exactly as it was written.
                    reader.DateParseHandling = DateParseHandling.None;
                    return JToken.ReadFrom(reader) as JObject ?? new JObject();
                }
            }
            catch (JsonException)
            {
                // A damaged file is treated as empty and replaced on the next write.
                return new JObject();
            }
        }

        private static void Save(string path, JObject values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, values.ToString(Formatting.Indented));
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }
    }
}
