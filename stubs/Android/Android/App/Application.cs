// Stand-in for Mono.Android's Android.App.Application: the process-wide application context, its
// OnCreate and the activity lifecycle callbacks it dispatches; ApplicationAttribute of the app class.
using System;
using System.Collections.Generic;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        static Android.Content.Context _context;

        /// <summary>The application context; the running Application once the device created it.</summary>
        public static Android.Content.Context Context => _context ?? (_context = new Android.Content.Context());

        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { _context = this; }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            if (_context is Application app)
                foreach (var c in app.Callbacks.ToArray())
                    call(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Logo { get; set; }
        public string Theme { get; set; }
        public Type ManageSpaceActivity { get; set; }
    }
}
