/*
 * Configures app-wide startup: it loads the SQLite native engine, starts App Center crash and
 * analytics reporting, then hands one shared workflow object and the Android service
 * implementations to ApplicationController before initialising it. A subscription to the token
 * revocation message sets the delete-database flag, re-runs Init and sets the not-logged flag.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Xamarin.Auth;

namespace cyriLia.Certificati.Droid
{
    
    [Application(Debuggable = false, Logo = "@drawable/cloud_icon_v2", Icon = "@drawable/cloud_icon_v2", Label = "Certificati", Theme = "@style/CustomActionBarTheme", ManageSpaceActivity = typeof(Activities.SettingsActivity))]
    public class cyriLiaApplication : Application
    {
        /// <summary>
        /// One static instance serves both as Android activity lifecycle callbacks and as the
        /// controller's workflow.
        /// </summary>
        public static AndroidApplicationWorkflow workflow = new AndroidApplicationWorkflow();

        public cyriLiaApplication(IntPtr ptr, Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        public override void OnCreate()
        {

            base.OnCreate();

            // Loads the SQLite native provider before any SQLite-net use.
            SQLitePCL.Batteries_V2.Init();

            Microsoft.AppCenter.AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
                   typeof(Microsoft.AppCenter.Analytics.Analytics),
                   typeof(Microsoft.AppCenter.Crashes.Crashes));

            this.RegisterActivityLifecycleCallbacks(workflow);

            ApplicationController.Current.RegisterWorkflow(workflow);

            ApplicationController.Current.RegisterServices(
                new AndroidApplicationSettings(),
                new AndroidDeviceInfo(),
                new AndroidSecurityService(),
                new AndroidDialogService(),
                new AndroidDispatcherService());

            // Captured by the handler below, so repeated revocation messages in this process act
            // only once.
            bool alreadyInit = false;
            Core.MessagingCenter.Subscribe<Core.Client.NvcClient>(this, Core.Client.NvcClient.AccessTokenRevokedMessage, (client) =>
            {
                if (!alreadyInit)
                {
                    alreadyInit = true;
                    // DeleteDB is set before Init runs again, and NotLogged only after it.
                    ApplicationController.Current.Settings.Set(Constants.Settings.DeleteDB, "1");
                    ApplicationController.Current.Init();
                    ApplicationController.Current.Settings.Set(Constants.Settings.NotLogged, "1");
                }

            });



            // Runs only after the workflow and services are registered.
            ApplicationController.Current.Init();
        }

    }
}
