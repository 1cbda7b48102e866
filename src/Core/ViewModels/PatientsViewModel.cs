/*
 * Drives the patient list. LoadAsync first runs SyncService on a pool thread, either when a
 * refresh is requested or when MustSync reports true. It then rebuilds the sorted, grouped list
 * and reports any error on the captured synchronization context, and finally asks
 * SicknessNoteManager to send its queue. IsLoading blocks overlapping loads and is cleared once
 * the list is rebuilt. FilterText narrows the loaded list into SearchResult, and PatientSelected
 * reloads the full record before opening the detail page.
 */
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace cyriLia.Certificati.Core.ViewModels
{
    public class PatientsViewModel : SearchViewModel<Patient>
    {
        /// <summary>
        /// Holds the sorted full list from the last load. ApplyFilter does nothing until it is set.
        /// </summary>
        private IEnumerable<Patient> _allPatients;
        private IEnumerable<IGrouping<string, Patient>> _groupedPatients;
        private string _filterText;
        private Patient _patient;
        private SyncService _syncService;
        private PatientManager _manager;

        public IEnumerable<IGrouping<string, Patient>> GroupedPatients
        {
            get
            {
                return _groupedPatients;
            }
            set
            {
                if (value == _groupedPatients)
                {
                    return;
                }

                _groupedPatients = value;
                OnPropertyChanged();
            }
        }

        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                if (value == _filterText)
                {
                    return;
                }

                _filterText = value;
                // The filter runs before the change notification, so SearchResult is already
                // updated when listeners see the new text.
                ApplyFilter();
                OnPropertyChanged();
            }
        }

        public Patient Patient
        {
            get
            {
                return _patient;
            }
            set
            {
                if (value == _patient)
                {
                    return;
                }

                _patient = value;
                OnPropertyChanged();
            }
        }

        public PatientsViewModel()
        {
            _manager = new PatientManager();
            _syncService = new SyncService();
        }

        public override void Search()
        {
            // A normal search never forces a sync; it syncs only when MustSync says so.
            LoadAsync(false);
        }

        public void CheckAccessCode()
        {
            // The access-code page is skipped when the global flag says a code was just set.
            // Otherwise it opens whenever the security service reports that a code exists.
            if (!ApplicationController.Current.Global.ContainsKey("AccessCodeJustSet") || ApplicationController.Current.Global["AccessCodeJustSet"] != "true")
            {
                if (ApplicationController.Current.GetService<ISecurityService>().HasAccessCode())
                {
                    ApplicationController.Current.NavigateTo(Pages.Identifiers.AccessCode, null);
                }
            }
        }

        private void InternalLoad(Boolean refresh)
        {
            // Runs on a pool thread. A refresh forces a full sync even when MustSync is false.
            if (refresh || _syncService.MustSync())
            {
                _syncService.SyncAll();
            }
        }

        private void InternalLoadCompleted(Task task)
        {
            try
            {
                // The list is reloaded even when the sync task failed, so locally stored patients
                // are still shown.
                _allPatients = _manager.GetAllPatients().OrderBy(k => k.Surname).ThenBy(k => k.Name);
                // Groups are keyed by the upper-cased first letter of the surname, so "abc" goes
                // under "A". Patients with no surname share the "" group.
                GroupedPatients = _allPatients.GroupBy(k => (!String.IsNullOrEmpty(k.Surname) ? k.Surname.Substring(0, 1) : "").ToUpper());
            }
            finally
            {
                // IsLoading is cleared even if reading patients throws, so a later LoadAsync is
                // not blocked.
                IsLoading = false;
            }

            if (task.Exception != null)
            {
                // task.Exception is an AggregateException. Its inner exception is checked so the
                // type tests see the actual error.
                var error = task.Exception.InnerException ?? task.Exception;

                if (error is AccessRevokedException)
                {
                    // do not show message.
                    return;
                }

                // Application exceptions supply their own user-facing message; anything else gets
                // a generic text.
                if (error is CertificatiBaseException)
                {
                    ErrorMessage = error.Message;
                }
                else
                {
                    ErrorMessage = "Si è verificato un problema durante il caricamento della lista pazienti. Riprovare più tardi.";
                }

                HasError = true;
            }
        }

        /// <summary>
        /// Synchronize and load the patient list.
        /// </summary>
        public void LoadAsync(Boolean refresh)
        {
            // Do not load when already loading
            if (IsLoading.GetValueOrDefault(false))
            {
                return;
            }

            // The loading state is set before the task starts, so the guard above rejects any
            // second call made meanwhile.
            LoadingMessage = "verifica nuovi pazienti";
            HasError = false;
            IsLoading = true;
            // FromCurrentSynchronizationContext needs a synchronization context on the calling
            // thread, such as the UI thread; without one it throws InvalidOperationException. The
            // last continuation runs whether loading succeeded or not, so queued sickness notes
            // are sent after every load.
            Task.Factory.
                StartNew(() => { this.InternalLoad(refresh); }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default).
                ContinueWith(this.InternalLoadCompleted, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).
                ContinueWith(task =>
                {
                    SicknessNoteManager snm = new SicknessNoteManager();
                    snm.SendFromQueue();
                });
        }

        private void ApplyFilter()
        {
            if (_allPatients == null)
            {
                return;
            }

            // FilterText is trimmed first, so whitespace-only text shows the whole list.
            var q = FilterText.Trim();
            var results = string.IsNullOrEmpty(q) ? _allPatients : _allPatients.Where(t => t.Surname.ContainsIgnoreCase(q) || t.Name.ContainsIgnoreCase(q));
            var loweredFilter = q.ToLower();
            // Results are ordered by where the filter occurs in surname+name: with "ab", surname
            // "Abc" (index 0) comes before surname "Xy" with name "Abe" (index 2). An empty filter
            // gives every patient 0, and the stable OrderBy keeps the surname-then-name order.
            SearchResult = new ObservableCollection<Patient>(results.OrderBy(k => (k.Surname + k.Name).ToLower().IndexOf(loweredFilter)));
        }

        public void PatientSelected(Patient patient)
        {
            // The list item is replaced by the full record read by RecordId before it is passed
            // on.
            Patient = _manager.ReadByPatientRecord(patient.RecordId);
            
            var arguments = new System.Collections.Generic.Dictionary<string, object>();
            arguments.Add(Pages.Arguments.Patient, Patient);
            ApplicationController.Current.NavigateTo(Pages.Identifiers.PatientDetail, arguments);
        }
    }
}
