// Stand-in for Mono.Android's Android.Widget: the widgets the app uses (TextView, EditText, Button,
// CompoundButton, ToggleButton, LinearLayout, ListView with its adapters and ItemClick, SearchView).
// They keep their state and raise the events the app listens to; the device prints and drives them.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// Widgets keep their state in fields and read text, hint, checked and orientation from a
    /// layout's attributes. They raise events only when the app or the device sets a property or
    /// calls a Perform method; nothing is measured or drawn.
    /// </summary>
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        string _text = "";
        IOnEditorActionListener _editorListener;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            if (attrs is XmlAttributeSet xml)
            {
                _text = ResourceTable.Resolve(xml.Android("text")) ?? "";
                Hint = ResourceTable.Resolve(xml.Android("hint"));
                // Unlike Android, android:inputType only picks the password transformation here;
                // the InputType property keeps its default.
                if (xml.Android("inputType")?.Contains("Password", StringComparison.OrdinalIgnoreCase) == true)
                    TransformationMethod = new Android.Text.Method.PasswordTransformationMethod();
            }
        }

        /// <summary>Setting the text raises TextChanged and AfterTextChanged, as Android's text watchers see it.</summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        public float TextSize { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public InputTypes InputType { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTextAppearance(Context context, int resId) { }
        public void SetTextColor(Color color) { }
        public void SetHeight(int pixels) { }
        public void SetWidth(int pixels) { }
        public void SetRawInputType(InputTypes type) => InputType = type;
        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorListener = l;

        /// <summary>The keyboard's action key (Done...) pressed in this field.</summary>
        internal bool OnEditorAction(ImeAction action) => _editorListener?.OnEditorAction(this, action, null) ?? false;

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _checked = (attrs as XmlAttributeSet)?.Android("checked") == "true";
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        /// <summary>
        /// Unlike Android, which returns whether a click listener ran, this returns true even with
        /// no Click handler.
        /// </summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ToggleButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Orientation = (attrs as XmlAttributeSet)?.Android("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }
    }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// Empty, unlike Android, where attached list views are told to refresh; here no observer
        /// is notified.
        /// </summary>
        public virtual void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
                return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>Its rows are the adapter's views, asked for when shown (the device) or clicked.</summary>
    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter { get; set; }
        public ChoiceMode ChoiceMode { get; set; }
        internal int CheckedItemPosition { get; private set; } = -1;

        public void ClearChoices() => CheckedItemPosition = -1;

        /// <summary>
        /// Unlike Android, this records a position even when ChoiceMode is None, and it keeps only
        /// one position in Multiple mode.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value) CheckedItemPosition = position;
            else if (CheckedItemPosition == position) CheckedItemPosition = -1;
        }
    }

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    /// <summary>A query field (the EditText android:id/search_src_text inside it) raising QueryTextChange.</summary>
    public class SearchView : LinearLayout
    {
        readonly EditText _query;

        public SearchView(Context context) : this(context, null) { }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _query = new EditText(context) { Id = Android.Resource.Id.SearchSrcText, Hint = ResourceTable.Resolve((attrs as XmlAttributeSet)?.Android("queryHint")) };
            _query.TextChanged += (s, e) => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, e.Text));
            AddView(_query);
        }

        public string Query => _query.Text;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public void SetIconifiedByDefault(bool iconified) { }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }
            public bool Handled { get; set; }
            public string NewText { get; }
        }
    }
}
