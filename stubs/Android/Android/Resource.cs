// Stand-in for Mono.Android's Android.Resource: the framework's own resource ids the app names.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            // android:id/search_src_text, the query field inside a SearchView (found by GetIdentifier).
            internal const int SearchSrcText = 16909068;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
        }

        public sealed class Style
        {
            public const int TextAppearanceMedium = 16973892;
        }
    }
}
