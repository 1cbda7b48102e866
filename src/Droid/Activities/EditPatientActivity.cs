/*
 * Shows an editable form for one Patient, split into identity, residence and availability groups,
 * and writes it back through the view model. OnCreate binds the widgets and wires both city fields
 * and their next buttons to a city search dialog. It then assigns the Patient passed at
 * navigation, and the change handler for that property fills the form. The search dialog is built
 * in OnCreateDialog and writes the chosen city's name, postal code and province into whichever
 * group opened it. Nothing reaches the Patient until the accept menu action copies every widget
 * back and calls Commit.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

using Android.Views.InputMethods;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using Android.Content.PM;
using cyriLia.Certificati.Droid.Activities.Adapters;

namespace cyriLia.Certificati.Droid.Activities
{
	[Activity (Label = "Dati del lavoratore", ScreenOrientation = ScreenOrientation.Portrait)]
	public class EditPatientActivity : ActivityBase<PatientViewModel>
	{
		TitleValueBlock SurnameText;
		TitleValueBlock NameText;
		TitleValueBlock TaxCodeText;

		TitleValueBlock AddressText;
		TextView CityText;
		TitleValueBlock PostalCodeText;
		TitleValueBlock ProvinceText;

		TitleValueBlock AvailabilitySurnameText;
		TitleValueBlock AvailabilityAddressText;
		TextView AvailabilityCityText;
		TitleValueBlock AvailabilityPostalCodeText;
		TitleValueBlock AvailabilityProvinceText;

		TextView CityNextButton;
		TextView AvailabilityCityNextButton;

		/// <summary>
		/// Dialog ids passed to ShowDialog; OnCreateDialog uses them to decide which group of city
		/// fields a selected search result fills.
		/// </summary>
		public const int ShowCities = 10;
		public const int ShowAvailableCities = 11;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.EditPatientView);

			SurnameText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditSurnameBlock);
			NameText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditNameBlock);
			TaxCodeText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditTaxCodeBlock);

			AddressText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditAddressBlock);
			CityText = FindViewById<TextView> (Resource.Id.PatientEditComune);
			PostalCodeText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditCAPBlock);
			ProvinceText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditProvinciaBlock);

			AvailabilitySurnameText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditSurnameReperibilitaBlock);
			AvailabilityAddressText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditAddressReperibilitaBlock);
			AvailabilityCityText = FindViewById<TextView> (Resource.Id.PatientEditComuneReperibilita);
			AvailabilityPostalCodeText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditCAPReperibilitaBlock);
			AvailabilityProvinceText = FindViewById<TitleValueBlock> (Resource.Id.PatientEditProvinciaReperibilitaBlock);

			CityNextButton = FindViewById<TextView> (Resource.Id.EditPatientComuneButton);
			AvailabilityCityNextButton = FindViewById<TextView> (Resource.Id.EditPatientComuneReperibilitaButton);

			// Each group's city TextView and next button share one handler, so tapping either one
			// opens the same search dialog.
			CityText.Click += CitySearch;
			CityNextButton.Click += CitySearch;
			AvailabilityCityText.Click += AvailabilityCitySearch;
			AvailabilityCityNextButton.Click += AvailabilityCitySearch;

			// The observer is registered before Patient is assigned on the next line, so the
			// handler is already in place when the navigation argument is set.
			RegisterObserver (vm => vm.Patient, ViewModel_PatientChanged);

			ViewModel.Patient = GetNavigationArgument<Patient> (Pages.Arguments.Patient);
		}

		void CitySearch (object sender, EventArgs e)
		{
			ShowDialog (EditPatientActivity.ShowCities);
		}

		void AvailabilityCitySearch (object sender, EventArgs e)
		{
			ShowDialog (EditPatientActivity.ShowAvailableCities);
		}

		/// <summary>
		/// Mirrors SynchronizeFromModel in the other direction. The two city fields are plain
		/// TextViews and are read through Text, while the rest use ValueText. It is called only
		/// from the accept action, right before Commit.
		/// </summary>
		void SynchronizeToModel ()
		{
			ViewModel.Patient.Surname = SurnameText.ValueText;
			ViewModel.Patient.Name = NameText.ValueText;
			ViewModel.Patient.TaxCode = TaxCodeText.ValueText;

			ViewModel.Patient.ResidenceAddress = AddressText.ValueText;
			ViewModel.Patient.ResidenceCity = CityText.Text;
			ViewModel.Patient.ResidencePostalCode = PostalCodeText.ValueText;
			ViewModel.Patient.ResidenceProvince = ProvinceText.ValueText;

			ViewModel.Patient.AvailabilitySurname = AvailabilitySurnameText.ValueText;
			ViewModel.Patient.AvailabilityAddress = AvailabilityAddressText.ValueText;
			ViewModel.Patient.AvailabilityCity = AvailabilityCityText.Text;
			ViewModel.Patient.AvailabilityPostalCode = AvailabilityPostalCodeText.ValueText;
			ViewModel.Patient.AvailabilityProvince = AvailabilityProvinceText.ValueText;
		}

		/// <summary>
		/// Fills every widget from ViewModel.Patient, field for field against SynchronizeToModel,
		/// replacing anything typed earlier.
		/// </summary>
		void SynchronizeFromModel ()
		{
			SurnameText.ValueText = ViewModel.Patient.Surname;
			NameText.ValueText = ViewModel.Patient.Name;
			TaxCodeText.ValueText = ViewModel.Patient.TaxCode;

			AddressText.ValueText = ViewModel.Patient.ResidenceAddress;
			CityText.Text = ViewModel.Patient.ResidenceCity;
			PostalCodeText.ValueText = ViewModel.Patient.ResidencePostalCode;
			ProvinceText.ValueText = ViewModel.Patient.ResidenceProvince;

			AvailabilitySurnameText.ValueText = ViewModel.Patient.AvailabilitySurname;
			AvailabilityAddressText.ValueText = ViewModel.Patient.AvailabilityAddress;
			AvailabilityCityText.Text = ViewModel.Patient.AvailabilityCity;
			AvailabilityPostalCodeText.ValueText = ViewModel.Patient.AvailabilityPostalCode;
			AvailabilityProvinceText.ValueText = ViewModel.Patient.AvailabilityProvince;
		}

		void ViewModel_PatientChanged ()
		{
			SynchronizeFromModel ();
		}

		/// <summary>
		/// Both city ids share one dialog construction, and any other id goes to the base class.
		/// With ShowDialog, Android calls this once per id and reuses the returned dialog, so the
		/// handlers below keep the id they captured. For example, id 11 from the availability city
		/// field makes a tapped result fill AvailabilityCityText, AvailabilityPostalCodeText and
		/// AvailabilityProvinceText.
		/// </summary>
		protected override Dialog OnCreateDialog (int id, Bundle bundle)
		{
			if (id == EditPatientActivity.ShowCities || id == EditPatientActivity.ShowAvailableCities) {
				var builder = GetDialogBuilder ("Ricerca città");

				var layout = LayoutInflater.Inflate (Resource.Layout.CitySearchView, null);
				var search = layout.FindViewById<SearchView> (Resource.Id.CitySearchView);

				// The SearchView's inner text field is found by its framework resource name so
				// that it can be given the app's typeface.
				int searchTextViewId = search.Context.Resources.GetIdentifier ("android:id/search_src_text", null, null);
				search.FindViewById<TextView> (searchTextViewId).SetTypeface (cyriLia.Certificati.Droid.Theme.TextViewTypeface, TypefaceStyle.Normal);

				var searchResult = layout.FindViewById<ListView> (Resource.Id.CityListView);

				search.SetIconifiedByDefault (false);

				// Each text change builds a fresh CitySearchViewModel from the current query. When
				// that view model raises PropertyChanged, the list adapter is replaced with one
				// over its SearchResult.
				search.QueryTextChange += (object sender, SearchView.QueryTextChangeEventArgs args) => {
					var vm = new CitySearchViewModel () { SearchText = search.Query };
					vm.PropertyChanged += (s2, e2) => {
						searchResult.Adapter = new CitiesListAdapter (this, vm.SearchResult);
					};
					vm.Search ();
				};

				builder.SetView (layout);
				var dialog = builder.Create ();

				// Every time the dialog is shown, the search field is expanded and focused and the
				// soft keyboard is forced open, so typing can start at once.
				dialog.ShowEvent += (object sender, EventArgs e) => {
					search.SetIconifiedByDefault (false);
					search.RequestFocus ();

					var inputManager = (InputMethodManager)GetSystemService (Android.Content.Context.InputMethodService);
					inputManager.ToggleSoftInputFromWindow (search.ApplicationWindowToken, ShowSoftInputFlags.Forced, HideSoftInputFlags.None);
				};

				// The tapped row is read back from the current adapter by position and copied into
				// the residence or availability group according to the captured id, and then the
				// dialog closes.
				searchResult.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
					var city =  ((CitiesListAdapter)searchResult.Adapter)[e.Position];

					if (id == ShowCities) {
						CityText.Text = city.Name;
						PostalCodeText.ValueText = city.CAP;
						ProvinceText.ValueText = city.Province;

					} else if (id == ShowAvailableCities) {
						AvailabilityCityText.Text = city.Name;
						AvailabilityPostalCodeText.ValueText = city.CAP;
						AvailabilityProvinceText.ValueText = city.Province;
					}

					dialog.Dismiss ();
				};

				return dialog;

			} else {
				return base.OnCreateDialog (id, bundle);
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_editpatient_actions, menu);

			return base.OnCreateOptionsMenu (menu);
		}

		/// <summary>
		/// The base handler runs first and true is returned for every item. Only action_accept
		/// copies the form into the Patient and commits it.
		/// </summary>
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			base.OnOptionsItemSelected (item);

			if (item.ItemId == Resource.Id.action_accept) {
				SynchronizeToModel ();

				ViewModel.Commit ();
			} 

			return true;
		}
	}
}
