// Stand-in for Mono.Android's Android.App.Application: the process-wide application context.
namespace Android.App
{
    public class Application : Android.Content.Context
    {
        static Android.Content.Context _context;

        /// <summary>The application context; the running Application once the device created it.</summary>
        public static Android.Content.Context Context => _context ?? (_context = new Android.Content.Context());

        public Application() { _context = this; }
    }
}
