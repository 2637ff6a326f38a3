// Stands in for the resource table of an Android app package: the ids the app's Resource class
// gives (as the build tools write it in Resource.designer.cs) mapped to the resource files packed
// in the app's assembly (embedded as "<folder>/<name>.xml", e.g. "xml/poskey.xml").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content
{
    internal sealed class ResourceTable
    {
        internal static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private readonly Dictionary<int, string> names = new Dictionary<int, string>();

        internal ResourceTable(Assembly package)
        {
            Package = package;
            Type resource = package.GetTypes().First(type => type.Name == "Resource" && !type.IsNested);
            foreach (Type kind in resource.GetNestedTypes())
            {
                // Resource.Animation holds res/anim; the other classes are named after their folder.
                string folder = kind.Name == "Animation" ? "anim" : kind.Name.ToLowerInvariant();
                foreach (FieldInfo field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    names[(int)field.GetValue(null)] = folder + "/" + field.Name;
                }
            }
        }

        internal Assembly Package { get; }

        internal string NameOf(int id)
        {
            if (!names.TryGetValue(id, out string name))
            {
                throw new InvalidOperationException("Resource ID #0x" + id.ToString("x") + " not found");
            }
            return name;
        }

        internal XDocument Open(int id)
        {
            string name = NameOf(id);
            using (Stream stream = Package.GetManifestResourceStream(name + ".xml"))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("Resource " + name + " is not in the package");
                }
                return XDocument.Load(stream);
            }
        }

        /// <summary>The id of a reference such as "@+id/Keyboardview".</summary>
        internal int IdOf(string reference)
        {
            string name = "id/" + reference.Substring(reference.IndexOf('/') + 1);
            return names.First(pair => pair.Value == name).Key;
        }
    }
}
