/*
 * Lists regions from RegionSearchViewModel.Search; tapping one stores it as SelectedItem and calls
 * SelectAsl on the model. The callback listener is read from the navigation arguments before
 * searching. The screen closes itself on a ReturnValue change.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Droid.Activities.Adapters;

namespace cyriLia.Certificati.Droid
{
	[Activity (Label = "Seleziona la tua regione")]			
	public class RegionSelectorActivity : Activities.ActivityBase<RegionSearchViewModel>
	{		
		ListView RegionsListView;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.RegionsView);

			RegionsListView = FindViewById<ListView> (Resource.Id.RegionsListView);
			RegionsListView.ItemClick += (sender, e) => {
				// The adapter indexer maps the row position to its region.
				ViewModel.SelectedItem = ((RegionsListAdapter)RegionsListView.Adapter) [e.Position];
				ViewModel.SelectAsl ();
			};

			RegisterObserver (vm => vm.SearchResult, ViewModel_RegionChanged);
			RegisterObserver (vm => vm.ReturnValue, ViewModel_ReturnValue);

			ViewModel.Callback = GetNavigationArgument<ICallbackListener<Core.Model.Asl>>(Pages.Arguments.CallbackListener);
			ViewModel.Search ();

		}

		void ViewModel_ReturnValue()
		{
			// Any ReturnValue notification closes this screen, whatever its value.
			Finish();
		}

		void ViewModel_RegionChanged ()
		{
			// Each SearchResult change replaces the adapter with a new one.
			RegionsListView.Adapter = new RegionsListAdapter (this, ViewModel.SearchResult);
		}
	}
}
