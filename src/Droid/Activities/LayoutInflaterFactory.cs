/*
 * Takes over view creation for a fixed list of text widget names during inflation so each gets the
 * app's default typeface. Any other name returns null, which leaves creation to the inflater's
 * normal path.
 */
using System;
using System.Linq;
using Android.OS;
using Java.Lang;
using Android.Views;
using Android.Util;
using Android.Widget;

namespace cyriLia.Certificati.Droid.Activities
{
	public class LayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory
	{
		static readonly string[] elements = { "TextView", "CheckedTextView", "EditText", "Button", "com.android.internal.widget.DialogTitle", "com.android.internal.view.menu.ActionMenuItemView" };

		public View OnCreateView(string name, Android.Content.Context context, IAttributeSet attrs)
		{
			if (elements.Any(e => e.Equals(name, StringComparison.InvariantCultureIgnoreCase)))
			{

				// Short names get the android.widget prefix so that CreateView can resolve the
				// class; internal framework names are already fully qualified.
				if (!name.StartsWith("com.android.internal"))
					name = "android.widget." + name;

				var view = LayoutInflater.From(context).CreateView(name, null, attrs);

				// The typeface is set in a posted callback, which runs later on the current
				// looper.
				new Handler().Post(() =>
				{
					var textView = view as TextView;
					if (textView != null)
						textView.SetTypeface(cyriLia.Certificati.Droid.Theme.DefaultTypeface, Android.Graphics.TypefaceStyle.Normal);
				});

				return view;
			}

			return null;
		}
	}
}
