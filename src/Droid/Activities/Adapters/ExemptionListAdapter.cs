/*
 * Defines event arguments that carry a selected sickness note item, and a list adapter that shows
 * each PatientExemption as a two-line row, with Description on the first line and Code on the
 * second.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    public class SelectedItemEventArgs : System.EventArgs
    {
        public Core.ViewModels.Data.SicknessNoteItemViewData SelectedItem { get; set; }
    }

    class ExemptionListAdapter : BaseListAdapter<PatientExemption>
    {
        public ExemptionListAdapter(Activity context, ObservableCollection<PatientExemption> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, PatientExemption item, ViewGroup parent, int position)
        {
            // Reuses the recycled row when one is given; otherwise inflates the platform two-line
            // layout, which holds Text1 and Text2.
            View view = convertView ?? Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Description;
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = item.Code;

            return view;
        }
    }
}
