// Stand-in for ModernHttpClient: only its generated Resource ids, which the app's
// Resource.UpdateIdValues writes, and the namespace that SyncService imports.
namespace ModernHttpClient
{
    public partial class Resource
    {
        public partial class String
        {
            public static int app_name = 0;
            public static int hello = 0;
        }
    }
}
