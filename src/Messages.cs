/*
 * Message keys published through MessagingCenter. ReportingCenter turns exceptions, sign-ins and
 * events into reports, and it receives the process start and stop messages without acting on them.
 */
namespace cyriLia.Certificati
{
    public static class Messages
    {
        public static readonly string ExceptionOccurred = "Exception.Occurred";

        public static readonly string UserAuthenticated = "User.Authenticated";

        public static readonly string UserAnonymous = "User.Anonymous";

        public static readonly string LongRunningProcessStarted = "LongRunningProcess.Started";

        public static readonly string LongRunningProcessStopped = "LongRunningProcess.Stopped";

        public static readonly string EventOccurred = "Event.Occurred";
    }
}
