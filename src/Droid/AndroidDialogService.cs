/*
 * Shows alert dialogs on the UI thread and exposes the user's choice as a Task that completes when
 * a button is tapped. Both methods take the current activity from the workflow service and post
 * the dialog through the dispatcher service.
 */
using System.Threading.Tasks;
using Android.App;

namespace cyriLia.Certificati.Droid
{
	public class AndroidDialogService : IDialogService, IDeviceService
	{
		#region IDialogService implementation

		public Task<MessagingResult> Ask (string title, string message, string button1, string button2)
		{
			AndroidApplicationWorkflow workflow = ApplicationController.Current.GetService<IApplicationWorkflow> () as AndroidApplicationWorkflow;

			// With only a title, that text becomes the message and the title is left blank.
			if (string.IsNullOrEmpty (message)) {
				message = title;
				title = "";
			}

			var tcs = new TaskCompletionSource<MessagingResult> ();
			// The task is returned at once; because the dialog is not cancelable, only a button
			// press completes it.
			ApplicationController.Current.GetService<IDispatcherService> ().Dispatch (
				() => {
					new AlertDialog.Builder (workflow.CurrentActivity)
					.SetTitle (title)
					.SetMessage (message)
					.SetCancelable (false)
					.SetNegativeButton (button1, delegate {
						tcs.TrySetResult (MessagingResult.Button1);
					})
					.SetPositiveButton (button2, delegate {
						tcs.TrySetResult (MessagingResult.Button2);
					})
					.Show ();
				}      
			);

			return tcs.Task;
		}

		public Task<MessagingResult> Inform(string title, string message, string buttonText)
		{
			AndroidApplicationWorkflow workflow = ApplicationController.Current.GetService<IApplicationWorkflow>() as AndroidApplicationWorkflow;

			var tcs = new TaskCompletionSource<MessagingResult>();
			ApplicationController.Current.GetService<IDispatcherService>().Dispatch(
				() => {
					new AlertDialog.Builder(workflow.CurrentActivity)
					.SetTitle(title)
					.SetMessage(message)
					.SetCancelable(false)
					.SetNeutralButton(buttonText, delegate { tcs.TrySetResult(MessagingResult.Button1); })
					.Show();
				}
			);
			return tcs.Task;
		}

		#endregion
	}
}
