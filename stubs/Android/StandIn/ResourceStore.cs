// Stand-in for Android's resource table: resource ids and names come from the app's generated
// Resource class (by reflection); values, layouts, menus and drawables are read from the app's
// Resources/ folder as the device needs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace StandIn
{
    public static class ResourceStore
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        static Dictionary<int, (string kind, string name)> _byId;
        static Dictionary<(string kind, string name), int> _byName;
        static Dictionary<string, string> _strings;
        static Dictionary<string, string> _colors;

        public static string Folder => Path.Combine(Device.AppFolder, "Resources");

        static void Load()
        {
            if (_byId != null)
                return;
            var byId = new Dictionary<int, (string, string)>();
            var byName = new Dictionary<(string, string), int>();
            var resource = Device.App?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            if (resource != null)
            {
                foreach (var nested in resource.GetNestedTypes())
                {
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var id = (int)field.GetValue(null);
                        byId[id] = (nested.Name, field.Name);
                        byName[(nested.Name, field.Name)] = id;
                    }
                }
            }
            _strings = ReadValues("strings.xml", "string");
            _colors = ReadValues("colors.xml", "color");
            _byName = byName;
            _byId = byId;
        }

        static Dictionary<string, string> ReadValues(string file, string element)
        {
            // Only the unqualified values folder is read, so a locale or other qualifier folder is
            // never chosen, whereas Android picks resources by device configuration.
            var path = Path.Combine(Folder, "values", file);
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return XDocument.Load(path).Root.Elements(element)
                .ToDictionary(e => (string)e.Attribute("name"), e => Unescape(e.Value));
        }

        /// <summary>Android's string escapes: \' \" \n \t \\.</summary>
        static string Unescape(string text) =>
            text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        /// <summary>Kind (Id, Layout, String, ...) and name of a resource id.</summary>
        public static (string kind, string name) Lookup(int id)
        {
            Load();
            if (!_byId.TryGetValue(id, out var entry))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return entry;
        }

        public static string NameOf(int id)
        {
            Load();
            return _byId.TryGetValue(id, out var entry) ? entry.name : null;
        }

        public static int IdOf(string kind, string name)
        {
            Load();
            return _byName.TryGetValue((kind, name.Replace('.', '_')), out var id) ? id : 0;
        }

        /// <summary>Resolves a reference such as "@string/x", "@+id/y" or "@drawable/z" to its id.</summary>
        public static int Resolve(string reference)
        {
            var slash = reference.IndexOf('/');
            var type = reference.Substring(1, slash - 1).TrimStart('+');
            var kind = type switch
            {
                "id" => "Id",
                "string" => "String",
                "drawable" => "Drawable",
                "layout" => "Layout",
                "menu" => "Menu",
                "color" => "Color",
                "style" => "Style",
                "anim" => "Animation",
                _ => type
            };
            return IdOf(kind, reference.Substring(slash + 1));
        }

        public static string GetString(int id)
        {
            var (_, name) = Lookup(id);
            Load();
            return _strings.TryGetValue(name, out var text) ? text : throw new Android.Content.Res.Resources.NotFoundException("String resource " + name);
        }

        /// <summary>A text attribute: "@string/x" is looked up, anything else is taken as it is.</summary>
        public static string Text(string value) =>
            value != null && value.StartsWith("@string/", StringComparison.Ordinal) ? GetString(Resolve(value)) : value;

        public static string GetColor(int id)
        {
            var (_, name) = Lookup(id);
            Load();
            // The color comes back as its text from colors.xml, and a missing name throws
            // KeyNotFoundException; Android's getColor returns an int and throws
            // Resources.NotFoundException.
            return _colors[name];
        }

        public static XElement Xml(string folder, int id)
        {
            var (_, name) = Lookup(id);
            return XDocument.Load(Path.Combine(Folder, folder, name + ".xml")).Root;
        }

        /// <summary>The drawable file of a resource (an .xml or a picture).</summary>
        public static string DrawableFile(int id)
        {
            var (_, name) = Lookup(id);
            var dir = Path.Combine(Folder, "drawable");
            return Directory.GetFiles(dir, name + ".*").FirstOrDefault()
                ?? throw new Android.Content.Res.Resources.NotFoundException("Drawable " + name);
        }
    }
}
