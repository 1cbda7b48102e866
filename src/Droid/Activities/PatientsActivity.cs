/*
 * Main list of patients with a search box. Text typed into the search box becomes the view model's
 * filter, and both the grouped list and the search result redraw the list through ShowPatients.
 * Rows mix group-initial strings with patients, and only patient rows react to a tap. The refresh
 * and settings actions come from the options menu.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Droid.Activities.Adapters;

namespace cyriLia.Certificati.Droid.Activities
{
    [Activity(Label = "Pazienti", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PatientsActivity : ActivityBase<PatientsViewModel>
    {
        SearchView PatientsSearchView;
        ListView PatientsListView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PatientsView);
            // The back button is disabled here because back exits the app from this page.
            DisableBackButton();

            PatientsSearchView = FindViewById<SearchView>(Resource.Id.PatientsSearchView);
            PatientsListView = FindViewById<ListView>(Resource.Id.PatientsListView);

            // Every keystroke updates FilterText with the whole current query.
            PatientsSearchView.QueryTextChange += delegate { ViewModel.FilterText = PatientsSearchView.Query; };
            PatientsListView.ItemClick += (sender, e) =>
            {
                // Header rows are strings, so `as Patient` gives null and the tap is ignored.
                var patient = ((PatientsListAdapter)PatientsListView.Adapter)[e.Position] as Patient;
                if (patient != null)
                    ViewModel.PatientSelected(patient);
            };

            // Both sources redraw the same list; ShowPatients decides which one to use.
            RegisterObserver(vm => vm.GroupedPatients, ShowPatients);
            RegisterObserver(vm => vm.SearchResult, ShowPatients);

            // The access code is checked first, then the patient search is started.
            ViewModel.CheckAccessCode();
            ViewModel.Search();
        }

        /// <summary>
        /// Senza filtro i pazienti sono raggruppati per iniziale del cognome, altrimenti in ordine di pertinenza.
        /// </summary>
        void ShowPatients()
        {
            // Example: groups "B" [Bianchi] and "R" [Rossi, Russo] give the rows "B", Bianchi,
            // "R", Rossi, Russo.
            var rows = new ObservableCollection<object>();
            // A blank filter, or a search that has no result yet, shows the grouped list. A null
            // grouped list then leaves the list empty.
            if (string.IsNullOrWhiteSpace(ViewModel.FilterText) || ViewModel.SearchResult == null)
            {
                if (ViewModel.GroupedPatients != null)
                {
                    foreach (var group in ViewModel.GroupedPatients)
                    {
                        rows.Add(group.Key);
                        foreach (var patient in group)
                            rows.Add(patient);
                    }
                }
            }
            else
            {
                foreach (var patient in ViewModel.SearchResult)
                    rows.Add(patient);
            }
            // A new adapter is built on every redraw, which also resets the scroll position.
            PatientsListView.Adapter = new PatientsListAdapter(this, rows);
        }

        /// <summary>
        /// La lista pazienti è la pagina principale: indietro chiude l'app.
        /// </summary>
        protected override void OnBack()
        {
            (ApplicationController.Current.GetService<IApplicationWorkflow>() as AndroidApplicationWorkflow).Kill();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_patients_actions, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Passes true to LoadAsync for a refresh; the exact meaning of that argument lies in
            // the view model.
            if (item.ItemId == Resource.Id.action_patients_refresh)
                ViewModel.LoadAsync(true);
            else if (item.ItemId == Resource.Id.action_patients_settings)
                ApplicationController.Current.NavigateTo(Pages.Identifiers.Settings, null);
            else
                return base.OnOptionsItemSelected(item);

            // Reached only for the two handled items, so they are reported as consumed.
            return true;
        }
    }
}
