/*
 * Runs the Android screen where a sickness certificate is filled in and sent, keeping a set of
 * on-screen detail blocks and a view model in step in both directions. OnCreate inflates the
 * layout, looks up every block into the fields, hooks the click handlers and only then calls
 * RegisterViewModelSync, which depends on those fields being set. Each block's ValueChanged pushes
 * its text into the view model, and observers push view model changes back into the blocks. Date
 * pickers and choice dialogs either write block text, which then flows into the view model, or set
 * the view model directly, which then flows back to the block. The send menu item hides the
 * keyboard and calls SendAsync, and a returning send request closes the screen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Model = cyriLia.Certificati.Core.Model;
using ViewModels = cyriLia.Certificati.Core.ViewModels;
using System.Globalization;
using Android.Graphics;
using Android.Widget;
using Android.Text;
using Android.Views.InputMethods;
using cyriLia.Certificati.Droid.Activities.Adapters;
using Android.Runtime;
using Xamarin.Auth;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Droid.Activities
{
#pragma warning disable 0108
    [ActivityAttribute(Label = "Certificato", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CertificateActivity : ActivityBase<ViewModels.CertificateViewModel>
    {
        /// <summary>
        /// Filled by FindViewById in OnCreate and null before that, so handlers and
        /// RegisterViewModelSync can only run after the lookups.
        /// </summary>
        LinearDetailBlock ReleaseDateBlock;
        LinearDetailBlock StartDateBlock;
        LinearDetailBlock EndDateBlock;
        LinearDetailBlock TypeBlock;
        LinearDetailBlock ProblemBlock;
        LinearDetailBlock WorkerDataBlock;
        TitleValueBlock WorkdayBlock;
        TitleValueBlock TraumaBlock;
        LinearDetailBlock IncentivesBlock;
        TextView DiagnosisEditView;

        /// <summary>
        /// Dialog ids passed to ShowDialog and matched in OnCreateDialog; the three values must
        /// differ or two dialogs would share a case.
        /// </summary>
        public const int ShowSicknessType = 3;

        public const int ShowProblems = 4;

        public const int ShowIncentivesType = 5;

            /// <summary>
            /// Observer for TypeNote, registered by method name rather than as an inline delegate
            /// like the other observers.
            /// </summary>
            void ViewModel_TypeNote()
            {
                TypeBlock.ValueText = ViewModel.TypeNote;
            }

        /// <summary>
        /// First wires view-to-model handlers, then model-to-view observers, then loads navigation
        /// arguments and seeds initial values, so the seeding assignments reach the blocks through
        /// the observers just registered.
        /// </summary>
        void RegisterViewModelSync()
        {
            // ParseExact uses the same display format the observers below write with, so text set
            // by an observer parses back; text in any other shape throws FormatException.
            ReleaseDateBlock.ValueChanged += delegate
            {
                    ViewModel.ReleaseDate = DateTime.ParseExact(ReleaseDateBlock.ValueText, Constants.DisplayDateTimeFormat, DateTimeFormatInfo.CurrentInfo);
                };
            StartDateBlock.ValueChanged += delegate
            {
                    ViewModel.StartDate = DateTime.ParseExact(StartDateBlock.ValueText, Constants.DisplayDateTimeFormat, DateTimeFormatInfo.CurrentInfo);
                };
            EndDateBlock.ValueChanged += delegate
            {
                    ViewModel.EndDate = DateTime.ParseExact(EndDateBlock.ValueText, Constants.DisplayDateTimeFormat, DateTimeFormatInfo.CurrentInfo);
                };
            TypeBlock.ValueChanged += delegate
            {
                    ViewModel.TypeNote = TypeBlock.ValueText;
                };
            // The observer writes bool.ToString(), which gives "True" or "False", and
            // Convert.ToBoolean reads those back case-insensitively; any other text throws.
            WorkdayBlock.ValueChanged += delegate
            {
                    ViewModel.GiornataLavorata = Convert.ToBoolean(WorkdayBlock.ValueText);
                };
            TraumaBlock.ValueChanged += delegate
            {
                    ViewModel.Trauma = Convert.ToBoolean(TraumaBlock.ValueText);
                };
            IncentivesBlock.ValueChanged += delegate
            {
                    ViewModel.Agevolazioni = IncentivesBlock.ValueText;
                };
            // TextChanged fires on every edit, so the view model note follows the field keystroke
            // by keystroke.
            DiagnosisEditView.TextChanged += delegate
            {
                    ViewModel.DiagnosisNote = DiagnosisEditView.Text;
                };

            RegisterObserver(vm => vm.ReleaseDate, delegate {
                        ReleaseDateBlock.ValueText = ViewModel.ReleaseDate.ToString(Constants.DisplayDateTimeFormat);
                    });
            RegisterObserver(vm => vm.StartDate, delegate {
                        StartDateBlock.ValueText = ViewModel.StartDate.ToString(Constants.DisplayDateTimeFormat);
                   });
            RegisterObserver(vm => vm.EndDate, delegate {
                        EndDateBlock.ValueText = ViewModel.EndDate.ToString(Constants.DisplayDateTimeFormat);
                    });
            RegisterObserver(vm => vm.TypeNote, ViewModel_TypeNote);
            RegisterObserver(vm => vm.GiornataLavorata, delegate {
                       WorkdayBlock.ValueText = ViewModel.GiornataLavorata.ToString();
                   });
            RegisterObserver(vm => vm.Trauma, delegate {
                      TraumaBlock.ValueText = ViewModel.Trauma.ToString();
                  });
            RegisterObserver(vm => vm.Agevolazioni, delegate {
                     IncentivesBlock.ValueText = ViewModel.Agevolazioni;
                 });
            RegisterObserver(vm => vm.SelectedProblem, delegate {
                        ProblemBlock.ValueText = ViewModel.SelectedProblem.Description;
                    });
            // The comparison stops a value that came from typing from being written back into the
            // field, which would raise TextChanged again.
            RegisterObserver(vm => vm.DiagnosisNote, delegate {
                        if (DiagnosisEditView.Text != ViewModel.DiagnosisNote)
                        {
                            DiagnosisEditView.Text = ViewModel.DiagnosisNote;
                        }
                    });

            // Patient and practitioner come from the arguments this screen was opened with.
            ViewModel.Patient = this.GetNavigationArgument<Model.Patient>(Pages.Arguments.Patient);
            ViewModel.Practitioner = this.GetNavigationArgument<Model.Practitioner>(Pages.Arguments.Practitioner);

            string practitionerId;
            // The practitioner id is the account's "practitionerId" property with a fixed URN
            // prefix removed; with no stored account it stays an empty string.
            Account account = Core.Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName);
            if (account != null)
            {
                practitionerId = account.Properties["practitionerId"].Replace("urn:rete.valvivex.it:personnelregistry:personnel:", "");
            }
            else
            {
                practitionerId = "";
            }

            // When an earlier note was passed in, its content is copied but its dates are moved to
            // today with the same length. Example: a note from the 1st to the 4th lasts three
            // days, so EndDate becomes now plus three days. The return skips the defaults below,
            // which never set DiagnosisNote or SelectedProblem.
            Model.SicknessNoteRete previousNote = this.GetNavigationArgument<Model.SicknessNoteRete>(Pages.Arguments.SicknessNote);
            if (previousNote != null)
            {
                ViewModel.ReleaseDate = DateTime.Now;
                ViewModel.StartDate = DateTime.Now;
                TimeSpan duration = previousNote.EndDate.Subtract(previousNote.StartDate);
                ViewModel.EndDate = DateTime.Now.Add(duration);
                ViewModel.TypeNote = previousNote.TypeNote;
                ViewModel.PractitionerId = practitionerId;
                ViewModel.DiagnosisNote = previousNote.DiagnosisNote;
                ViewModel.GiornataLavorata = previousNote.Worked;
                ViewModel.Trauma = previousNote.Trauma;
                ViewModel.Agevolazioni = previousNote.Incentives;
                ViewModel.SelectedProblem = new Problem { Code = previousNote.ProblemICD9, Description = previousNote.ProblemDescription };
                return;
            }

            // Defaults for a new certificate: issued and starting now, ending one day later, with
            // type and incentive matching the first entries of the choice lists in OnCreateDialog.
            ViewModel.ReleaseDate = DateTime.Now;
            ViewModel.StartDate = DateTime.Now;
            ViewModel.EndDate = DateTime.Now.AddDays(1);
            ViewModel.TypeNote = "Inizio";
            ViewModel.PractitionerId = practitionerId;
            ViewModel.GiornataLavorata = false;
            ViewModel.Trauma = false;
            ViewModel.Agevolazioni = "Nessuna";
        }

            /// <summary>
            /// The base call comes first, then SetContentView, because FindViewById only finds
            /// views once the layout is set.
            /// </summary>
            protected override void OnCreate(Bundle bundle)
            {
                base.OnCreate(bundle);

                SetContentView(Resource.Layout.CertificateView);

                ReleaseDateBlock = FindViewById<LinearDetailBlock>(Resource.Id.ReleaseDateBlock);
                StartDateBlock = FindViewById<LinearDetailBlock>(Resource.Id.StartDateBlock);
                EndDateBlock = FindViewById<LinearDetailBlock>(Resource.Id.EndDateBlock);
                TypeBlock = FindViewById<LinearDetailBlock>(Resource.Id.TypeBlock);
                ProblemBlock = FindViewById<LinearDetailBlock>(Resource.Id.ProblemBlock);
                WorkerDataBlock = FindViewById<LinearDetailBlock>(Resource.Id.WorkerDataBlock);
                DiagnosisEditView = FindViewById<TextView>(Resource.Id.DiagnosisEditView);
                IncentivesBlock = FindViewById<LinearDetailBlock>(Resource.Id.IncentivesBlock);
                WorkdayBlock = FindViewById<TitleValueBlock>(Resource.Id.WorkdayBlock);
                TraumaBlock = FindViewById<TitleValueBlock>(Resource.Id.TraumaBlock);

                // Click handlers only open pickers, dialogs or the patient editor; values reach
                // the view model through ValueChanged or direct assignment in those handlers.
                ReleaseDateBlock.ItemClick += RilasciatoIl_Click;
                StartDateBlock.ItemClick += AmmalatoDal_Click;
                EndDateBlock.ItemClick += EndDateBlock_Click;
                TypeBlock.ItemClick += TypeBlock_Click;
                ProblemBlock.ItemClick += Problem_Click;
                WorkerDataBlock.ItemClick += WorkerData_Click;
                IncentivesBlock.ItemClick += Incentives_Click;

                RegisterViewModelSync();

                // Gives the release date block initial focus, presumably so the diagnosis field
                // does not take focus at start and open the keyboard.
                ReleaseDateBlock.RequestFocus();
            }

            void WorkerData_Click(object sender, EventArgs e)
            {
                // Patient changes made there come back through OnActivityResult.
                ViewModel.EditPatientDetail();
            }

            void Problem_Click(object sender, EventArgs e)
            {
                ShowDialog(ShowProblems);
            }

            /// <summary>
            /// The picker starts on the current end date and writes the chosen date straight to the
            /// view model; the EndDate observer then updates the block text. DatePickerDialog takes
            /// zero-based months, so March (Month 3) is passed as 2.
            /// </summary>
            void EndDateBlock_Click(object sender, EventArgs e)
            {
                var oldDate = ViewModel.EndDate;

                var handler = new EventHandler<DatePickerDialog.DateSetEventArgs>((s, args) => {
                    ViewModel.EndDate = args.Date;
                });

                var dateDialog = new DatePickerDialog(this, handler, oldDate.Year, oldDate.Month - 1, oldDate.Day);

                dateDialog.Show();
            }

            /// <summary>
            /// Unlike the end date, this picker always starts on today and writes block text, which
            /// ValueChanged then parses into ReleaseDate.
            /// </summary>
            void RilasciatoIl_Click(object sender, EventArgs e)
            {
                var dateDialog = new DatePickerDialog(this, (s, args) => {
                    ReleaseDateBlock.ValueText = args.Date.ToString(Constants.DisplayDateTimeFormat);
                }, DateTime.Now.Year, DateTime.Now.Month - 1, DateTime.Now.Day);

                dateDialog.Show();
            }

            /// <summary>
            /// Same pattern as the release date: starts on today, writes block text, and StartDate
            /// is set through ValueChanged.
            /// </summary>
            void AmmalatoDal_Click(object sender, EventArgs e)
            {
                var dateDialog = new DatePickerDialog(this, (s, args) => {
                    StartDateBlock.ValueText = args.Date.ToString(Constants.DisplayDateTimeFormat);
                }, DateTime.Now.Year, DateTime.Now.Month - 1, DateTime.Now.Day);

                dateDialog.Show();
            }

        void TypeBlock_Click(object sender, EventArgs e)
        {
            ShowDialog(ShowSicknessType);
        }

        void Incentives_Click(object sender, EventArgs e)
        {
            ShowDialog(ShowIncentivesType);
        }

            /// <summary>
            /// Builds the dialog for one of the three ids. With managed dialogs, Android calls this
            /// on the first ShowDialog for an id and reuses the built dialog after that.
            /// </summary>
            protected override Dialog OnCreateDialog(int id, Bundle bundle)
            {
                string selected;
                string[] values = null;

                string selectedIncentive;
                string[] incentives = null;

                SearchView search;
                ListView searchResult;

                AlertDialog dialog;

                AlertDialog.Builder b = null;

                switch (id)
                {
                        case (ShowSicknessType):
                            values = new string[] {
                            "Inizio",
                            "Continuazione",
                            "Ricaduta",
                        };

                            b = GetDialogBuilder("Tipo di certificato");

                            selected = TypeBlock.ValueText;

                            // IndexOf returns -1 when the block text is not one of the values,
                            // which leaves no item checked. The captured selected variable changes
                            // on each tap, but the block is only updated when the positive button
                            // is pressed.
                            b.SetSingleChoiceItems(values, Array.IndexOf(values, selected), (s, args) => {
                                selected = values[args.Which];
                            });

                            b.SetPositiveButton("Imposta", (s, args) => {
                                TypeBlock.ValueText = selected;
                            });

                            b.SetNegativeButton("Annulla", (s, args) => {
                            });

                            return b.Create();

                        case (ShowProblems):
                                b = GetDialogBuilder("Problema da associare al certificato");

                                // The search layout is inflated without a parent because it
                                // becomes the dialog's own content view through SetView.
                                var linearLayout = LayoutInflater.Inflate(Resource.Layout.ProblemSearchView, null);
                                search = linearLayout.FindViewById<SearchView>(Resource.Id.ProblemSearchView);

                                //HACK: to set SearchView native text typeface
                                var searchPlateId = search.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
                                var searchPlate = search.FindViewById<TextView>(searchPlateId);
                                searchPlate.SetTypeface(Theme.TextViewTypeface, TypefaceStyle.Normal);

                                searchResult = linearLayout.FindViewById<ListView>(Resource.Id.ProblemListView);
                                // Each query change creates a fresh search view model. Its first
                                // PropertyChanged swaps in a new adapter built from its results,
                                // so the list always shows the latest search that reports back.
                                search.QueryTextChange += delegate
                                {
                                        ViewModels.ProblemSearchViewModel vm = new ViewModels.ProblemSearchViewModel();
                                            vm.SearchText = search.Query;
                                            vm.PropertyChanged += delegate
                                            {
                                                    searchResult.Adapter = new ProblemsListAdapter(this, vm.SearchResult);
                                                };
                                            vm.Search();
                                        };

                                b.SetView(linearLayout);
                                dialog = b.Create();

                                // Once the dialog is visible, the search field is expanded,
                                // focused and the soft keyboard is forced open so typing can start
                                // at once.
                                dialog.ShowEvent += delegate(object sender, EventArgs e)
                                {
                                        search.SetIconifiedByDefault(false);
                                            search.RequestFocus();
                                            ((InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).ToggleSoftInputFromWindow(search.ApplicationWindowToken, ShowSoftInputFlags.Forced, HideSoftInputFlags.None);
                                        };

                                // The tapped row is read back through the current adapter's
                                // indexer. Setting SelectedProblem triggers the observer that
                                // shows its description in ProblemBlock.
                                searchResult.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs e)
                                {
                                        ViewModel.SelectedProblem = ((ProblemsListAdapter)searchResult.Adapter)[e.Position];
                                            dialog.Dismiss();
                                        };

                                return dialog;

                        case (ShowIncentivesType):
                            incentives = new string[] {
                            "Nessuna",
                            "Terapia salvavita",
                            "Causa di servizio",
                            "Invalidità riconosciuta",
                        };

                            b = GetDialogBuilder("Tipo di agevolazione");

                            selectedIncentive = IncentivesBlock.ValueText;

                            // Same pattern as the certificate type: pre-checks the current block
                            // text, keeps the tapped choice in a local, and applies it only on
                            // "Imposta".
                            b.SetSingleChoiceItems(incentives, Array.IndexOf(incentives, selectedIncentive), (s, args) =>
                                selectedIncentive = incentives[args.Which]);

                            b.SetPositiveButton("Imposta", (s, args) =>
                                IncentivesBlock.ValueText = selectedIncentive);

                            b.SetNegativeButton("Annulla", (s, args) => { });

                            return b.Create();
                }

                // Any other id goes to the base implementation.
                return base.OnCreateDialog(id, bundle);
            }

        /// <summary>
        /// Copies the request code into the intent extras so the started activity can read which
        /// request it is serving.
        /// </summary>
        public override void StartActivityForResult(Android.Content.Intent intent, int requestCode)
        {
            intent.PutExtra("requestCode", requestCode);
            base.StartActivityForResult(intent, requestCode);
        }

            /// <summary>
            /// A finished send request closes the screen. Independently, any non-null result intent
            /// is read for a returned patient, and that patient replaces the view model's patient.
            /// </summary>
            protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
            {
                base.OnActivityResult(requestCode, resultCode, data);

                if (requestCode == AndroidApplicationWorkflow.SendMEFRequest)
                {
                    Finish();
                }

                if (data != null)
                {
                    Model.Patient patient = this.GetNavigationReturnArgument<Model.Patient>(data, Pages.Arguments.Patient);
                    ViewModel.Patient = patient;
                }
            }

            public override bool OnCreateOptionsMenu(IMenu menu)
            {
                MenuInflater.Inflate(Resource.Menu.menu_certificate_actions, menu);
                return base.OnCreateOptionsMenu(menu);
            }

            public override bool OnOptionsItemSelected(IMenuItem item)
            {
                // The base call's result is ignored and true is always returned, so every item
                // counts as handled here.
                base.OnOptionsItemSelected(item);

                if (item.ItemId == Resource.Id.action_send)
                {
                    // The keyboard is hidden from the diagnosis field's window before sending, so
                    // it does not stay open over whatever follows the send.
                    InputMethodManager keyboard = this.ApplicationContext.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
                    keyboard.HideSoftInputFromWindow(DiagnosisEditView.WindowToken, HideSoftInputFlags.None);

                    ViewModel.SendAsync();
                }

                return true;
            }
    }
}
