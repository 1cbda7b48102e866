/*
 * Groups four delegates for item type T: one builds RetrieveParameters, one converts an XElement
 * to T, one receives each step's items, and one signals completion.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Xamarin.Auth;

namespace cyriLia.Certificati
{
    public class SynchronizerConfiguration<T>
    {
        public Action Completed;
        public Func<RetrieveParameters> PrepareParameters;
        public Action<IEnumerable<T>> StepCompleted;
        public Func<System.Xml.Linq.XElement, T> ItemAdapter;
    }
}
