/*
 * Lets the user choose an access code by typing it twice. Both the Completa button and Done on the
 * confirmation field copy the two entries into the view model and call Save. The activity is
 * portrait-only and NoHistory, so Android does not keep it on the back stack after it is left, and
 * its back button is disabled. The view model is initialised in OnStart rather than OnCreate.
 * After an error, focus goes to the field the user most likely needs to correct.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.ViewModels;

namespace cyriLia.Certificati.Droid
{
    [Activity(Label = "Imposta Codice di Accesso", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true)]
    public class SetAccessCodeActivity : Activities.ActivityBase<SetAccessCodeViewModel>
    {
        private Button CompletaButton;
        private TitleValueBlock AccessCodeText;
        private TitleValueBlock AccessCodeConfirmText;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SetAccessCodeView);

            //Disabilito il back button per questa activity
            DisableBackButton();

            //Recupero componenti della UI e registro eventi
            this.CompletaButton = this.FindViewById<Button>(Resource.Id.CompletaAccessCodeButton);
            this.AccessCodeText = this.FindViewById<TitleValueBlock>(Resource.Id.SetAccessCodeUnlockText);
            this.AccessCodeConfirmText = this.FindViewById<TitleValueBlock>(Resource.Id.SetAccessCodeUnlockConfirmText);

            // Both fields are read again on every press, so Save always sees the current text and
            // not an earlier attempt.
            this.CompletaButton.Click += delegate (object sender, System.EventArgs e)
            {
                this.ViewModel.AccessCode = this.AccessCodeText.ValueText;
                this.ViewModel.AccessCodeConfirmation = this.AccessCodeConfirmText.ValueText;
                this.ViewModel.Save();
            };
            // Done is handled only on the confirmation field. The first field raises its own
            // DonePressed, but nothing here listens to it.
            this.AccessCodeConfirmText.DonePressed += delegate (object sender, System.EventArgs e)
            {
                this.ViewModel.AccessCode = this.AccessCodeText.ValueText;
                this.ViewModel.AccessCodeConfirmation = this.AccessCodeConfirmText.ValueText;
                this.ViewModel.Save();
            };

            //Disabilito il back button per questa activity
            DisableBackButton();
        }

        protected override void OnAfterErrorHandling()
        {
            base.OnAfterErrorHandling();
            // An empty code after an error sends focus to the first field. Otherwise focus goes to
            // the confirmation, for example after "1234" is confirmed as "1243".
            if (string.IsNullOrEmpty(this.ViewModel.AccessCode))
            {
                this.AccessCodeText.RequestFocus();
                return;
            }
            this.AccessCodeConfirmText.RequestFocus();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Init runs on every start, so returning to this activity runs it again.
            ViewModel.Init();
        }
    }

}
