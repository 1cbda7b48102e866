/*
 * Asks for an access code to unlock the app. The button and the Done key on the text block both
 * copy the typed text into the view model and call Unlock. When the view model raises Unlocked,
 * the activity hides the keyboard, makes itself the workflow's current activity, sets an Ok result
 * and navigates back. After each error the base class handles, a retry count of five or more
 * resets the controller and sends the user to the Welcome page. Pressing back ends the whole
 * process.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using cyriLia.Certificati.Core.ViewModels;
using System.Collections.Generic;

namespace cyriLia.Certificati.Droid
{
    [Activity(Label = "cyriLia Certificati")]
    public class AccessCodeActivity : Activities.ActivityBase<AccessCodeViewModel>, TextView.IOnEditorActionListener
    {
        private TitleValueBlock AccessCodeUnlockText;
        private Button UnlockButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Setting
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetHomeButtonEnabled(false);
            SetContentView(Resource.Layout.AccessCodeView);

            //Recupero componenti della UI e registro eventi
            this.AccessCodeUnlockText = this.FindViewById<TitleValueBlock>(Resource.Id.AccessCodeUnlockText);
            this.UnlockButton = this.FindViewById<Button>(Resource.Id.UnlockButton);
            // The handler is subscribed before either input handler exists, so the first
            // successful Unlock is always caught. SetResult(Ok) runs before NavigateBack, so a
            // caller that started this activity for a result receives Ok.
            ViewModel.Unlocked += delegate
            {
                Window.SetSoftInputMode(SoftInput.StateHidden);
                (ApplicationController.Current.GetService<IApplicationWorkflow>() as AndroidApplicationWorkflow).CurrentActivity = this;
                SetResult(Android.App.Result.Ok);
                ApplicationController.Current.NavigateBack(new Dictionary<string, object>());
            };
            // The button and the Done handler below do the same two steps in the same order;
            // AccessCode must be set before Unlock reads it.
            UnlockButton.Click += delegate
            {
                this.ViewModel.AccessCode = AccessCodeUnlockText.ValueText;
                this.ViewModel.Unlock();
            };
            this.AccessCodeUnlockText.DonePressed += delegate
            {
                this.ViewModel.AccessCode = AccessCodeUnlockText.ValueText;
                this.ViewModel.Unlock();
            };
            // TitleValueBlock forwards focus requests to its inner edit field, so the field gets
            // focus and the keyboard is asked to show.
            this.AccessCodeUnlockText.RequestFocus();
            Window.SetSoftInputMode(SoftInput.StateVisible);
        }

        protected override void OnAfterErrorHandling()
        {
            base.OnAfterErrorHandling();
            // The retry count is checked after every handled error: at 4 the user just gets focus
            // back in the field, at 5 or more the app resets and leaves this screen.
            if (ViewModel.NumberOfRetry>=5)
            {
                ApplicationController.Current.Init();
                this.SetResult(global::Android.App.Result.Canceled);
                this.Finish();
                // The Welcome navigation goes through RunOnUiThread, so it runs on the UI thread
                // whatever thread called the error hook.
                RunOnUiThread(() =>
                {
                    ApplicationController.Current.NavigateTo(Pages.Identifiers.Welcome, null);
                });
            }
            // This runs on both paths, including after the reset branch has finished the activity.
            this.AccessCodeUnlockText.RequestFocus();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            (ApplicationController.Current.GetService<IApplicationWorkflow>() as AndroidApplicationWorkflow).Kill();
            Process.KillProcess(Process.MyPid());
        }
        public bool OnEditorAction(TextView v, ImeAction actionId, Android.Views.KeyEvent e)
        {
            return true;
        }
    }
}
