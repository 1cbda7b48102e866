/*
 * Lists the ASLs that AslSearchViewModel.Search finds for the region passed in as a navigation
 * argument. Tapping an item stores it as SelectedItem and calls SelectAsl. The resulting
 * SelectedItem change navigates back.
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
	[Activity (Label = "Seleziona la tua ASL")]			
	public class AslSelectorActivity : Activities.ActivityBase<AslSearchViewModel>
	{		
		ListView AslListView;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.AslView);

			AslListView = FindViewById<ListView> (Resource.Id.AslListView);
			AslListView.ItemClick += (sender, e) => {
				// The adapter indexer maps the tapped row position to its ASL.
				ViewModel.SelectedItem = ((AslListAdapter)AslListView.Adapter) [e.Position];
				ViewModel.SelectAsl ();
			};

			// Registered before Search so its result rebuilds the list adapter.
			RegisterObserver (vm => vm.SearchResult, ViewModel_RegionChanged);
			RegisterObserver (vm => vm.SelectedItem, ViewModel_SelectedItem);

			// The callback and region code must be set before Search runs.
			ViewModel.Callback = GetNavigationArgument<ICallbackListener<Core.Model.Asl>>(Pages.Arguments.CallbackListener);
			ViewModel.RegionCode = GetNavigationArgument<string>(Pages.Arguments.RegionCode);
			ViewModel.Search ();
		}

		void ViewModel_SelectedItem ()
		{
			ApplicationController.Current.NavigateBack();
		}

		void ViewModel_RegionChanged ()
		{
			AslListView.Adapter = new AslListAdapter (this, ViewModel.SearchResult);
		}
	}
}
