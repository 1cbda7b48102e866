// Stand-in for Mono.Android's Android.Util.IAttributeSet: the attributes of one element of a layout
// file, as the inflater hands them to a view's (Context, IAttributeSet) constructor.
using System.Xml.Linq;

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    internal class XmlAttributeSet : IAttributeSet
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public XmlAttributeSet(XElement element) { Element = element; }
        public XElement Element { get; }

        /// <summary>The raw value; android:textStyle comes as its flag value ("0x1" for bold), as compiled XML gives it.</summary>
        public string GetAttributeValue(string namespaceUri, string name)
        {
            var value = (string)Element.Attribute(XName.Get(name, namespaceUri ?? ""));
            if (value != null && namespaceUri == AndroidNs && name == "textStyle")
            {
                var flags = 0;
                foreach (var part in value.Split('|'))
                    flags |= part.Trim() == "bold" ? 1 : part.Trim() == "italic" ? 2 : 0;
                value = "0x" + flags.ToString("x");
            }
            return value;
        }

        internal string Android(string name) => GetAttributeValue(AndroidNs, name);
    }
}
