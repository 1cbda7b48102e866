/*
 * Displays one patient: name, birth date, tax code, address, email, phones and exemptions. Tapping
 * a section starts a call, the map, an email, or the sent sickness notes. Observers on Patient and
 * Phones are registered before the Patient argument is assigned, so the assignment at the end of
 * OnCreate can fill the views. Sections whose data are empty are hidden.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Droid.Activities.Adapters;
using cyriLia.Certificati.Shared;

namespace cyriLia.Certificati.Droid.Activities
{
    [Activity(Label = "Paziente", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PatientDetailActivity : ActivityBase<PatientDetailViewModel>
    {
        ListView PhoneSectionContainer;
        ListView ExemptionSectionContainer;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PatientDetailView);

            PhoneSectionContainer = FindViewById<ListView>(Resource.Id.PhoneSectionContainer);
            ExemptionSectionContainer = FindViewById<ListView>(Resource.Id.ExemptionSectionContainer);

            // Looks up the row's phone in the current adapter and passes its Value to ExecuteCall.
            PhoneSectionContainer.ItemClick += (sender, e) =>
                ViewModel.ExecuteCall(((PhonesListAdapter)PhoneSectionContainer.Adapter)[e.Position].Value);
            FindViewById<LinearLayout>(Resource.Id.AddressSection).Click += delegate { ViewModel.ShowMap(); };
            FindViewById<LinearLayout>(Resource.Id.EmailSection).Click += delegate { ViewModel.ComposeMail(); };
            FindViewById<Button>(Resource.Id.DisplaySentSicknessNotesButton).Click += delegate { ViewModel.ShowSentSicknessNotes(); };

            // Both observers are registered before the assignment at the end of OnCreate, so that
            // assignment can reach them.
            RegisterObserver(vm => vm.Patient, ViewModel_PatientChanged);
            RegisterObserver(vm => vm.Phones, () =>
            {
                PhoneSectionContainer.Adapter = new PhonesListAdapter(this, ViewModel.Phones);
                // With no phones, the whole telephone section is hidden rather than left as an
                // empty list.
                FindViewById(Resource.Id.TelefonoSection).Visibility = ViewModel.Phones.Any() ? ViewStates.Visible : ViewStates.Gone;
            });

            // Read from the navigation arguments stored under this page's handle by the workflow.
            ViewModel.Patient = GetNavigationArgument<Patient>(Pages.Arguments.Patient);
        }

        /// <summary>
        /// Rebuilds every patient field and the exemption list from the current Patient. Each call
        /// creates a new exemption adapter.
        /// </summary>
        void ViewModel_PatientChanged()
        {
            var patient = ViewModel.Patient;

            FindViewById<TextView>(Resource.Id.PatientDetailName).Text = ViewModel.DisplayName;
            FindViewById<TextView>(Resource.Id.PatientDetailDateOfBirth).Text = ViewModel.DisplayDateOfBirth;
            FindViewById<TextView>(Resource.Id.PatientDetailCF).Text = patient.TaxCode;
            FindViewById<TextView>(Resource.Id.AddressLabel).Text = ViewModel.DisplayAddress;
            FindViewById<TextView>(Resource.Id.EmailLabel).Text = patient.Email;
            // The address section is hidden when the view model's formatted address is null or
            // empty, whatever the raw fields hold.
            FindViewById(Resource.Id.AddressSection).Visibility = string.IsNullOrEmpty(ViewModel.DisplayAddress) ? ViewStates.Gone : ViewStates.Visible;
            FindViewById(Resource.Id.EmailSection).Visibility = string.IsNullOrEmpty(patient.Email) ? ViewStates.Gone : ViewStates.Visible;

            // Esenzioni della cartella del paziente, con la descrizione della regione del medico
            var exemptions = new ObservableCollection<PatientExemption>(PatientExemptionDAL.GetExemptionsByPatientRecord(patient.RecordId));
            // Descriptions depend on the practitioner's region code. Practitioner falls back to
            // the linked practitioner when none was passed.
            foreach (var exemption in exemptions)
                exemption.Description = ClassificationDAL.GetExemptionDescription(exemption.Code, ViewModel.Practitioner.RegionCode);
            ExemptionSectionContainer.Adapter = new ExemptionListAdapter(this, exemptions);
            // Hidden when the patient record has no exemptions.
            FindViewById(Resource.Id.ExemptionSection).Visibility = exemptions.Any() ? ViewStates.Visible : ViewStates.Gone;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_patientdetail_activity_actions, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Same action as the "sent sickness notes" button.
            if (item.ItemId == Resource.Id.action_list)
            {
                ViewModel.ShowSentSicknessNotes();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
