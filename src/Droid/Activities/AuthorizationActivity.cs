/*
 * Login screen that collects username, password and PIN, plus an ASL choice in the ULSS box in
 * single-call mode, and hands them to the view model's Save. Model changes flow back to the text
 * blocks through registered observers. The complete button and the PIN field's Done action both
 * copy the three fields into the model before saving. Validation failures are shown through the
 * base class's error dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Core;
namespace cyriLia.Certificati.Droid.Activities
{
    [Android.App.Activity(Label = "cyriLia Certificati", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AuthorizationActivity : ActivityBase<AuthorizationViewModel>
    {
        TitleValueBlock UsernameBlock;
        TitleValueBlock PasswordBlock;
        TitleValueBlock PincodeBlock;
        LinearLayout ULSSBox;
        LinearDetailBlock ULSSBlock;
        Button CompleteButton;

        protected override void OnCreate(Bundle bundle)
        {
            // base.OnCreate must come first because it requests the action-bar feature, which has
            // to happen before SetContentView.
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.AuthorizationView);

            UsernameBlock = FindViewById<TitleValueBlock>(Resource.Id.AuthorizationUsernameBlock);
            PasswordBlock = FindViewById<TitleValueBlock>(Resource.Id.AuthorizationPasswordBlock);
            PincodeBlock = FindViewById<TitleValueBlock>(Resource.Id.AuthorizationPincodeBlock);
            CompleteButton = FindViewById<Button>(Resource.Id.AuthorizationCompleteButton);
            ULSSBox = FindViewById<LinearLayout>(Resource.Id.ULSSBox);
            ULSSBlock = FindViewById<LinearDetailBlock>(Resource.Id.ULSSBlock);

            // Model-to-view bindings; each runs only when its property raises PropertyChanged.
            RegisterObserver(vm => vm.Username, () => UsernameBlock.ValueText = ViewModel.Username);
            RegisterObserver(vm => vm.Password, () => PasswordBlock.ValueText = ViewModel.Password);
            RegisterObserver(vm => vm.Pincode, () => PincodeBlock.ValueText = ViewModel.Pincode);
            RegisterObserver(vm => vm.IsValidationFailed, () =>
            {
                if (ViewModel.IsValidationFailed)
                {
                    // The error dialog reads ErrorMessage, so the validation text is copied there
                    // before showing it.
                    ViewModel.ErrorMessage = ViewModel.ValidationMessage;
                    // Goes through the managed OnCreateDialog path of the base class, not
                    // ShowCustomDialog.
                    this.ShowDialog(ShowError);
                }
            });
            RegisterObserver(vm => vm.Asl, () => ULSSBlock.ValueText = ViewModel.Asl.DescrizioneAsl);

            CompleteButton.Click += (object sender, EventArgs e) =>
            {
                // The current text is copied into the model just before Save, even if no change
                // was pushed earlier.
                ViewModel.Username = UsernameBlock.ValueText;
                ViewModel.Password = PasswordBlock.ValueText;
                ViewModel.Pincode = PincodeBlock.ValueText;
                ViewModel.Save();
            };

            // The Done action on the PIN field submits the same way as the button.
            PincodeBlock.DonePressed += (object sender, EventArgs e) =>
            {
                ViewModel.Username = UsernameBlock.ValueText;
                ViewModel.Password = PasswordBlock.ValueText;
                ViewModel.Pincode = PincodeBlock.ValueText;
                ViewModel.Save();
            };

            ULSSBlock.ItemClick += (object sender, EventArgs e) => { ViewModel.SelectRegionAndAsl(); };

            Window.SetSoftInputMode(SoftInput.StateVisible);

            // Single-call mode shows the ASL box and relabels the button; every other mode hides
            // the box and removes the action-bar back button.
            if (Core.Context.Current.AppMode == AppMode.SingleCall)
            {
                ULSSBox.Visibility = ViewStates.Visible;
                CompleteButton.Text = "COMPONI IL CERTIFICATO INPS";
            } else
            {
                ULSSBox.Visibility = ViewStates.Gone;
                DisableBackButton();
            }

            // Init runs last, after every observer is registered, so values it sets reach the
            // views.
            ViewModel.Init();
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The settings item is consumed by returning true; other items fall through to the
            // base, which handles the home button.
            if (item.ItemId == Resource.Id.action_settings)
            {
                ApplicationController.Current.NavigateTo(Pages.Identifiers.Settings, null);
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }
    }
}
