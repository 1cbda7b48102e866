/*
 * Shows the outcome of a sent certificate and offers forwarding by mail or SMS. OnCreate loads the
 * navigation arguments into the view model and sets ProtocolId last. Its change handler then picks
 * the label text, based on the app mode and whether the cloud send succeeded.
 */
using System;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using Android.Content.PM;

namespace cyriLia.Certificati.Droid.Activities
{
	[Activity (Label = "Certificato Inviato", ScreenOrientation = ScreenOrientation.Portrait)]
	public class SendMEFActivity : ActivityBase<SendMEFViewModel>
	{
		TextView ProtocolLabel;
		Button SendMailButton;
		Button SendSMSButton;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.SendMEFView);

			ProtocolLabel = FindViewById<TextView> (Resource.Id.ProtocolLabel);			
			SendMailButton = FindViewById<Button> (Resource.Id.SendMailButton);			
			SendSMSButton = FindViewById<Button> (Resource.Id.SendSMSButton);

			RegisterObserver (vm => vm.ProtocolId, ViewModel_ProtocolIdChanged);

			ViewModel.SentCloud = GetNavigationArgument<bool> (Pages.Arguments.SentCloud);
			ViewModel.Patient = GetNavigationArgument<Patient> (Pages.Arguments.Patient);
			ViewModel.SicknessNote = GetNavigationArgument<SicknessNoteRete> (Pages.Arguments.SicknessNote);
			ViewModel.ReleaseDate = GetNavigationArgument<DateTime> (Pages.Arguments.ReleaseDate);

			// Assigned after the observer is registered and after SentCloud, because
			// ViewModel_ProtocolIdChanged reads SentCloud.
			ViewModel.ProtocolId = GetNavigationArgument<string> (Pages.Arguments.ProtocolId);

			SendMailButton.Click += View_SendMailClick;
			SendSMSButton.Click += View_SendSMS;
		}

		/// <summary>
		/// The label starts as the protocol description. In SingleCall mode a fixed success text
		/// replaces it. In any other mode, a longer message replaces it only when SentCloud is
		/// false.
		/// </summary>
		void ViewModel_ProtocolIdChanged ()
		{
			ProtocolLabel.Text = ViewModel.ProtocolDescription;

			if (cyriLia.Certificati.Core.Context.Current.AppMode == AppMode.SingleCall) {
				ProtocolLabel.Text = "Il certificato è stato inviato con successo al SAC.";
			} else {
				if (!ViewModel.SentCloud) {
					ProtocolLabel.Text = "Il certificato è stato inviato con successo al SAC. Al momento non è stato possibile inviarlo a cyriLia. Sarà effettuato un nuovo tentativo al prossimo avvio.";
				}
			}
		}

		void View_SendMailClick (object sender, EventArgs e)
		{
			ViewModel.SendMail ();
		}

		void View_SendSMS (object sender, EventArgs e)
		{
			ViewModel.SendSMS ();
		}
	}
}
