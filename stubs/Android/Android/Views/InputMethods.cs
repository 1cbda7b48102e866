// Stand-in for Mono.Android's Android.Views.InputMethods: there is no on-screen keyboard here, so
// InputMethodManager's calls do nothing; the flags and editor actions the app names.
using System;

namespace Android.Views.InputMethods
{
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags] public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
        public void ToggleSoftInputFromWindow(Android.OS.IBinder windowToken, ShowSoftInputFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}
