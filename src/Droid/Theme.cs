using Android.Graphics;

namespace cyriLia.Certificati.Droid
{
	public static class Theme
	{
		private static Typeface _defaultTypeface;
		private static Typeface _typefaceMedium;
		private static Typeface _defaultBoldTypeface;
		private static Typeface _defaultBoldItalicTypeface;
		private static Typeface _defaultItalicTypeface;

		/// <summary>
		/// Default Typeface
		/// </summary>
		/// <value>The default typeface.</value>
		public static Typeface DefaultTypeface
		{
			get 
			{
				if (_defaultTypeface == null)
				{
					_defaultTypeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/Roboto-Regular.ttf");
				}
				return Theme._defaultTypeface; 
			}
		}

        /// <summary>
        /// TypefaceMedium
        /// </summary>
        /// <value>TypefaceMedium.</value>
        public static Typeface TypefaceMedium
        {
            get
            {
                if (_typefaceMedium == null)
                {
                    _typefaceMedium = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/Roboto-Medium.ttf");
                }
                return _typefaceMedium;
            }
        }

        /// <summary>
        /// Default Bold Typeface
        /// </summary>
        /// <value>The default bold typeface.</value>
        public static Typeface DefaultBoldTypeface
		{
			get 
			{
				if (_defaultBoldTypeface == null)
				{
					_defaultBoldTypeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/Roboto-Bold.ttf");
				}
				return Theme._defaultBoldTypeface; 
			}
		}

        /// <summary>
        /// Default Bold Italic Typeface
        /// </summary>
        /// <value>The default bold italic typeface.</value>
        public static Typeface DefaultBoldItalicTypeface
        {
            get
            {
                if (_defaultBoldItalicTypeface == null)
                {
                    _defaultBoldItalicTypeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/Roboto-BoldItalic.ttf");
                }
                return Theme._defaultBoldItalicTypeface;
            }
        }


        /// <summary>
        /// Default Italic Typeface
        /// </summary>
        /// <value>The default italic typeface.</value>
        public static Typeface DefaultItalicTypeface
        {
            get
            {
                if (_defaultItalicTypeface == null)
                {
                    _defaultItalicTypeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/Roboto-Italic.ttf");
                }
                return Theme._defaultItalicTypeface;
            }
        }

        /// <summary>
        /// TextView Typeface
        /// </summary>
        /// <value>The text view typeface.</value>
        public static Typeface TextViewTypeface
        {
            get { return DefaultTypeface; }
        }

        /// <summary>
        /// EditView Typeface
        /// </summary>
        /// <value>The edit view typeface.</value>
        public static Typeface EditViewTypeface
		{
			get { return DefaultTypeface; }
		}

        /// <summary>
        /// Button Typeface
        /// </summary>
        /// <value>The button typeface.</value>
        public static Typeface ButtonTypeface
		{
			get { return TypefaceMedium; }
		}
	}
}
