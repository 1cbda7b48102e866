// Stand-in for Mono.Android's Android.Content.Res (Resources, TypedArray, AssetManager) and for the
// compiled resource table of an APK: ResourceTable reads the app's own resource files (Resources/
// layout, menu, values beside the running program) and maps their names to the ids of the app's
// generated Resource class (found by reflection over the Application's assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        internal static readonly Resources Instance = new Resources();

        public string GetString(int id) => ResourceTable.Value("string", id);

        public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(ResourceTable.Value("color", id));

        /// <summary>The id of "[package:]type/name"; 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var package = defPackage;
            var i = name.IndexOf(':');
            if (i >= 0)
            {
                package = name.Substring(0, i);
                name = name.Substring(i + 1);
            }
            i = name.IndexOf('/');
            var type = i >= 0 ? name.Substring(0, i) : defType;
            name = name.Substring(i + 1);
            // Any package other than android is taken as the app's own. An unknown name of type id
            // gets a fresh id from IdOf instead of 0, unlike Android, which returns 0 for a
            // resource that does not exist.
            return ResourceTable.IdOf(package == "android" ? "android:" + type : type, name) ?? 0;
        }
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly string[] _values;

        internal TypedArray(Android.Util.IAttributeSet set, int[] attrs)
        {
            var element = (set as Android.Util.XmlAttributeSet)?.Element;
            _values = attrs.Select(id =>
            {
                var name = ResourceTable.NameOf("attr", id);
                var attribute = element?.Attributes().FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName != Android.Util.XmlAttributeSet.AndroidNs);
                return attribute == null ? null : ResourceTable.Resolve(attribute.Value);
            }).ToArray();
        }

        public string GetString(int index) => _values[index];
        public bool GetBoolean(int index, bool defValue) => _values[index] == null ? defValue : bool.Parse(_values[index]);
        /// <summary>
        /// The body is empty here, so repeated calls and reads afterwards still work, whereas
        /// Android throws when a TypedArray is recycled twice.
        /// </summary>
        public void Recycle() { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }

    internal static class ResourceTable
    {
        /// <summary>The framework's own resources that the app names (android:id/..., android:layout/...).</summary>
        static readonly Dictionary<string, int> Framework = new Dictionary<string, int>
        {
            ["android:id/home"] = Android.Resource.Id.Home,
            ["android:id/text1"] = Android.Resource.Id.Text1,
            ["android:id/text2"] = Android.Resource.Id.Text2,
            ["android:id/search_src_text"] = Android.Resource.Id.SearchSrcText,
            ["android:layout/simple_list_item_1"] = Android.Resource.Layout.SimpleListItem1,
            ["android:layout/simple_list_item_2"] = Android.Resource.Layout.SimpleListItem2,
            ["android:style/TextAppearance.Medium"] = Android.Resource.Style.TextAppearanceMedium,
        };

        static readonly object Lock = new object();
        static Dictionary<string, int> _ids;                  // "type/name" -> id (types: layout, id, menu, string, color, attr...)
        static Dictionary<string, string> _names;             // "type/id" -> name
        static Dictionary<string, string> _values;            // "string/name", "color/name" -> value
        static Dictionary<string, string> _files;             // "layout/name" (lower case) -> file path
        static int _nextId = 0x7e000000;

        /// <summary>Where the app's resource files are: Resources/ beside the running program.</summary>
        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static Type AppResourceType
        {
            get
            {
                var app = Android.App.Application.Context;
                var assemblies = app.GetType() != typeof(Context)
                    ? new[] { app.GetType().Assembly }
                    : AppDomain.CurrentDomain.GetAssemblies();
                return assemblies.SelectMany(a => a.GetTypes().Where(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null))
                    .FirstOrDefault();
            }
        }

        /// <summary>The app's package: the manifest's package attribute (Resources/AndroidManifest.xml), else the Application class's namespace.</summary>
        internal static string PackageName =>
            (string)Manifest?.Attribute("package") ?? Android.App.Application.Context.GetType().Namespace;

        internal static string VersionName => (string)Manifest?.Attribute(XName.Get("versionName", Android.Util.XmlAttributeSet.AndroidNs));

        static XElement Manifest
        {
            get
            {
                var path = Path.Combine(Folder, "AndroidManifest.xml");
                return File.Exists(path) ? XDocument.Load(path).Root : null;
            }
        }

        static void Load()
        {
            lock (Lock)
            {
                if (_ids != null)
                    return;
                var ids = new Dictionary<string, int>(Framework);
                foreach (var nested in AppResourceType?.GetNestedTypes() ?? Type.EmptyTypes)
                {
                    var kind = nested.Name == "Attribute" ? "attr" : nested.Name.ToLowerInvariant();
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        ids[kind + "/" + field.Name] = (int)field.GetValue(null);
                }
                var values = new Dictionary<string, string>();
                var files = new Dictionary<string, string>();
                if (Directory.Exists(Folder))
                {
                    foreach (var path in Directory.GetFiles(Folder, "*.xml", SearchOption.AllDirectories))
                    {
                        // Only a folder named exactly values gives values. Qualified folders such
                        // as values-fr or layout-land are not chosen by configuration as on
                        // Android; they go into the file map under their own folder name.
                        var folder = Path.GetFileName(Path.GetDirectoryName(path));
                        // Only \', \" and \n are unescaped in strings here. Android's resource
                        // compiler also handles other escapes such as \t and \\ and collapses runs
                        // of whitespace.
                        if (folder == "values")
                            foreach (var e in XDocument.Load(path).Root.Elements().Where(e => e.Attribute("name") != null))
                                values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Name.LocalName == "string"
                                    ? e.Value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n") : e.Value;
                        else
                            files[(folder + "/" + Path.GetFileNameWithoutExtension(path)).ToLowerInvariant()] = path;
                    }
                }
                _values = values;
                _files = files;
                _names = ids.GroupBy(p => p.Key.Substring(0, p.Key.LastIndexOf('/')) + "/" + p.Value)
                    .ToDictionary(g => g.Key, g => g.First().Key.Substring(g.First().Key.LastIndexOf('/') + 1));
                _ids = ids;
            }
        }

        /// <summary>The id of a resource; an id name the app's R lacks (a view no code looks up) gets a new one.</summary>
        internal static int? IdOf(string type, string name)
        {
            Load();
            lock (Lock)
            {
                if (_ids.TryGetValue(type + "/" + name, out var id))
                    return id;
                if (type != "id")
                    return null;
                id = _nextId++;
                _ids["id/" + name] = id;
                _names["id/" + id] = name;
                return id;
            }
        }

        internal static string NameOf(string type, int id)
        {
            Load();
            lock (Lock)
                return _names.TryGetValue(type + "/" + id, out var name) ? name
                    : _names.TryGetValue("android:" + type + "/" + id, out name) ? name : null;
        }

        /// <summary>The XML of a layout or menu resource.</summary>
        internal static XElement Xml(string type, int id)
        {
            var name = NameOf(type, id) ?? throw new Resources.NotFoundException(type + " #0x" + id.ToString("x"));
            if (!_files.TryGetValue((type + "/" + name).ToLowerInvariant(), out var path))
                throw new Resources.NotFoundException("Resources/" + type + "/" + name + ".xml");
            return XDocument.Load(path).Root;
        }

        internal static string Value(string type, int id)
        {
            var name = NameOf(type, id);
            if (name == null || !_values.TryGetValue(type + "/" + name, out var value))
                throw new Resources.NotFoundException(type + " #0x" + id.ToString("x") + " " + name);
            return Resolve(value);
        }

        /// <summary>An attribute's value with a reference (@string/x, @color/x) replaced by what it names.</summary>
        internal static string Resolve(string value)
        {
            // Only @string/ and @color/ references are replaced here; any other reference, such as
            // @dimen/ or @drawable/, comes back as written, whereas Android resolves references of
            // any type.
            if (value != null && (value.StartsWith("@string/") || value.StartsWith("@color/")))
            {
                Load();
                if (_values.TryGetValue(value.Substring(1), out var resolved))
                    return Resolve(resolved);
            }
            return value;
        }

        /// <summary>The id an android:id attribute gives: @+id/name, @id/name or @android:id/name.</summary>
        internal static int IdOfReference(string value)
        {
            var name = value.Substring(value.IndexOf('/') + 1);
            return IdOf(value.StartsWith("@android:") ? "android:id" : "id", name) ?? 0;
        }
    }
}
