/*
 * Posts actions to the Android main thread; Dispatch returns without waiting for them.
 */
using System;
using Android.OS;


namespace cyriLia.Certificati.Droid
{
	public class AndroidDispatcherService : IDispatcherService, IDeviceService
	{
		public void Dispatch (Action action)
		{
			using (var h = new Handler (Looper.MainLooper)) {
				h.Post (action);
			}
		}
	}
}
