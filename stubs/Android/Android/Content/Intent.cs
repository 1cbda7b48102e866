// Stand-in for Mono.Android's Android.Content.Intent and Android.Net.Uri: what to start (an activity
// class of the app, or an action for another app), its data and its extras.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly Dictionary<string, object> ExtrasMap = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        /// <summary>The activity class this intent starts; null for an action served by another app.</summary>
        internal Type Component { get; set; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, string[] value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, int value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, Intent value) { ExtrasMap[name] = value; return this; }

        public string GetStringExtra(string name) => ExtrasMap.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => ExtrasMap.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => ExtrasMap.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public bool HasExtra(string name) => ExtrasMap.ContainsKey(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    [Flags]
    public enum ActivityFlags { NewTask = 268435456, ClearTop = 67108864, SingleTop = 536870912, NoHistory = 1073741824, ClearTask = 32768 }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _value;
        Uri(string value) { _value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        public static string Encode(string s) => System.Uri.EscapeDataString(s ?? "");
        public string Scheme => _value.Contains(':') ? _value.Substring(0, _value.IndexOf(':')) : null;
        public override string ToString() => _value;
    }
}
