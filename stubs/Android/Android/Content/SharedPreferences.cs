// Stand-in for Mono.Android's ISharedPreferences and its editor: string values kept in an XML file
// (shared_prefs/<name>.xml of the app's data folder, as Android keeps them); Commit/Apply write it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    class SharedPreferences : ISharedPreferences
    {
        static readonly object Lock = new object();
        readonly string _path;
        public SharedPreferences(string path) { _path = path; }

        Dictionary<string, string> Read()
        {
            // Only <string> entries are read, so Commit rewrites the file without entries of any
            // other type.
            lock (Lock)
                return File.Exists(_path)
                    ? XDocument.Load(_path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                    : new Dictionary<string, string>();
        }

        public string GetString(string key, string defValue) => Read().TryGetValue(key, out var v) ? v : defValue;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences _owner;
            readonly Dictionary<string, string> _changes = new Dictionary<string, string>();
            public Editor(SharedPreferences owner) { _owner = owner; }

            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }

            public bool Commit()
            {
                lock (Lock)
                {
                    var values = _owner.Read();
                    // A null value removes the key, as on Android.
                    foreach (var c in _changes)
                        if (c.Value == null) values.Remove(c.Key); else values[c.Key] = c.Value;
                    new XDocument(new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))))
                        .Save(_owner._path);
                }
                // This is always true here; a failed write throws from Save rather than giving
                // false as on Android.
                return true;
            }
        }
    }
}
