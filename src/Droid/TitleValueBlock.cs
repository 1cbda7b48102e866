/*
 * A compound control that inflates a title label, an editable value field and a toggle into
 * itself. It exposes the value as text plus ValueChanged and DonePressed events. Custom attributes
 * set the title and initial value and choose a mode: ValueType "1" masks the field as a password,
 * "2" hides the field and shows a toggle, and Readonly disables editing. In toggle mode the hidden
 * field still stores the value as "True" or "False", so ValueText works the same way. Focus
 * requests go to the field, which forces the keyboard up when it gains focus; Done hides the
 * keyboard and raises DonePressed.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using System;

namespace cyriLia.Certificati.Droid
{
    public class TitleValueBlock : LinearLayout, TextView.IOnEditorActionListener
    {
        public event EventHandler<EventArgs> ValueChanged;
        public event EventHandler<EventArgs> DonePressed;

        public TitleValueBlock(Context context)
            : base(context)
        {
            Initialize(context, null);
        }
        public TitleValueBlock(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, attrs);
        }
        public TitleValueBlock(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }
        private void Initialize(Context context, IAttributeSet attrs)
        {
            var inflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
            // attachToRoot is true, so the inflated views become children of this layout and the
            // FindViewById calls below can find them.
            inflater.Inflate(Resource.Layout.control_titlevalueblock, this, true);

            TitleTextView = FindViewById<TextView>(Resource.Id.TitleTextView);
            ValueTextView = FindViewById<EditText>(Resource.Id.ValueTextView);
            ToggleView = FindViewById<ToggleButton>(Resource.Id.TitleValue_Toggle);
            ToggleViewContainer = FindViewById<LinearLayout>(Resource.Id.TitleValue_ToggleContainer);
            // ValueChanged fires on every text change, including text set by code or by the toggle
            // handler, not only on typing.
            ValueTextView.AfterTextChanged += this.HandleAfterTextChanged;
            ValueTextView.FocusChange += delegate (object sender, View.FocusChangeEventArgs e)
            {
                if (e.HasFocus)
                {
                    var inputManager = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
                    inputManager.ShowSoftInput(ValueTextView, global::Android.Views.InputMethods.ShowFlags.Forced);
                }
            };
            // The block itself handles the field's editor actions, which is how Done reaches
            // OnEditorAction.
            ValueTextView.SetOnEditorActionListener(this);
            if (attrs != null)
            {
                var a = context.ObtainStyledAttributes(attrs, Droid.Resource.Styleable.CustomBlock, 0, 0);
                TitleText = a.GetString(Droid.Resource.Styleable.CustomBlock_TitleText);
                ValueText = a.GetString(Droid.Resource.Styleable.CustomBlock_ValueText);
                string type = a.GetString(Droid.Resource.Styleable.CustomBlock_ValueType);
                // The type is compared as a string. A missing value or anything other than "1" or
                // "2" leaves a plain text field.
                if (!string.IsNullOrEmpty(type) && type.Equals("1"))
                {
                    ValueTextView.SetRawInputType(InputTypes.ClassText | InputTypes.TextVariationPassword);
                    ValueTextView.TransformationMethod = new PasswordTransformationMethod();
                }


                if (!string.IsNullOrEmpty(type) && type.Equals("2"))
                {
                    TitleTextView.SetTextAppearance(context, global::Android.Resource.Style.TextAppearanceMedium);
                    TitleTextView.SetTypeface(Theme.TextViewTypeface, Android.Graphics.TypefaceStyle.Normal);
                    ValueTextView.Visibility = ViewStates.Gone;
                    ToggleViewContainer.Visibility = ViewStates.Visible;
                    // SetHeight and SetWidth take pixels, so the toggle is 22 px square whatever
                    // the screen density.
                    ToggleView.SetHeight(22);
                    ToggleView.SetWidth(22);
                    // The checked state is written back as bool.ToString, for example "True", and
                    // that raises ValueChanged through the field.
                    ToggleView.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs e)
                    {
                        ValueTextView.Text = ToggleView.Checked.ToString();
                    };
                }

                // Readonly defaults to false. It disables only the edit field, not the toggle.
                bool isReadOnly = a.GetBoolean(Droid.Resource.Styleable.CustomBlock_Readonly, false);
                if (isReadOnly)
                {
                    ValueTextView.Enabled = false;
                }
                // Recycle comes after the last attribute read, because the TypedArray must not be
                // used after it.
                a.Recycle();
            }
        }

        #region Local Event Handler

        private void HandleAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // The sender passed on is the edit field from the text event, not this block;
            // DonePressed instead sends the block.
            if (ValueChanged != null)
            {
                this.ValueChanged(sender, new EventArgs());
            }
        }

        #endregion

        #region Public Properties

        public string TitleText
        {
            get { return TitleTextView.Text; }
            set { TitleTextView.Text = value; }
        }

        public string ValueText
        {
            get { return ValueTextView.Text; }
            set
            {
                // Setting the current text again returns early and raises no ValueChanged. In
                // toggle mode, setting "true" writes "true", then checks the toggle, whose handler
                // rewrites the text as "True", so ValueChanged fires twice.
                if (value == ValueTextView.Text)
                {
                    return;
                }
                ValueTextView.Text = value;
                // TryParse ignores case. A non-boolean value such as "abc" leaves the toggle as it
                // was.
                if (bool.TryParse(value, out bool result))
                {
                    ToggleView.Checked = result;
                }
            }
        }

        /// <summary>
        /// Overriding this overload also routes the no-argument RequestFocus() calls used by the
        /// activities to the edit field.
        /// </summary>
        public override bool RequestFocus(FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            return ValueTextView.RequestFocus(direction, previouslyFocusedRect);
        }

        #endregion

        #region Private Properties

        TextView TitleTextView;
        EditText ValueTextView;
        ToggleButton ToggleView;
        LinearLayout ToggleViewContainer;

        #endregion

        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            // Returning true consumes Done; false lets other actions such as Next get their
            // default handling.
            if (actionId == ImeAction.Done)
            {
                var inputManager = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(this.WindowToken, HideSoftInputFlags.None);
                if (DonePressed != null)
                {
                    this.DonePressed(this, new EventArgs());
                }
                return true;
            }
            return false;
        }
    }
}
