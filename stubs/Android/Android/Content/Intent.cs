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
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        internal readonly Dictionary<string, object> ExtrasMap = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        /// <summary>The activity class this intent starts; null for an action served by another app.</summary>
        internal Type Component { get; set; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent PutExtra(string name, string value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, int value) { ExtrasMap[name] = value; return this; }

        public string GetStringExtra(string name) => ExtrasMap.TryGetValue(name, out var v) ? v as string : null;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _value;
        Uri(string value) { _value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static string Encode(string s) => System.Uri.EscapeDataString(s ?? "");
        public override string ToString() => _value;
    }
}
