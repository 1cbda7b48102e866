/*
 * Shows each City as two lines: the name, then the postal code with the province in brackets.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    class CitiesListAdapter : BaseListAdapter<City>
    {
        public CitiesListAdapter(Activity context, ObservableCollection<City> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, City item, ViewGroup parent, int position)
        {
            // Reuses the recycled row when one is given, which is possible because every row uses
            // the same two-line layout.
            View view = convertView ?? Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Name;
            // Example: CAP "00100" and Province "RM" give "00100 (RM)".
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = item.CAP + " (" + item.Province + ")";

            return view;
        }
    }
}
