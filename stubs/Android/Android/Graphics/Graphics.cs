// Stand-in for Mono.Android's Android.Graphics: Typeface (a font named by its asset path; nothing is
// drawn here), TypefaceStyle, Color and Rect.
namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string name) { Name = name; }
        internal string Name { get; }
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        internal int ToArgb { get; }

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var value = System.Convert.ToUInt32(colorString.TrimStart('#'), 16);
            if (colorString.Length == 7)
                value |= 0xFF000000;
            return new Color(unchecked((int)value));
        }
    }

    public class Rect : Java.Lang.Object
    {
    }
}
