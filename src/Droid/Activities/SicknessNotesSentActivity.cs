/*
 * Lists the sent sickness notes for one patient, in two tabs: notes sent from this device and
 * notes on the SAC. Selecting a tab sets CurrentView and loads that list. Tapping a note selects
 * it and switches to Edit mode. The options menu is rebuilt whenever the mode or any of the Enable
 * flags changes, so that only the allowed actions are shown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Droid.Activities.Adapters;
using SentViewType = cyriLia.Certificati.Core.ViewModels.SicknessNoteSentViewModel.SentViewType;
using SentViewMode = cyriLia.Certificati.Core.ViewModels.SicknessNoteSentViewModel.SentViewMode;

namespace cyriLia.Certificati.Droid.Activities
{
    [Activity(Label = "Certificati inviati", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SicknessNotesSentActivity : ActivityBase<SicknessNoteSentViewModel>
    {
        ListView SicknessNoteSentListView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SicknessNoteSentView);

            SicknessNoteSentListView = FindViewById<ListView>(Resource.Id.SicknessNoteSentListView);
            // Single choice lets the selected note stay highlighted through SetItemChecked.
            SicknessNoteSentListView.ChoiceMode = ChoiceMode.Single;
            // Toccando un certificato lo si seleziona e si passa alle azioni su di esso
            SicknessNoteSentListView.ItemClick += (sender, e) =>
            {
                // The adapter here is the one built by the SicknessNotes observer, so the index
                // matches ViewModel.SicknessNotes.
                ViewModel.SelectedSicknessNote = ((SicknessNotesListAdapter)SicknessNoteSentListView.Adapter)[e.Position];
                // Switching to Edit mode invalidates the menu through the ViewMode observer, which
                // shows the per-note actions.
                ViewModel.ViewMode = SentViewMode.Edit;
            };

            RegisterObserver(vm => vm.SicknessNotes, () =>
                SicknessNoteSentListView.Adapter = new SicknessNotesListAdapter(this, ViewModel.SicknessNotes));
            RegisterObserver(vm => vm.SelectedSicknessNote, () =>
            {
                // The old check is cleared first, so a null selection leaves no row highlighted.
                SicknessNoteSentListView.ClearChoices();
                if (ViewModel.SelectedSicknessNote != null && ViewModel.SicknessNotes != null)
                    SicknessNoteSentListView.SetItemChecked(ViewModel.SicknessNotes.IndexOf(ViewModel.SelectedSicknessNote), true);
            });
            // Each of these flags changes which items OnCreateOptionsMenu shows, so each one
            // rebuilds the menu.
            RegisterObserver(vm => vm.ViewMode, InvalidateOptionsMenu);
            RegisterObserver(vm => vm.EnableModify, InvalidateOptionsMenu);
            RegisterObserver(vm => vm.EnableReply, InvalidateOptionsMenu);
            RegisterObserver(vm => vm.EnableCancel, InvalidateOptionsMenu);

            // Must be set before the tabs are added: adding the first tab selects it, which fires
            // TabSelected and starts LoadAsync for this patient.
            ViewModel.Patient = GetNavigationArgument<Patient>(Pages.Arguments.Patient);

            // Certificati inviati da questo dispositivo e certificati presenti sul SAC
            ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
            AddTab("Dispositivo", SentViewType.FromDevice);
            AddTab("SAC", SentViewType.FromMEF);
        }

        /// <summary>
        /// The view is set before loading, so LoadAsync fetches the list for the tab that was just
        /// selected.
        /// </summary>
        void AddTab(string text, SentViewType view)
        {
            var tab = ActionBar.NewTab();
            tab.SetText(text);
            tab.TabSelected += delegate
            {
                ViewModel.CurrentView = view;
                ViewModel.LoadAsync();
            };
            ActionBar.AddTab(tab);
        }

        /// <summary>
        /// Runs for any request code and any result, returning to View mode and reloading the list
        /// with true.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Di ritorno da un nuovo certificato si torna alla lista, riletta
            ViewModel.ViewMode = SentViewMode.View;
            ViewModel.LoadAsync(true);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The Enable flags are nullable; only true shows an action, so null hides it.
            if (ViewModel.ViewMode == SentViewMode.Edit)
            {
                MenuInflater.Inflate(Resource.Menu.menu_sicknessnotesent_actions_editmode, menu);
                menu.FindItem(Resource.Id.action_reply).SetVisible(ViewModel.EnableReply == true);
                menu.FindItem(Resource.Id.action_requestCancel).SetVisible(ViewModel.EnableCancel == true);
                menu.FindItem(Resource.Id.action_forward_by_email).SetVisible(ViewModel.EnableReply == true);
                menu.FindItem(Resource.Id.action_forward_by_message).SetVisible(ViewModel.EnableReply == true);
            }
            else
            {
                MenuInflater.Inflate(Resource.Menu.menu_sicknessnotesent_actions, menu);
                // In View mode the action_list item, which enters Edit mode, is shown only when
                // EnableModify is true.
                menu.FindItem(Resource.Id.action_list).SetVisible(ViewModel.EnableModify == true);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // action_list enters Edit mode and action_accept returns to View mode; both take
            // effect through the ViewMode observer.
            if (item.ItemId == Resource.Id.action_compose)
                ViewModel.CreateSicknessNote();
            else if (item.ItemId == Resource.Id.action_list)
                ViewModel.ViewMode = SentViewMode.Edit;
            else if (item.ItemId == Resource.Id.action_accept)
                ViewModel.ViewMode = SentViewMode.View;
            else if (item.ItemId == Resource.Id.action_reply)
                ViewModel.ReplySicknessNote();
            else if (item.ItemId == Resource.Id.action_requestCancel)
                ViewModel.CancelSicknessNoteAsync();
            else if (item.ItemId == Resource.Id.action_forward_by_email)
                ViewModel.SendMail();
            else if (item.ItemId == Resource.Id.action_forward_by_message)
                ViewModel.SendMessage();
            else
                return base.OnOptionsItemSelected(item);

            return true;
        }
    }
}
