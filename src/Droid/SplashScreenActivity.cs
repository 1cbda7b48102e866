/*
 * Launcher activity shown at startup. It initialises reporting and broadcasts the current
 * practitioner as UserAuthenticated. After one second it navigates to the root page the controller
 * picks. NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.OS;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SplashScreen);
            ReportingCenter.Init(this.ApplicationContext);
            MessagingCenter.Send<object, Practitioner>(ApplicationController.Current, Messages.UserAuthenticated, cyriLia.Certificati.Core.Context.Current.GetCurrentPractitioner());
            // The 1000 ms delay keeps the splash visible; the navigation itself goes through the
            // dispatcher service.
            new Handler().PostDelayed(() =>
            {
                ApplicationController.Current.GetService<IDispatcherService>().Dispatch(() =>
                {
                    ApplicationController.Current.NavigateTo(ApplicationController.Current.GetRootPageIdentifier(), null);
                });
            }, 1000);
        }
    }



}
