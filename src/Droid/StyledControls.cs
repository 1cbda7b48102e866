/*
 * Three widgets that swap the platform font for the app's Theme typefaces as soon as they are
 * built, whichever constructor the inflater or code uses. The edit field and the button always get
 * a fixed typeface, and the button also gets a fixed text color. The text view picks its typeface
 * from XML attributes: android:textStyle selects bold, italic or bold-italic. A custom FontName
 * attribute overrides that with a font file from the Fonts assets. With neither, it falls back to
 * Theme.TextViewTypeface.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Util;
using System.Globalization;

namespace cyriLia.Certificati.Droid
{
    public class StyledTextView: global::Android.Widget.TextView
    {
        public StyledTextView(Context context): base(context){
            this.Initialize(context, null);
        }

        public StyledTextView (Context context, IAttributeSet attrs): base(context, attrs){
            this.Initialize (context, attrs);
        }

        public StyledTextView (Context context, IAttributeSet attrs, int defStyle): base(context, attrs, defStyle){
            this.Initialize (context, attrs);
        }

        private void Initialize (Context context, IAttributeSet attrs)
		{
            Typeface typefaceToUse = null;
			if (attrs != null)
			{
                // The raw textStyle value has any "0x" removed and is parsed as hex. For example,
                // "0x1" gives 1 (Bold), "0x2" gives Italic and "0x3" gives BoldItalic. Normal (0)
                // matches no branch and leaves the typeface null.
                var textStyle = attrs.GetAttributeValue("http://schemas.android.com/apk/res/android", "textStyle");
                if (textStyle != null)
                {
                    TypefaceStyle style = (TypefaceStyle)int.Parse(textStyle.Replace("0x", ""), NumberStyles.HexNumber);
                    if (style == TypefaceStyle.Bold)
                    {
                        typefaceToUse = Theme.DefaultBoldTypeface;
                    }
                    else if (style == TypefaceStyle.BoldItalic)
                    {
                        typefaceToUse = Theme.DefaultBoldItalicTypeface;
                    }
                    else if (style == TypefaceStyle.Italic)
                    {
                        typefaceToUse = Theme.DefaultItalicTypeface;
                    }
                }

                // FontName is read after textStyle, so it wins when both are set: FontName "Foo"
                // loads Fonts/Foo.ttf whatever the style is.
                var a = context.ObtainStyledAttributes(attrs, Droid.Resource.Styleable.CustomBlock, 0, 0);
                string font = a.GetString(Droid.Resource.Styleable.CustomBlock_FontName);
                if (!string.IsNullOrEmpty(font))
                {
                    typefaceToUse = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/" + font + ".ttf");
                }
                // Recycle returns the TypedArray to the system; it must come after the last read
                // from it.
                a.Recycle();
            }
            // A typeface that is still null, from code construction, no attributes or a Normal
            // style, falls back to the theme's text view typeface.
            Typeface = typefaceToUse ?? Theme.TextViewTypeface;
        }
    }

    public class StyledEditText: EditText
	{
		public StyledEditText (Context context) : base (context)
		{
			this.Initialize (context);
		}

		public StyledEditText (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			this.Initialize (context);
		}

		public StyledEditText (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			this.Initialize (context);
		}

		private void Initialize (Context context)
		{
			// The edit field ignores any textStyle or FontName and always uses the theme's edit
			// typeface.
			this.Typeface = Theme.EditViewTypeface; 
		}
	}

	public class StyledButton: Button
	{
		public StyledButton (Context context) : base (context)
		{
			this.Initialize (context);
		}

		public StyledButton (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			this.Initialize (context);
		}

		public StyledButton (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			this.Initialize (context);
		}

		private void Initialize (Context context)
		{
			this.Typeface = Theme.ButtonTypeface;
			// The base constructor has already applied the XML attributes, so this color replaces
			// any textColor set in the layout.
			this.SetTextColor(Context.Resources.GetColor (Resource.Color.button_plain_text));
		}
	}
}
