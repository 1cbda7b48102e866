/*
 * Compound row view that inflates its layout into itself and keeps a title and a value TextView.
 * Taps on the inner container are forwarded as ItemClick, and setting ValueText raises
 * ValueChanged only when the text actually changes. When the view is created from XML, the
 * CustomBlock attributes preset both texts.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace cyriLia.Certificati.Droid
{
    /// <summary>
    /// Riga di dettaglio: un titolo e un valore in sola lettura; toccandola si apre la scelta del valore.
    /// </summary>
    public class LinearDetailBlock : LinearLayout
    {
        public event EventHandler ValueChanged;
        public event EventHandler ItemClick;

        TextView TitleTextView;
        TextView ValueTextView;

        public LinearDetailBlock(Context context)
            : base(context)
        {
            Initialize(context, null);
        }
        public LinearDetailBlock(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            var inflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
            // Attaching to this view makes the inflated views its children, which the FindViewById
            // calls below rely on.
            inflater.Inflate(Resource.Layout.control_lineardetailblock, this, true);

            TitleTextView = FindViewById<TextView>(Resource.Id.TitleTextView);
            ValueTextView = FindViewById<TextView>(Resource.Id.ValueTextView);
            FindViewById<LinearLayout>(Resource.Id.LinearDetailContainer).Click += delegate
            {
                ItemClick?.Invoke(this, EventArgs.Empty);
            };

            if (attrs != null)
            {
                var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomBlock, 0, 0);
                TitleTextView.Text = a.GetString(Resource.Styleable.CustomBlock_TitleText);
                ValueTextView.Text = a.GetString(Resource.Styleable.CustomBlock_ValueText);
                // Recycle frees the TypedArray once both strings are read, so it must not be used
                // afterwards.
                a.Recycle();
            }
        }

        public string ValueText
        {
            get { return ValueTextView.Text; }
            set
            {
                // Texts preset from the XML attributes bypass this setter, so they raise no
                // ValueChanged.
                if (value == ValueTextView.Text)
                    return;
                ValueTextView.Text = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
