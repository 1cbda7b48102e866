/*
 * Shows the usage conditions as HTML in a WebView, with accept and deny buttons that call the view
 * model's Accept and Deny. The back button is disabled. An observer on UsageRightText reloads the
 * WebView whenever the view model changes that text. The callback listener from the navigation
 * arguments is given to the view model before Init runs.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using cyriLia.Certificati.Core.ViewModels;

namespace cyriLia.Certificati.Droid
{
    [Activity(Label = "Condizioni d'Uso")]
    public class UsageRightsActivity : Activities.ActivityBase<UsageRightsViewModel>
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.UsageRightsView);
            //Disabilito il back button per questa activity
            DisableBackButton();
            var acceptButton = this.FindViewById<Button>(Resource.Id.UsageRightsAcceptButton);
            var noAcceptButton = this.FindViewById<Button>(Resource.Id.UsageRightsDenyButton);
            var UsageRightsWebView = this.FindViewById<WebView>(Resource.Id.UsageRightsWebView);
            UsageRightsWebView.Settings.DefaultTextEncodingName = "UTF-8";

            acceptButton.Click += delegate
            {
                ViewModel.Accept();
            };
            noAcceptButton.Click += delegate
            {
                ViewModel.Deny();
            };
            // The observer is registered before Init, so text set while Init runs is also shown.
            RegisterObserver(
                vm => vm.UsageRightText,
            (
                () =>
                {
                    // The base URL is null, and the encoding is given so non-ASCII characters in
                    // the HTML display correctly.
                    UsageRightsWebView.LoadDataWithBaseURL(null, ViewModel.UsageRightText, "text/html", "utf-8", null);
                })
            );
            // The callback is assigned before Init, so it is already set when Init runs.
            ViewModel.Callback = this.GetNavigationArgument<ICallbackListener<bool?>>(Pages.Arguments.CallbackListener);
            this.ViewModel.Init();
        }
    }
}
