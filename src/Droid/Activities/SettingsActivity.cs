/*
 * Edits app settings: the server host, the MEF username, password and PIN, and two toggles for
 * clearing the account and the database. It also shows an info dialog about the app and device.
 * Observers mirror view model properties into the widgets before Init runs. Sections are hidden
 * when the caller's package name lacks "cyriLia" or when no MEF or cloud account exists. The
 * accept action copies the widgets back and saves, telling Save whether it runs standalone and
 * whether the MEF section was visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;

using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.ViewModels;

using Android.Content.PM;
using Android.Graphics;

using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid.Activities
{
	[Activity (Label = "Impostazioni", ScreenOrientation = ScreenOrientation.Portrait)]
	public class SettingsActivity : ActivityBase<SettingsViewModel>
	{
		ToggleButton SettingsAccountEsciToggle;
		ToggleButton SettingsDatabaseAzzeraToggle;

		TextView SettingsServerText;
		TextView SettingsUsernameText;
		TextView SettingsPasswordText;
		TextView SettingsPincodeText;
		TextView SettingsAccountNameText;

		Button InfoButton;

		LinearLayout ServerTitle;
		LinearLayout ServerBox;

		LinearLayout MEFCredentialsTitle;
		LinearLayout MEFCredentialsBox;

		LinearLayout SettingsAccountTitle;
		LinearLayout SettingsAccountBox;

		/// <summary>
		/// Set in OnCreate when the calling package name lacks "cyriLia", and passed to Save.
		/// </summary>
		bool isStandalone;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.SettingsView);

			SettingsAccountEsciToggle = FindViewById<ToggleButton> (Resource.Id.SettingsAccountEsciToggle);
			SettingsDatabaseAzzeraToggle = FindViewById<ToggleButton> (Resource.Id.SettingsDatabaseAzzeraToggle);

			SettingsServerText = FindViewById<TextView> (Resource.Id.SettingsServerText);
			SettingsUsernameText = FindViewById<TextView> (Resource.Id.SettingsUsernameText);
			SettingsPasswordText = FindViewById<TextView> (Resource.Id.SettingsPasswordText);
			SettingsPincodeText = FindViewById<TextView> (Resource.Id.SettingsPincodeText);

			SettingsAccountNameText = FindViewById<TextView> (Resource.Id.SettingsAccountNameText);

			ServerTitle = FindViewById<LinearLayout> (Resource.Id.ServerTitle);
			ServerBox = FindViewById<LinearLayout> (Resource.Id.ServerBox);
			MEFCredentialsTitle = FindViewById<LinearLayout> (Resource.Id.MEFCredentialsTitle);
			MEFCredentialsBox = FindViewById<LinearLayout> (Resource.Id.MEFCredentialsBox); 
			SettingsAccountTitle = FindViewById<LinearLayout> (Resource.Id.SettingsAccountTitle);
			SettingsAccountBox = FindViewById<LinearLayout> (Resource.Id.SettingsAccountBox);

			InfoButton = FindViewById<Button> (Resource.Id.InfoButton);

			// Registered ahead of ViewModel.Init, so the handlers exist before Init runs. The two
			// toggle handlers read Value from the nullable clean flags.
			RegisterObserver (vm => vm.MustCleanAccount, () => SettingsAccountEsciToggle.Checked = ViewModel.MustCleanAccount.Value);
			RegisterObserver (vm => vm.MustCleanDatabase, () => SettingsDatabaseAzzeraToggle.Checked = ViewModel.MustCleanDatabase.Value);

			RegisterObserver (vm => vm.ServerHost, () => SettingsServerText.Text = ViewModel.ServerHost);
			RegisterObserver (vm => vm.MEFUsername, () => SettingsUsernameText.Text = ViewModel.MEFUsername);
			RegisterObserver (vm => vm.MEFPassword, () => SettingsPasswordText.Text = ViewModel.MEFPassword);
			RegisterObserver (vm => vm.MEFPincode, () => SettingsPincodeText.Text = ViewModel.MEFPincode);

			RegisterObserver (vm => vm.CloudName, () => SettingsAccountNameText.Text = ViewModel.CloudName);

			ViewModel.Init ();

			// Gives initial focus to the toggle rather than to one of the text fields.
			SettingsAccountEsciToggle.Focusable = true;
			SettingsAccountEsciToggle.FocusableInTouchMode = true;
			SettingsAccountEsciToggle.RequestFocus ();

			// A caller outside the cyriLia package hides the server, MEF and account sections. The
			// checks below can also hide the MEF or account sections on their own.
			if (!CallingPackage.Contains("cyriLia"))
			{
				isStandalone = true;
				ServerTitle.Visibility = ViewStates.Gone;
				ServerBox.Visibility = ViewStates.Gone;
				MEFCredentialsTitle.Visibility = ViewStates.Gone;
				MEFCredentialsBox.Visibility = ViewStates.Gone;
				SettingsAccountTitle.Visibility = ViewStates.Gone;
				SettingsAccountBox.Visibility = ViewStates.Gone;
			}

			// The MEF section stays visible only when a MEF account exists and the caller is
			// inside cyriLia. That visibility is later passed to Save as its second argument.
			if (cyriLia.Certificati.Core.Context.Current.AccountFor(Constants.Slave.Account.MEFServiceName) == null) {
				MEFCredentialsTitle.Visibility = ViewStates.Gone;
				MEFCredentialsBox.Visibility = ViewStates.Gone;
			}

			if (cyriLia.Certificati.Core.Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName) == null) {
				SettingsAccountTitle.Visibility = ViewStates.Gone;
				SettingsAccountBox.Visibility = ViewStates.Gone;
			}

			InfoButton.Click += (sender, e) =>
			{
				ShowDialog(0);
			};

		}

		/// <summary>
		/// Only id 0 builds the info dialog, and only when the base class returns none and DeviceId
		/// is non-empty. Otherwise the base result is returned, which may be null. The OK button
		/// does nothing beyond closing the dialog.
		/// </summary>
		protected override Dialog OnCreateDialog(int id, Bundle bundle)
		{
			Dialog dialog = base.OnCreateDialog(id);

			if (dialog == null && id == 0 && !string.IsNullOrEmpty(ViewModel.DeviceId))
			{
				var sb = new StringBuilder();
				sb.AppendLine("Versione: " + ViewModel.AppVersion);
				sb.AppendLine("Archivio: " + ViewModel.ArchiveId);
				sb.AppendLine("Dispositivo: " + ViewModel.DeviceName);
				sb.AppendLine("Id: " + ViewModel.DeviceId);

				var builder = GetDialogBuilder("cyriLia Certificati");
				builder.SetMessage(sb.ToString());
				builder.SetPositiveButton("OK", (s, args) =>
				{
				});
				dialog = builder.Create();
			}

			return dialog;
		}

		/// <summary>
		/// Accept saves and consumes the event; every other item goes to the base class.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_accept)
			{
				OnSettingsCompleted();
			}
			else
			{
				return base.OnOptionsItemSelected(item);
			}

			return true;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_settings_actions, menu);

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Going back passes an empty argument dictionary to GoBack and saves nothing.
		/// </summary>
		protected override void OnBack()
		{
			ViewModel.GoBack(new Dictionary<string, object>());
		}

		/// <summary>
		/// Declared async void, so the menu handler does not wait for Save and returns true right
		/// away.
		/// </summary>
		async void OnSettingsCompleted()
		{
			SyncronizeToModel();

			await ViewModel.Save(isStandalone, MEFCredentialsBox.Visibility == ViewStates.Visible);
		}

		/// <summary>
		/// Copies the toggles and text fields into the view model. An exception is sent as an
		/// ExceptionOccurred message instead of being thrown. Assignments made before it are kept,
		/// and OnSettingsCompleted still goes on to Save.
		/// </summary>
		void SyncronizeToModel()
		{
			try
			{
				ViewModel.MustCleanAccount = SettingsAccountEsciToggle.Checked;
				ViewModel.MustCleanDatabase = SettingsDatabaseAzzeraToggle.Checked;

				ViewModel.ServerHost = SettingsServerText.Text;
				ViewModel.MEFUsername = SettingsUsernameText.Text;
				ViewModel.MEFPassword = SettingsPasswordText.Text;
				ViewModel.MEFPincode = SettingsPincodeText.Text;
			}
			catch (System.Exception ex)
			{
				MessagingCenter.Send<object, System.Exception>(this, Messages.ExceptionOccurred, ex);
			}
		}
	}
}
