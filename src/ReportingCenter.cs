/*
 * Turns application messages into App Center telemetry. Init subscribes handlers on
 * MessagingCenter for exceptions, sign-ins, anonymous use and generic events. Each handler starts
 * App Center if needed and tracks the data. Event names get the host prefix read from settings.
 * Every handler catches its own exceptions and writes them to the console, so a reporting failure
 * never reaches the code that sent the message.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace cyriLia.Certificati
{
    public class ReportingCenter
    {
        /// <summary>
        /// A named analytics event that callers publish with Messages.EventOccurred. Properties
        /// starts empty, so callers can add entries without creating the dictionary first.
        /// </summary>
        public class ReportEvent
        {
            public ReportEvent()
            {
                Properties = new Dictionary<string, string>();
            }

            public string Identifier { get; set; }
            public IDictionary<string, string> Properties { get; set; }
        }

        public static bool IsInitialized { get; set; }

        /// <summary>
        /// Starts App Center with Analytics and Crashes only when IsInitialized is false; every
        /// handler calls it before tracking.
        /// </summary>
        private static void EnsureIsInitialized(Context context)
        {
            if (!IsInitialized)
                AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
        }

        /// <summary>
        /// With hostname "rete.example" this gives "[rete] UserLogged"; with no hostname it gives
        /// "[] UserLogged".
        /// </summary>
        private static string GetDescription(string description)
        {
            return "[" + GetPrefix() + "] " + description;
        }

        private static string GetPrefix()
        {
            var hostname = ApplicationController.Current.Settings.Get(Constants.Settings.HostName);
            if (string.IsNullOrEmpty(hostname))
                return "";
            // Replace removes every ".example" in the string, not only a trailing one.
            return hostname.Replace(".example", "");
        }


        /// <summary>
        /// All handlers are registered with ApplicationController.Current as the subscriber, so
        /// Init must run after that controller exists.
        /// </summary>
        public static void Init(Context context)
        {
            // Exception Occurred.
            Core.MessagingCenter.Subscribe(ApplicationController.Current, Messages.ExceptionOccurred, (object sender, Exception exception) => {
                try
                {
                    EnsureIsInitialized(context);
                    // Each direct inner exception is tracked separately, and Handle returns true
                    // for all of them, so nothing is rethrown. A nested AggregateException is
                    // tracked as one error.
                    if (exception is AggregateException)
                        (exception as AggregateException).Handle((iex) => { Crashes.TrackError(iex); return true; });
                    else
                        Crashes.TrackError(exception);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });

            // User Logged.
            Core.MessagingCenter.Subscribe(ApplicationController.Current, Messages.UserAuthenticated, (object sender, Core.Model.Practitioner practitioner) => {
                // A null practitioner produces no event.
                if (practitioner == null) 
                    return;

                try
                {
                    EnsureIsInitialized(context);
                    var mail = !string.IsNullOrEmpty(practitioner.Email) ? practitioner.Email : String.Format("{0}.{1}@mail.example", practitioner.Name.Replace(" ", "").ToLower(), practitioner.Surname.Replace(" ", "").ToLower());
                    var data = new Dictionary<string, string> {
                        { "FirstName", practitioner.Name },
                        { "LastName", practitioner.Surname },
                        { "Address", practitioner.OfficeAddress },
                        { "Email", mail },
                        { "CreatedAt", practitioner.LastPublishedDate.ToString() },
                        { "Account-Id", practitioner.AccountId },
                        { "Subject-Id", practitioner.Id },
                        { "Host", GetPrefix() }
                    };
                    Analytics.TrackEvent(GetDescription("UserLogged"), data);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });

            // Anonymous Logged.
            Core.MessagingCenter.Subscribe(ApplicationController.Current, Messages.UserAnonymous, (object sender) => {
                try
                {
                    EnsureIsInitialized(context);
                    var data = new Dictionary<string, string> {
                        { "Host", GetPrefix() }
                    };
                    Analytics.TrackEvent(GetDescription("AnonymousUserLogged"), data);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });

            // Process Started.
            Core.MessagingCenter.Subscribe(ApplicationController.Current, Messages.LongRunningProcessStarted, (object sender, string identifier) => {
            });

            // Process Stopped.
            Core.MessagingCenter.Subscribe(ApplicationController.Current, Messages.LongRunningProcessStopped, (object sender, string identifier) => {
            });

            // Event Occurred.
            Core.MessagingCenter.Subscribe(ApplicationController.Current, Messages.EventOccurred, (object sender, ReportEvent e) => {
                try
                {
                    EnsureIsInitialized(context);
                    // The identifier is prefixed with the host and the properties are sent
                    // unchanged; a null event throws and is only logged.
                    Analytics.TrackEvent(GetDescription(e.Identifier), e.Properties);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });
        }
    }
}
