/*
 * List adapter that shows each Region as one line holding its DescrizioneRegione text, in the
 * platform one-line item layout.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    class RegionsListAdapter : BaseListAdapter<Region>
    {
        public RegionsListAdapter(Activity context, ObservableCollection<Region> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, Region item, ViewGroup parent, int position)
        {
            // A null convertView means there is no row to recycle, so a new one is inflated;
            // otherwise the given row is reused.
            View view = convertView ?? Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.DescrizioneRegione;

            return view;
        }
    }
}
