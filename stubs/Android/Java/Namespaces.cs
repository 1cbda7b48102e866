// Stand-in for Mono.Android's Java.* bindings: Java.IO.File (a path) and the namespaces the app imports.
namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
    }
}
namespace Java.Lang { internal static class NamespaceMarker { } }
namespace Java.Net { internal static class NamespaceMarker { } }
namespace Android.Views { internal static class NamespaceMarker { } }
namespace Android.Widget { internal static class NamespaceMarker { } }
