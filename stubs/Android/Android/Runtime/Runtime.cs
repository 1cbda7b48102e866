// Stand-in for Mono.Android's Android.Runtime: the handle-ownership flag of the binding constructors
// and ResourceIdManager, which has the app's Resource class hand its ids to the libraries.
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public static class ResourceIdManager
    {
        static bool _done;

        /// <summary>Calls the app's Resource.UpdateIdValues once (it copies ids into the libraries' Resource classes).</summary>
        public static void UpdateIdValues()
        {
            if (_done)
                return;
            var type = Android.Content.Res.ResourceTable.AppResourceType;
            if (type == null)
                return;
            _done = true;
            type.GetMethod("UpdateIdValues")?.Invoke(null, null);
        }
    }
}
