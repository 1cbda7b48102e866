/*
 * List adapter that shows each Problem as one text line holding its Description.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    class ProblemsListAdapter : BaseListAdapter<Problem>
    {
        public ProblemsListAdapter(Activity context, ObservableCollection<Problem> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, Problem item, ViewGroup parent, int position)
        {
            // Reuses the recycled row when present; otherwise inflates the platform one-line
            // layout, whose Text1 gets the text.
            View view = convertView ?? Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Description;

            return view;
        }
    }
}
