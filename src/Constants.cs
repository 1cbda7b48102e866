/*
 * Central string constants: date formats, the cloud service's base address and its relative
 * resource paths, OAuth endpoint URLs, callback and account names, and keys for stored settings.
 * BaseAddress is the only derived state. It is built lazily from BaseAddressFormat and
 * DefaultHost, and the OAuth endpoints are rebuilt from it on every read, so setting it redirects
 * all of them at once.
 */
using System;

namespace cyriLia.Certificati
{
    public static class Constants
    {
        /// <summary>
        /// K appends the zone: an offset for local times, Z for UTC, and nothing for unspecified
        /// kinds.
        /// </summary>
        public static string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssK";
        public static string DisplayDateTimeFormat = "dd/MM/yyyy";
        public static string MessageDateTimeFormat = "dd/MM/yyyy HH:mm:ss";

        public static class Master
        {
            private static string _baseAddress;
            public static string BaseAddress { get { return _baseAddress ?? (_baseAddress = String.Format(BaseAddressFormat, DefaultHost)); } set { _baseAddress = value; } }
            public static string BaseAddressFormat = "https://{0}/";
            public static string DefaultHost = "rete.example";
            /// <summary>
            /// Paths have no leading slash and are meant to follow BaseAddress, which by default
            /// ends with one.
            /// </summary>
            public static class Addresses
            {
                public static string Patients = "patientregistry/patient";
                public static string Secrets = "secrets";
                public static string PatientExemption = "clinicalrecords/patientexemption";
                public static string IdentifyPractitioner = "authentication/identify";
            }
            public static class OAuth
            {
                public static class Endpoints
                {
                    public static string RequestToken { get { return Constants.Master.BaseAddress + "oauth/request_token"; } }
                    public static string Authorize { get { return Constants.Master.BaseAddress + "oauth/authorize"; } }
                    public static string AccessToken { get { return Constants.Master.BaseAddress + "oauth/access_token"; } }
                    public static string Logout { get { return Constants.Master.BaseAddress + "oauth/logout"; } }
                }
            }
        }

        public static class Slave
        {
            public static string CallbackAddress = "drc://certificati/success";
            public static class OAuth
            {
                public static string ConsumerKey = "YOUR_CONSUMER_KEY";
                public static string ConsumerSecret = "YOUR_CONSUMER_SECRET";
            }
            public static class Account
            {
                public static string CloudServiceName = "cyriLia";
                public static string MEFServiceName = "MEF";
            }
        }

        /// <summary>
        /// Keys into the application's settings store, not values; ReportingCenter reads HostName
        /// through Settings.Get.
        /// </summary>
        public static class Settings
        {
            public static string HostName = "hostname";
            public static string NotLogged = "notlogged";
            public static string DeleteDB = "delete_db";
            public static string MEFUsername = "mef_username";
            public static string MEFPassword = "mef_password";
            public static string MEFPincode = "mef_pincode";
            public static string MEFCodiceAsl = "mef_codiceAsl";
            public static string MEFCodiceRegione = "mef_codiceRegione";
            public static string UsageRights = "usageRights";
        }

    }
}
