/*
 * List adapter that shows each key-value pair as a two-column row, with the key as the phone kind
 * and the value as the phone.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    class PhonesListAdapter : BaseListAdapter<KeyValuePair<string, string>>
    {
        public PhonesListAdapter(Activity context, ObservableCollection<KeyValuePair<string, string>> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, KeyValuePair<string, string> item, ViewGroup parent, int position)
        {
            // A fresh row is inflated on every call, and convertView is not reused.
            View view = Context.LayoutInflater.Inflate(Resource.Layout.control_listview_twocolsitem, null);
            view.FindViewById<TextView>(Resource.Id.PhoneKindLabel).Text = item.Key;
            view.FindViewById<TextView>(Resource.Id.PhoneLabel).Text = item.Value;

            if (view.LayoutParameters != null)
            {
                // Each built row that has layout parameters grows the parent by its height plus
                // 10, so a row 40 high adds 50.
                parent.LayoutParameters.Height += view.LayoutParameters.Height + 10;
            }

            return view;
        }
    }
}
