// Stand-in for Mono.Android's Android.Views.View and ViewGroup: the view tree the app builds (from
// its layouts or in code), ids, visibility, focus and clicks. Nothing is drawn: the device prints it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Views are plain objects: ids and visibility come from a layout's android attributes, and
    /// FindViewById walks ViewGroup children depth first. One static field holds the focused view
    /// for every window at once.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80 }

    public class View : Java.Lang.Object
    {
        static View _focused;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
        {
            if (attrs is XmlAttributeSet xml)
            {
                var id = xml.Android("id");
                if (id != null)
                    Id = Android.Content.Res.ResourceTable.IdOfReference(id);
                var visibility = xml.Android("visibility");
                if (visibility != null)
                    Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                Enabled = xml.Android("enabled") != "false";
            }
        }

        public Context Context { get; }
        public int Id { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Android.OS.IBinder WindowToken => null;
        public Android.OS.IBinder ApplicationWindowToken => null;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        internal bool HasClickHandler => Click != null;

        public virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down, null);

        /// <summary>
        /// Unlike Android, focus is granted and true is returned even when the view is not
        /// focusable, visible or enabled.
        /// </summary>
        public virtual bool RequestFocus(FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (_focused == this)
                return true;
            var old = _focused;
            _focused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void SetPadding(int left, int top, int right, int bottom) { }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => _children[index];

        /// <summary>
        /// Unlike Android, which throws if the child already has a parent, a view can be added
        /// twice or to several groups here.
        /// </summary>
        public virtual void AddView(View child) => _children.Add(child);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustResize = 16, AdjustPan = 32 }

    /// <summary>The activity's window: no screen here, so its feature and keyboard requests change nothing.</summary>
    public class Window : Java.Lang.Object
    {
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void SetSoftInputMode(SoftInput mode) { }
    }
}
