// Stand-in for Mono.Android's Android.Views.LayoutInflater: builds views from the app's layout files
// (Resources/layout/<name>.xml): stand-in widgets by their Android name, the app's own view classes by
// full class name, each constructed with (Context, IAttributeSet); a Factory is asked first, as on
// Android. Also the two framework list-item layouts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Builds views from layout XML by asking Factory first and then constructing classes with
    /// (Context, IAttributeSet). Unlike Android, which throws InflateException for a tag it cannot
    /// resolve, an unknown plain tag here becomes a LinearLayout or View. requestFocus tags are
    /// dropped instead of focusing their parent.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        internal LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }
        public IFactory Factory { get; set; }

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            if (resource == Android.Resource.Layout.SimpleListItem1)
                view = new TextView(Context) { Id = Android.Resource.Id.Text1 };
            else if (resource == Android.Resource.Layout.SimpleListItem2)
            {
                var two = new LinearLayout(Context) { Orientation = Orientation.Vertical };
                two.AddView(new TextView(Context) { Id = Android.Resource.Id.Text1 });
                two.AddView(new TextView(Context) { Id = Android.Resource.Id.Text2 });
                view = two;
            }
            else
            {
                var xml = ResourceTable.Xml("layout", resource);
                if (xml.Name.LocalName == "merge")
                {
                    // Android throws InflateException unless a root is given and attachToRoot is
                    // true. This checks only the root, and it attaches the merged children even
                    // when attachToRoot is false.
                    AddChildren(xml, root ?? throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true"));
                    return root;
                }
                view = Create(xml);
            }
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        /// <summary>A view of a class named as in a layout ("android.widget.TextView" or the app's full class name).</summary>
        public View CreateView(string name, string prefix, IAttributeSet attrs)
        {
            var type = TypeOf((prefix ?? "") + name) ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            return (View)Activator.CreateInstance(type, Context, attrs);
        }

        View Create(XElement element)
        {
            var name = element.Name.LocalName;
            var attrs = new XmlAttributeSet(element);
            View view;
            if (name == "include")
            {
                var layout = (string)element.Attribute("layout");
                // Unlike Android's include, only android:id is carried over; the include tag's
                // layout_* and visibility attributes are ignored.
                view = Inflate(ResourceTable.IdOf("layout", layout.Substring(layout.IndexOf('/') + 1)) ?? 0, null);
                var id = attrs.Android("id");
                if (id != null)
                    view.Id = ResourceTable.IdOfReference(id);
                return view;
            }
            if (name == "view")
                name = (string)element.Attribute("class");
            view = Factory?.OnCreateView(name, Context, attrs);
            if (view == null)
            {
                if (name.Contains('.'))
                    view = CreateView(name, null, attrs);
                else
                    view = TypeOf("android.widget." + name) != null ? CreateView(name, "android.widget.", attrs)
                        : TypeOf("android.webkit." + name) != null ? CreateView(name, "android.webkit.", attrs)
                        : TypeOf("android.view." + name) != null ? CreateView(name, "android.view.", attrs)
                        // A plain container or decoration the app never looks up (ScrollView, ImageView...).
                        : element.HasElements ? new LinearLayout(Context, attrs) : new View(Context, attrs);
            }
            if (view is ViewGroup group)
                AddChildren(element, group);
            return view;
        }

        void AddChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements().Where(e => e.Name.LocalName != "requestFocus"))
                parent.AddView(Create(child));
        }

        static Type TypeOf(string javaName)
        {
            lock (Types)
            {
                if (Types.TryGetValue(javaName, out var type))
                    return type;
                var managed = javaName.StartsWith("android.widget.") ? "Android.Widget." + javaName.Substring(15)
                    : javaName.StartsWith("android.webkit.") ? "Android.Webkit." + javaName.Substring(15)
                    : javaName.StartsWith("android.view.") ? "Android.Views." + javaName.Substring(13)
                    : javaName;
                type = javaName.StartsWith("android.")
                    ? typeof(View).Assembly.GetType(managed)
                    : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(managed, false, true)).FirstOrDefault(t => t != null);
                if (type != null && !typeof(View).IsAssignableFrom(type))
                    type = null;
                return Types[javaName] = type;
            }
        }

        public interface IFactory
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }
}
