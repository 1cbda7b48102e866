/*
 * Builds one of two row kinds from a mixed list. A string item becomes a one-line group header,
 * and a Patient becomes a two-line row with the full name and the tax code.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    /// <summary>
    /// Righe della lista pazienti: l'iniziale di un gruppo (string) o un paziente.
    /// </summary>
    class PatientsListAdapter : BaseListAdapter<object>
    {
        public PatientsListAdapter(Activity context, ObservableCollection<object> items) :
            base(context, items)
        { }

        protected override View OnGetView(View convertView, object item, ViewGroup parent, int position)
        {
            var patient = item as Patient;
            // Any item that is not a Patient is treated as a header string; an item of another
            // type throws on the cast below.
            if (patient == null)
            {
                // Always inflates a new view instead of reusing convertView, since a recycled row
                // may have the other layout.
                View header = Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
                header.FindViewById<TextView>(Android.Resource.Id.Text1).Text = (string)item;
                return header;
            }

            View view = Context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            // Surname comes first, so "Rossi" and "Mario" give "Rossi Mario".
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = patient.Surname + " " + patient.Name;
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = patient.TaxCode;

            return view;
        }
    }
}
