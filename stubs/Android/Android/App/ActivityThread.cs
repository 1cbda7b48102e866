// Stand-in for the part of Android's system that runs an app's activities (its ActivityThread and
// activity manager): the back stack, starting and finishing activities on the main looper in
// Android's order of lifecycle calls, results handed to the caller, NoHistory, and killing the app.
// Internal: the device (stubs/Device) boots the app through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App
{
    internal static class ActivityThread
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        static readonly HashSet<Activity> Resumed = new HashSet<Activity>();
        static readonly HashSet<Activity> MenuMade = new HashSet<Activity>();

        /// <summary>Intents for other apps (dial, map, mail...): nothing here serves them; the device shows them.</summary>
        internal static Action<Intent> ExternalIntent = i => Console.WriteLine("intent: " + i.Action + " " + i.Data);

        internal static bool Killed { get; private set; }
        internal static Activity Top => Stack.Count == 0 ? null : Stack[Stack.Count - 1];
        internal static string AppLabel { get; private set; }
        internal static string PackageName => Android.Content.Res.ResourceTable.PackageName;

        /// <summary>Starts the app as Android does: the [Application] class, its OnCreate, then the MainLauncher activity.</summary>
        internal static Application Boot(Assembly appAssembly)
        {
            if (Looper.MainLooper == null)
                Looper.PrepareMainLooper();
            var appType = appAssembly.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            AppLabel = appType.GetCustomAttribute<ApplicationAttribute>().Label;
            var app = (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            var launcher = appAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
            Start(new Intent(app, launcher), null, -1);
            return app;
        }

        internal static void Start(Intent intent, Activity caller, int requestCode) =>
            Looper.MainLooper.Post(() => Launch(intent, caller, requestCode), 0);

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Looper.MainLooper.Post(() => Remove(activity), 0);
        }

        internal static void Kill()
        {
            Killed = true;
            Stack.Clear();
            Dialog.Showing.Clear();
            Looper.MainLooper.Quit();
        }

        static void Launch(Intent intent, Activity caller, int requestCode)
        {
            // Any intent without a component goes out here, even one this app's own activities
            // could take, unlike Android, which resolves implicit intents against the intent
            // filters of all apps.
            if (intent.Component == null)
            {
                ExternalIntent(intent);
                return;
            }
            var previous = Top;
            if (previous != null)
                Pause(previous);

            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            activity.CallingPackage = requestCode >= 0 ? PackageName : null;
            activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute>(false)?.Label ?? AppLabel;
            Stack.Add(activity);
            activity.PerformCreate();
            activity.PerformStart();
            activity.Started = true;
            Resume(activity);

            if (previous != null && previous.Started && !previous.IsFinishing)
            {
                previous.PerformStop();
                previous.Started = false;
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true)
                    Finish(previous);
            }
        }

        static void Pause(Activity activity)
        {
            if (Resumed.Remove(activity))
                activity.PerformPause();
        }

        static void Resume(Activity activity)
        {
            foreach (var result in activity.PendingResults.ToArray())
                result();
            activity.PendingResults.Clear();
            if (activity.IsFinishing)
                return;
            activity.PerformResume();
            Resumed.Add(activity);
            if (MenuMade.Add(activity))
                activity.CreateOptionsMenu();
        }

        static void Remove(Activity activity)
        {
            if (!Stack.Contains(activity))
                return;
            var wasTop = Top == activity;
            Pause(activity);
            Stack.Remove(activity);

            var caller = activity.Caller;
            if (activity.RequestCode >= 0 && caller != null && Stack.Contains(caller) && !caller.IsFinishing)
            {
                int code = activity.RequestCode;
                var result = activity.ResultCode;
                var data = activity.ResultData;
                caller.PendingResults.Add(() => caller.PerformActivityResult(code, result, data));
                if (!wasTop && Resumed.Contains(caller))
                {
                    Pause(caller);
                    Resume(caller);
                }
            }

            var top = Top;
            if (wasTop && top != null && !top.IsFinishing)
            {
                if (!top.Started)
                {
                    top.PerformStart();
                    top.Started = true;
                }
                Resume(top);
            }

            if (activity.Started)
            {
                activity.PerformStop();
                activity.Started = false;
            }
            foreach (var dialog in Dialog.Showing.Where(d => d.Context == activity).ToList())
                dialog.Dismiss();
            MenuMade.Remove(activity);
            activity.PerformDestroy();
        }
    }
}
