/*
 * Start page for activation. The Activate button and the usage-rights answer both start the view
 * model's activation, which shows the authenticator UI as an activity. The page also implements
 * ICustomUrlHandler by opening URLs in another app.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.ViewModels;

namespace cyriLia.Certificati.Droid.Activities
{
    [Activity(Label = "cyriLia Certificati", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WelcomeActivity : ActivityBase<WelcomeViewModel>, ICustomUrlHandler
    {
        TextView LoadingLabel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.WelcomeView);
            // Back is disabled because this page is where the app restarts, after Kill in the
            // workflow.
            DisableBackButton();

            LoadingLabel = FindViewById<TextView>(Resource.Id.LoadingLabel);
            FindViewById<Button>(Resource.Id.AttivaButton).Click += delegate { StartActivation(); };
            FindViewById<TextView>(Resource.Id.welcome_footer).Click += delegate { ViewModel.GoToInfoPage(this); };

            // Loading text shown during activation follows StateDescription.
            RegisterObserver(vm => vm.StateDescription, () => LoadingLabel.Text = ViewModel.StateDescription);
            // Condizioni d'uso accettate: riparte l'attivazione
            RegisterObserver(vm => vm.ReturnValue, () =>
            {
                // Only an explicit true restarts activation; false and null leave the page as it
                // is.
                if (ViewModel.ReturnValue == true)
                    StartActivation();
            });

            // Called after the observers are registered, so changes made by Init reach the label.
            ViewModel.Init();
        }

        void StartActivation()
        {
            // The view model supplies the authenticator, and the page turns it into an activity
            // with GetUI.
            ViewModel.StartActivation(authenticator => StartActivity(authenticator.GetUI(this)));
        }

        public void OpenUrl(Uri url, string title)
        {
            // The URL is rebuilt as an Android Uri and opened with ACTION_VIEW, so another app
            // handles it.
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url.ToString())));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_activity_actions, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Settings opens from here as well, before the account is activated.
            if (item.ItemId == Resource.Id.action_settings)
            {
                ApplicationController.Current.NavigateTo(Pages.Identifiers.Settings, null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
