// Stand-in for Mono.Android's Android.App.Activity (with ActivityAttribute, Result and ActionBar):
// the lifecycle methods the app overrides, its content view built from the app's layouts, options
// menu, managed dialogs, results and starting other activities. ActivityThread runs the lifecycle.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    public class ActionBar : Java.Lang.Object
    {
        internal bool HomeEnabled { get; private set; }
        public ActionBarNavigationMode NavigationMode { get; set; }
        public string Title { get; set; }
        public void SetHomeButtonEnabled(bool enabled) => HomeEnabled = enabled;
        /// <summary>
        /// SetDisplayHomeAsUpEnabled, SetDisplayShowHomeEnabled and SetIcon do nothing in this
        /// stub, unlike Android, which changes the action bar accordingly.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetIcon(int resId) { }

        internal readonly List<Tab> Tabs = new List<Tab>();
        internal Tab SelectedTab { get; private set; }

        public Tab NewTab() => new Tab(this);

        /// <summary>The first tab added is selected, as on Android.</summary>
        public void AddTab(Tab tab)
        {
            Tabs.Add(tab);
            if (Tabs.Count == 1)
                SelectTab(tab);
        }

        public void SelectTab(Tab tab)
        {
            if (SelectedTab == tab)
                return;
            SelectedTab = tab;
            tab.Selected();
        }

        public class Tab : Java.Lang.Object
        {
            readonly ActionBar _bar;
            internal Tab(ActionBar bar) { _bar = bar; }
            internal string Text { get; private set; }
            public event EventHandler<TabEventArgs> TabSelected;
            public Tab SetText(string text) { Text = text; return this; }
            public void Select() => _bar.SelectTab(this);
            internal void Selected() => TabSelected?.Invoke(this, new TabEventArgs(this));
        }

        public class TabEventArgs : EventArgs
        {
            public TabEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
    }

    public class Activity : Context
    {
        // State kept by ActivityThread.
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Started;
        internal readonly List<Action> PendingResults = new List<Action>();
        internal readonly Dictionary<int, Dialog> ManagedDialogs = new Dictionary<int, Dialog>();
        internal IMenu OptionsMenu;
        internal View ContentView;

        LayoutInflater _inflater;

        public Intent Intent { get; set; }
        public string CallingPackage { get; internal set; }
        public bool IsFinishing { get; internal set; }
        public string Title { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public Window Window { get; } = new Window();
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public Application Application => Application.Context as Application;
        public LayoutInflater LayoutInflater => _inflater ?? (_inflater = new LayoutInflater(this));
        public MenuInflater MenuInflater => new MenuInflater();

        public override object GetSystemService(string name) =>
            name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);

        protected virtual void OnCreate(Bundle savedInstanceState) =>
            Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        protected virtual Dialog OnCreateDialog(int id) => null;
        protected virtual Dialog OnCreateDialog(int id, Bundle args) => OnCreateDialog(id);

        /// <summary>Shows the managed dialog of this id, made by OnCreateDialog the first time.</summary>
        public void ShowDialog(int id) => ShowDialog(id, null);

        public bool ShowDialog(int id, Bundle args)
        {
            if (!ManagedDialogs.TryGetValue(id, out var dialog))
            {
                dialog = OnCreateDialog(id, args);
                if (dialog == null)
                    throw new ArgumentException("Activity#onCreateDialog did not create a dialog for id " + id);
                ManagedDialogs[id] = dialog;
            }
            // No prepare step runs before showing here, unlike Android, whose showDialog calls
            // onPrepareDialog before every show.
            dialog.Show();
            return true;
        }

        public void SetContentView(int layoutResId) => SetContentView(LayoutInflater.Inflate(layoutResId, null));
        public void SetContentView(View view) => ContentView = view;

        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish() => ActivityThread.Finish(this);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action, 0);
        }

        public override void StartActivity(Intent intent) => ActivityThread.Start(intent, this, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.Start(intent, this, requestCode);

        public void InvalidateOptionsMenu() => Looper.MainLooper.Post(() => { if (!IsFinishing) CreateOptionsMenu(); }, 0);

        internal void CreateOptionsMenu()
        {
            var menu = new Menu();
            OptionsMenu = OnCreateOptionsMenu(menu) ? menu : null;
        }

        /// <summary>
        /// The saved state is always null in this stub, unlike Android, which passes the saved
        /// Bundle when an activity is recreated.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
