// Stand-in for Microsoft.AppCenter (with Analytics and Crashes): an analytics service that is not
// rebuilt here. Each event or error is written as one line on the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            Console.WriteLine("[AppCenter] start " + string.Join(", ", services.Select(s => s.Name)));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Console.WriteLine("[AppCenter] event " + name + (properties == null ? "" : " " + string.Join("; ", properties.Select(p => p.Key + "=" + p.Value))));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Console.WriteLine("[AppCenter] error " + exception.GetType().Name + ": " + exception.Message);
    }
}
