/*
 * Classifies a failure as a warning or an error and wraps network failures in a user-facing
 * message. It reports the outcome to the monitor service when a practitioner is known and
 * broadcasts it through MessagingCenter. Callers throw the returned exception themselves, as in
 * throw Diagnostics.TraceAndRethrow(ex, monitorInfo).
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Shared
{
	public class Diagnostics
	{
		public static Exception TraceAndRethrow (Exception ex, MonitorInfo monitorInfo = null)
		{
			var exception = ex;
			var status = "error";
			
			if (ex is System.Net.WebException) {
				var webException = ex as WebException;
				
				// Connection and name-resolution failures, and 502, 503, 504 or 408 responses, are
				// downgraded to warnings; any other exception stays an error.
				if (webException.Status == WebExceptionStatus.ConnectFailure ||
					webException.Status == WebExceptionStatus.NameResolutionFailure ||
					webException.Status == WebExceptionStatus.ProxyNameResolutionFailure) {
					status = "warning";
				}
				
				var response = webException.Response as HttpWebResponse;
				if (response != null)
					if (response.StatusCode == HttpStatusCode.BadGateway ||
						response.StatusCode == HttpStatusCode.ServiceUnavailable ||
						response.StatusCode == HttpStatusCode.GatewayTimeout ||
						response.StatusCode == HttpStatusCode.RequestTimeout)
						status = "warning";
				
				// A protocol error gets a message suggesting the access credentials be reset,
				// without the inner detail; other web failures append the WebException message.
				if (webException.Status == WebExceptionStatus.ProtocolError)
					exception = new Exception ("Si è verificato un problema nella comunicazione con cyriLia. Riprovare più tardi. Se il problema persiste, provare a reimpostare le credenziali di accesso.", webException);
				else
					exception = new Exception (
						"Si è verificato un problema nella comunicazione con cyriLia. Riprovare più tardi. Dettagli: " + webException.Message, ex);
			}
			
			// Monitoring needs a practitioner; its own failures are swallowed so they never
			// replace the exception being reported.
			if (monitorInfo != null && monitorInfo.Practitioner != null) {
				try {
					monitorInfo.Finish = DateTime.Now;
					monitorInfo.ErrorMessage = exception.ToString ();
					monitorInfo.Status = status;
					MonitorClient.SendAsync (monitorInfo);
				} catch (Exception) {
					//swallow this exception
				}
			}
			
			// Both branches send the original exception's details, not the wrapped exception that
			// is returned.
			if (status == "error") {
				MessagingCenter.Send<object, Exception>(Context.Current, Messages.ExceptionOccurred, ex);
			} else if (status == "warning") {
				var reportEvent = new ReportingCenter.ReportEvent ();
				reportEvent.Identifier = "Warning";
				reportEvent.Properties.Add ("Message", ex.Message);
				reportEvent.Properties.Add ("StackTrace", ex.StackTrace);
				MessagingCenter.Send<object, ReportingCenter.ReportEvent>(Context.Current, Messages.EventOccurred, reportEvent);
			}
			
			return exception;
		}
	}
}
