/*
 * Shows each sent sickness note as two lines, the item's Title above its Description, and reuses
 * recycled rows because all rows share one layout.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.ViewModels.Data;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    class SicknessNotesListAdapter : BaseListAdapter<SicknessNoteItemViewData>
    {
        public SicknessNotesListAdapter(Activity context, ObservableCollection<SicknessNoteItemViewData> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, SicknessNoteItemViewData item, ViewGroup parent, int position)
        {
            // Safe to reuse convertView: every row is the same two-line layout.
            View view = convertView ?? Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Title;
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = item.Description;

            return view;
        }
    }
}
