/*
 * Backs a screen listing a patient's sent sickness certificates in two views: one built from
 * records on the device, and one downloaded remotely through the MEF loader. CurrentView switches
 * between them. Each view keeps its own loaded list, selected item and view mode in three
 * dictionaries keyed by the view, so switching restores earlier state instead of reloading.
 * Loading and cancelling run a worker through Task.Factory and finish in a continuation scheduled
 * on the caller's synchronization context, where the bound properties are updated. A successful
 * cancel clears the list cache and reloads. Reply, mail and SMS actions work from the selected
 * item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Core.ViewModels.Data;

namespace cyriLia.Certificati.Core.ViewModels
{
    public class SicknessNoteSentViewModel : ViewModelBase
    {
        /// <summary>
        /// The dictionaries must exist before CurrentView is assigned, because its setter runs
        /// OnCurrentViewChanged, which reads them. That first assignment also sets ViewMode to
        /// View, which stores View and a null selection for FromDevice.
        /// </summary>
        public SicknessNoteSentViewModel()
        {
            _cache = new Dictionary<SentViewType, IEnumerable<SicknessNoteItemViewData>>();
            _cacheSelected = new Dictionary<SentViewType, SicknessNoteItemViewData>();
            _cacheViewMode = new Dictionary<SentViewType, SentViewMode>();
            CurrentView = SentViewType.FromDevice;
        }

        /// <summary>
        /// The values serve as keys of the three per-view dictionaries.
        /// </summary>
        [Flags]
        public enum SentViewType
        {
            FromDevice,
            FromMEF
        }

        public ObservableCollection<SicknessNoteItemViewData> SicknessNotes
        {
            get { return Get<ObservableCollection<SicknessNoteItemViewData>>(); }
            // Every assigned list passes through Refresh, which recomputes the enable flags and,
            // in View mode, clears the selection.
            set
            {
                Set(value);
                Refresh();
            }
        }

        public Patient Patient
        {
            get { return Get<Patient>(); }
            set { Set(value); }
        }


        public SicknessNoteItemViewData SelectedSicknessNote
        {
            get { return Get<SicknessNoteItemViewData>(); }
            set
            {
                // Cancelled items cannot be selected, so the assignment is ignored and the
                // previous selection stays. Null is accepted and clears the selection.
                if (value != null && value.Annullato)
                    return;
                Set(value);
                // Each accepted selection is stored for the current view so OnCurrentViewChanged
                // can restore it later.
                UpdateSelected();
            }
        }

        public SentViewType CurrentView
        {
            get { return Get<SentViewType>(); }
            // Switching view restores that view's selection and mode but does not reload the list;
            // the caller runs LoadAsync for that.
            set
            {
                Set(value);
                OnCurrentViewChanged();
            }
        }

        public SentViewMode ViewMode
        {
            get { return Get<SentViewMode>(); }
            set
            {
                Set(value);
                CurrentViewModeChanged();
            }
        }

        /// <summary>
        /// Stays null until a list is assigned, then tells whether any item is not cancelled.
        /// </summary>
        public bool? EnableModify
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? EnableCancel
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? EnableReply
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        private void UpdateSelected()
        {
            if (_cacheSelected.ContainsKey(CurrentView))
                _cacheSelected[CurrentView] = SelectedSicknessNote;
            else
                _cacheSelected.Add(CurrentView, SelectedSicknessNote);
        }

        /// <summary>
        /// The selection is restored before the mode, with no selection and View as fallbacks.
        /// Setting ViewMode runs Refresh, which in View mode clears SelectedSicknessNote again, and
        /// that null is then stored for this view. So a selection survives a view switch only in
        /// Edit mode.
        /// </summary>
        public void OnCurrentViewChanged()
        {
            SelectedSicknessNote = _cacheSelected.ContainsKey(CurrentView) ? _cacheSelected[CurrentView] : null;
            ViewMode = _cacheViewMode.ContainsKey(CurrentView) ? _cacheViewMode[CurrentView] : SentViewMode.View;
        }

        /// <summary>
        /// Stores the mode for the current view, then Refresh applies it to the selection and
        /// enable flags.
        /// </summary>
        private void CurrentViewModeChanged()
        {
            if (_cacheViewMode.ContainsKey(CurrentView))
                _cacheViewMode[CurrentView] = ViewMode;
            else
                _cacheViewMode.Add(CurrentView, ViewMode);
            Refresh();
        }

        /// <summary>
        /// Example: a list of three items with one cancelled, Edit mode and one item selected gives
        /// EnableModify true and both EnableReply and EnableCancel true. An empty list gives
        /// EnableModify false. No list gives null.
        /// </summary>
        private void Refresh()
        {
            if (ViewMode == SentViewMode.View)
                SelectedSicknessNote = null;

            EnableModify = SicknessNotes?.Any(n => !n.Annullato) ?? null;
            EnableReply = SelectedSicknessNote != null;
            EnableCancel = SelectedSicknessNote != null;
        }

        /// <summary>
        /// The guard only blocks while IsLoading is true. The remote load sets it to true, while
        /// the device load sets it to null, which does not block a second call.
        /// </summary>
        public void LoadAsync(bool forceReload=false)
        {
            if (IsLoading == true)
                return;

            // A send or a cancel changes the lists of both views.
            if (forceReload)
                _cache.Clear();
            // A cached list is copied into a new collection for display, and no worker runs.
            if (!forceReload && _cache.ContainsKey(CurrentView))
            {
                SicknessNotes = new ObservableCollection<SicknessNoteItemViewData>(_cache[CurrentView]);
                return;
            }

            Func<ObservableCollection<SicknessNoteItemViewData>> loadAction;
            if (CurrentView == SentViewType.FromMEF)
            {

                LoadingMessage = "Download lista certificati";
                IsLoading = true;
                loadAction = InternalLoadFromMef;
            }
            else
            {
                loadAction = InternalLoadFromDevice;
                IsLoading = null;
            }
            HasError = false;

            // The continuation runs whether the worker succeeded or faulted. InternalLoadCompleted
            // inspects the task.
            Task.Factory
                .StartNew(loadAction)
                .ContinueWith(InternalLoadCompleted, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Validates the selection, asks for confirmation, then sends the cancel request on a
        /// worker. The outcome is handled in InternalCancelSicknessNoteCompleted.
        /// </summary>
        public async Task CancelSicknessNoteAsync()
        {
            if (IsLoading == true)
                return;

            HasError = false;
            ErrorMessage = "";

            if (SelectedSicknessNote == null)
            {
                ErrorMessage = "Selezionare un certificato";
                HasError = true;
                return;
            }

            var result = await ApplicationController.Current
                .GetService<IDialogService>()
                .Ask("", "Vuoi procedere con l'annullamento del certificato selezionato?", "si, annulla", "no, non annullare")
                .ConfigureAwait(true);
            // Button2 is the second choice, the "no" answer. Any other result proceeds with the
            // cancel.
            if (result == MessagingResult.Button2)
                return;

            // The id is captured before the worker starts, so the request uses the item chosen now
            // even if SelectedSicknessNote changes while it runs.
            _cancel_ProtocolId = SelectedSicknessNote.ProtocolId;

            LoadingMessage = "Richiesta di annullamento";
            IsLoading = true;

            Task.Factory
                .StartNew(InternalCancelSicknessNote)
                .ContinueWith(InternalCancelSicknessNoteCompleted, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }


        /// <summary>
        /// Exceptions raised before or after the dialog await are caught here and shown through
        /// ErrorMessage and HasError.
        /// </summary>
        public async void CreateSicknessNote()
        {
            try
            {
                var arguments = new Dictionary<string, object>();


                var manager = new SicknessNoteManager();

                var lastCert = manager.ReadTemporaryCertificate(Patient);
                if (lastCert != null)
                {
                    // The button order here is "No", "Si", so Button2 means continue: the unsent
                    // draft is passed to the new-certificate page. Any other answer deletes it.
                    var result = await ApplicationController.Current.GetService<IDialogService>()
                        .Ask(string.Empty, "E' presente un certificato non inviato. Continuare la compilazione?", "No", "Si")
                        .ConfigureAwait(true);
                    if (result == MessagingResult.Button2)
                    {
                        arguments.Add(Pages.Arguments.SicknessNote, lastCert);
                    }
                    else
                    {
                        manager.DeleteTemporaryCertificate(Patient);
                    }

                }

                arguments.Add(Pages.Arguments.Patient, Patient);

                ApplicationController.Current.NavigateTo(Pages.Identifiers.NewCertificate, arguments);
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
                this.HasError = true;
            }
        }

        /// <summary>
        /// Opens the new-certificate page prefilled from the selected certificate. The stored note
        /// with the same protocol id is used; if none is found, a note is rebuilt from the list
        /// item.
        /// </summary>
        public void ReplySicknessNote()
        {
            if (IsLoading == true)
                return;

            HasError = false;
            ErrorMessage = "";

            if (SelectedSicknessNote == null)
            {
                ErrorMessage = "Selezionare un certificato";
                HasError = true;
                return;
            }

            try
            {
                ErrorMessage = "";

                var manager = new SicknessNoteManager();
                var temp = manager.ReadByProtocolId(SelectedSicknessNote.ProtocolId);

                if (temp == null)
                {
                    // The rebuilt note carries only the dates, visit kind and the decoded type
                    // word, such as "Inizio".
                    temp = new SicknessNoteRete()
                    {
                        ReleaseDate = SelectedSicknessNote.DataRilascio,
                        StartDate = SelectedSicknessNote.DataInizio,
                        EndDate = SelectedSicknessNote.DataFine,
                        VisitKind = SelectedSicknessNote.TipoVisita,
                        TypeNote = AdaptTypeNote(SelectedSicknessNote.TipoCertificato)
                    };
                }

                var arguments = new Dictionary<string, object>();
                arguments.Add(Pages.Arguments.SicknessNote, temp);
                arguments.Add(Pages.Arguments.Patient, Patient);

                ApplicationController.Current.NavigateTo(Pages.Identifiers.NewCertificate, arguments);
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                HasError = true;
            }
        }

        /// <summary>
        /// Builds the note the same way as ReplySicknessNote. SentCloud marks whether the item came
        /// from the device view.
        /// </summary>
        public void SendMail()
        {
            var manager = new SicknessNoteManager();
            var temp = manager.ReadByProtocolId(SelectedSicknessNote.ProtocolId);
            if (temp == null)
            {
                temp = new SicknessNoteRete()
                {
                    ReleaseDate = SelectedSicknessNote.DataRilascio,
                    StartDate = SelectedSicknessNote.DataInizio,
                    EndDate = SelectedSicknessNote.DataFine,
                    VisitKind = SelectedSicknessNote.TipoVisita,
                    TypeNote = AdaptTypeNote(SelectedSicknessNote.TipoCertificato)
                };
            }

            var mef = new SendMEFViewModel()
            {
                Patient = Patient,
                ProtocolId = SelectedSicknessNote.ProtocolId,
                ReleaseDate = SelectedSicknessNote.DataRilascio,
                SentCloud = CurrentView == SentViewType.FromDevice,
                SicknessNote = temp
            };
            mef.SendMail();
        }

        /// <summary>
        /// Only the patient and protocol id are passed for the SMS.
        /// </summary>
        public void SendMessage()
        {
            var mef = new SendMEFViewModel()
            {
                Patient = Patient,
                ProtocolId = SelectedSicknessNote.ProtocolId
            };
            mef.SendSMS();
        }

        /// <summary>
        /// Runs on the worker task. The exceptions thrown here become the task's fault, and their
        /// messages reach ErrorMessage in InternalLoadCompleted.
        /// </summary>
        private ObservableCollection<SicknessNoteItemViewData> InternalLoadFromMef()
        {
            // First the general connection status is checked, then whether the configured host is
            // reachable, each with its own message.
            if(Reachability.InternetConnectionStatus()==NetworkStatus.NotReachable)
            {
                throw new Exception("Connettività assente o limitata. E' impossibile inviare il certificato. Riprovare più tardi.");
            }

            if(!Reachability.IsHostReachable(ApplicationController.Current.GetService<IApplicationSettings>().Get(Constants.Settings.HostName)))
            {
                throw new Exception("Non è possibile inviare il certificato a causa dell'assenza di connettività. Riprovare più tardi.");
            }

            var manager = new SicknessNoteManager();
            // Example: a deleted record gets a second title line "ANNULLATO", and its description
            // shows the period and the type word produced by AdaptTypeNote.
            return manager
                       .MEFSentByPatient(Patient, Practitioner.RegionCode, Practitioner.AslCode)
                       .Select(c => new SicknessNoteItemViewData()
                       {
                           Title = "Certificato del " + c.ReleaseDate.ToString(Constants.DisplayDateTimeFormat) + " con protocollo " + c.ProtocolId + (c.Deleted ? "\nANNULLATO" : ""),
                           Description = "dal " + c.StartDate.ToString(Constants.DisplayDateTimeFormat) + " al " + c.EndDate.ToString(Constants.DisplayDateTimeFormat) + " (" + AdaptTypeNote(c.TypeNote) + ")",
                           ProtocolId = c.ProtocolId,
                           Annullato = c.Deleted,
                           DataRilascio = c.ReleaseDate,
                           DataInizio = c.StartDate,
                           DataFine = c.EndDate,
                           TipoVisita = c.VisitKind,
                           TipoCertificato = c.TypeNote
                       })
                       .ToObservable();
        }

        /// <summary>
        /// Unlike the remote loader, this skips the connectivity checks. It prefixes the
        /// description with the problem description, or with the diagnosis note when that is null
        /// or empty.
        /// </summary>
        private ObservableCollection<SicknessNoteItemViewData> InternalLoadFromDevice()
        {
            var manager = new SicknessNoteManager();

            return manager
                        .DeviceSentByPatient(Patient, Practitioner.RegionCode, Practitioner.AslCode)
                        .Select(c => new SicknessNoteItemViewData()
                        {
                            Title = "Certificato del " + c.ReleaseDate.ToString(Constants.DisplayDateTimeFormat) + " con protocollo " + c.ProtocolId  + (c.Deleted ? "\nANNULLATO" : ""),
                            Description = (!string.IsNullOrEmpty(c.ProblemDescription) ? c.ProblemDescription : c.DiagnosisNote) + " dal " + c.StartDate.ToString(Constants.DisplayDateTimeFormat) + " al " + c.EndDate.ToString(Constants.DisplayDateTimeFormat) + " (" + AdaptTypeNote(c.TypeNote) + ")",
                            ProtocolId = c.ProtocolId,
                            Annullato=c.Deleted,
                            DataRilascio = c.ReleaseDate,
                            DataInizio = c.StartDate,
                            DataFine = c.EndDate,
                            TipoVisita = c.VisitKind,
                            TipoCertificato = c.TypeNote
                        })
                        .ToObservable();
        }

        private void InternalLoadCompleted(Task<ObservableCollection<SicknessNoteItemViewData>> task)
        {
            if (task.IsFaulted)
            {
                // The worker's own exception is wrapped in an AggregateException, so its first
                // inner message is preferred over the wrapper's.
                ErrorMessage = task.Exception?.InnerExceptions[0].Message ?? task.Exception?.Message;
                IsLoading = false;
                HasError = true;

                // The list is emptied so no stale items stay visible. Nothing is cached, so the
                // next LoadAsync tries again.
                SicknessNotes = new ObservableCollection<SicknessNoteItemViewData>();
                return;
            }

            var lista = task.Result;

            // The same instance is cached for this view and displayed; a later cache hit shows a
            // copy.
            if (_cache.ContainsKey(CurrentView))
                _cache[CurrentView] = lista;
            else
                _cache.Add(CurrentView, lista);

            SicknessNotes = lista; 
            IsLoading = false;
        }

        /// <summary>
        /// The two steps run in this order: the remote request returns the cancellation id and
        /// receipt time through the out fields, and those values are then recorded locally against
        /// the protocol id.
        /// </summary>
        private void InternalCancelSicknessNote()
        {
            var manager = new SicknessNoteManager();
            manager.RequestCancel( _cancel_ProtocolId, Patient, Practitioner.RegionCode, Practitioner.AslCode, out _cancel_IdAnnullamento, out _cancel_DataRicezioneAnnullamento);
            manager .MarkAsCancelled(_cancel_ProtocolId, _cancel_IdAnnullamento, _cancel_DataRicezioneAnnullamento);
        }
        /// <summary>
        /// On failure the selection and mode are kept so the cancel can be retried.
        /// </summary>
        private void InternalCancelSicknessNoteCompleted(Task task)
        {
            if (task.IsFaulted)
            {
                ErrorMessage = task.Exception?.InnerExceptions[0].Message ?? task.Exception?.Message;
                IsLoading = false;
                HasError = true;
                
                return;
            }


            // IsLoading is reset before LoadAsync(true), whose guard would otherwise return at
            // once. The forced reload clears both cached lists.
            SelectedSicknessNote = null;
            ViewMode = SentViewMode.View; 
            IsLoading = false;

            LoadAsync(true);
        }  


        /// <summary>
        /// Decodes a type code by its first letter: "I…" gives Inizio, "C…" gives Continuazione and
        /// "R…" gives Ricaduta. Any other code is returned unchanged, and a null code throws.
        /// </summary>
        private string AdaptTypeNote(string typeNote)
        {
            if (typeNote.StartsWith("I"))
                return "Inizio";
            if (typeNote.StartsWith("C"))
                return "Continuazione";
            if (typeNote.StartsWith("R"))
                return "Ricaduta";

            return typeNote;
        }

        /// <summary>
        /// Shared between CancelSicknessNoteAsync, which sets the protocol id, and the worker,
        /// which fills the other two.
        /// </summary>
        private string _cancel_ProtocolId;
        private string _cancel_IdAnnullamento;
        private DateTime _cancel_DataRicezioneAnnullamento;

        public enum SentViewMode
        {
            Undefined,
            View,
            Edit
        }


        /// <summary>
        /// Each cache is keyed by the view. _cache holds the loaded lists and is cleared by a
        /// forced reload.
        /// </summary>
        private IDictionary<SentViewType, IEnumerable<SicknessNoteItemViewData>> _cache;
        private IDictionary<SentViewType, SicknessNoteItemViewData> _cacheSelected;
        private IDictionary<SentViewType, SentViewMode> _cacheViewMode;
    }
}
