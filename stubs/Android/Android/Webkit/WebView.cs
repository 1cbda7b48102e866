// Stand-in for Mono.Android's Android.Webkit.WebView: it keeps the page it is given (the device shows its text).
namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public string DefaultTextEncodingName { get; set; }
    }

    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }
        public WebView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        internal string Data { get; private set; }

        public void LoadData(string data, string mimeType, string encoding) => Data = data;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Data = data;
    }
}
