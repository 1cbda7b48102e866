/*
 * Holds the sickness-certificate form. SendAsync asks for confirmation and builds a
 * SicknessNoteRete from the form values. It checks connectivity, runs Validate and sends the note
 * on a background task. Any failure on that path saves the note locally and shows the error.
 * ShowResult then opens the SendMEF page with the protocol and note, but only when no error is
 * set. Choosing a problem fills in an empty diagnosis note.
 */
namespace cyriLia.Certificati.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using cyriLia.Certificati.Core.Model;
    using cyriLia.Certificati.Core.Data;
    using cyriLia.Certificati.Core.Business;

    public class CertificateViewModel : ViewModelBase
    {
        private String _protocolId;
        private string _practitionerId;
        private string _typeNote;
        private String _diagnosisNote;
        private DateTime _releaseDate;
        private DateTime _startDate;
        private DateTime _endDate;
        private Problem _selectedProblem;
        private Patient _patient;
        private SicknessNoteRete _sicknessNote;

        #region Public Properties

        public string ProtocolId
        {
            get => _protocolId;
            set
            {
                if (value == _protocolId)
                    return;
                _protocolId = value;
                OnPropertyChanged();
            }
        }

        public string PractitionerId
        {
            get => _practitionerId;
            set
            {
                if (value == _practitionerId)
                    return;
                _practitionerId = value;
                OnPropertyChanged();
            }
        }

        public string TypeNote
        {
            get => _typeNote;
            set
            {
                if (value == _typeNote)
                    return;
                _typeNote = value;
                OnPropertyChanged();
            }
        }

        public String DiagnosisNote
        {
            get => _diagnosisNote;
            set
            {
                if (value == _diagnosisNote)
                    return;
                _diagnosisNote = value;
                OnPropertyChanged();
            }
        }

        public DateTime ReleaseDate
        {
            get => _releaseDate;
            set
            {
                if (value == _releaseDate)
                    return;
                _releaseDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (value == _startDate)
                    return;
                _startDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (value == _endDate)
                    return;
                _endDate = value;
                OnPropertyChanged();
            }
        }

        public Problem SelectedProblem
        {
            get => _selectedProblem;
            set
            {
                if (value == _selectedProblem)
                    return;
                _selectedProblem = value;
                OnPropertyChanged();
                // Runs after the selection is stored. It fills the diagnosis only when the user
                // has left it empty, so typed notes are never overwritten. Setting DiagnosisNote
                // through its property raises its own change notification.
                if (String.IsNullOrEmpty(DiagnosisNote) && _selectedProblem != null)
                    DiagnosisNote = _selectedProblem.Description;
            }
        }

        public Patient Patient
        {
            get => _patient;
            set
            {
                if (value == _patient)
                    return;
                _patient = value;
                OnPropertyChanged();
            }
        }

        public SicknessNoteRete SicknessNote
        {
            get => _sicknessNote;
            set
            {
                if (value == _sicknessNote)
                    return;
                _sicknessNote = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These properties go through the base class Get/Set helpers instead of explicit backing
        /// fields.
        /// </summary>
        public bool GiornataLavorata { get => Get<bool>(); set => Set(value); }

        public bool Trauma { get => Get<bool>(); set => Set(value); }

        public string Agevolazioni { get => Get<string>(); set => Set(value); }

        public string DatiDelLavoratoreLabel { get => Get<string>(); set => Set(value); }

        public string DatiDelLavoratoreColor { get => Get<string>(); set => Set(value); }

        #endregion Public Properties

        public CertificateViewModel()
        {
            // The same label and colour are restored at the start of every Validate call.
            DatiDelLavoratoreLabel = "Dati del lavoratore *";
            DatiDelLavoratoreColor = "#94C11C";
        }

        #region Public Methods

        public void EditPatientDetail()
        {
            var parameters =
                new Dictionary<string, object> { { Pages.Arguments.Patient, Patient } };
            ApplicationController.Current.NavigateTo(Pages.Identifiers.EditPatient, parameters);
        }

        public async Task SendAsync()
        {
            var dialogResult =
                await ApplicationController.Current.GetService<IDialogService>()
                    .Ask("Inviare il certificato?", "", "No", "Si");
            // Button1 ends the method before anything is built, saved or sent.
            if (dialogResult == MessagingResult.Button1)
            {
                return;
            }
            HasError = false;
            var sicknessNoteManager = new SicknessNoteManager();
            var sickenessNote = new SicknessNoteRete();
            // The note reuses the Id of the temporary certificate read for this patient when there
            // is one. Otherwise it gets a new Guid, so a later save or send refers to that same
            // Id.
            var nota = sicknessNoteManager.ReadTemporaryCertificate(Patient);
            sickenessNote.Id = nota != null ? nota.Id : Guid.NewGuid();
            sickenessNote.CreationDate = DateTime.Now;
            sickenessNote.LastPublishedDate = DateTime.Now;
            sickenessNote.ReleaseDate = ReleaseDate;
            sickenessNote.StartDate = StartDate;
            sickenessNote.EndDate = EndDate;
            sickenessNote.VisitKind = "A";
            sickenessNote.TypeNote = TypeNote;
            sickenessNote.DiagnosisNote = DiagnosisNote;
            // The null-conditional keeps a missing patient from throwing here; Validate rejects
            // that case further down inside the try.
            sickenessNote.PatientRecord = Patient?.RecordId;
            sickenessNote.Owner = PractitionerId;
            sickenessNote.Worked = GiornataLavorata;
            sickenessNote.Trauma = Trauma;
            sickenessNote.Incentives = Agevolazioni;
            // Without a selected problem, the ICD9 code and problem description stay unset, and
            // SendMEFViewModel then leaves out the "Codice" line.
            if (_selectedProblem != null)
            {
                sickenessNote.ProblemICD9 = _selectedProblem.Code;
                sickenessNote.ProblemDescription = _selectedProblem.Description;
            }
            try
            {
                var appSettings = ApplicationController.Current.GetService<IApplicationSettings>();
                // The network check comes before validation, so offline sends fail with the
                // "saved, retry later" message even when the form is incomplete. The catch block
                // does the saving that this message refers to.
                if (Reachability.InternetConnectionStatus() == NetworkStatus.NotReachable
                    || !Reachability.IsHostReachable(appSettings.Get(Constants.Settings.HostName)))
                {
                    throw new Exception(
                        "Connettività assente o limitata. Il certificato è stato salvato, riprovare a inviarlo più tardi");
                }
                // Non-silent, so the first missing diagnosis or patient problem throws and lands
                // in the catch, which also saves the note.
                Validate();
                LoadingMessage = "invio del certificato in corso";
                IsLoading = true;
                // Sending runs on a thread-pool task so the awaiting caller is not blocked while
                // IsLoading shows the message.
                await Task.Run(
                    () => sicknessNoteManager.Send(sickenessNote, Patient, Practitioner.AslCode,
                        Practitioner.RegionCode));
                // ProtocolId is copied from the note only after Send returns without throwing.
                SicknessNote = sickenessNote;
                ProtocolId = sickenessNote.ProtocolId;
                MessagingCenter.Send<object, ReportingCenter.ReportEvent>(this, Messages.EventOccurred,
                    new ReportingCenter.ReportEvent
                    {
                        Identifier = "SicknessNote.Sent"
                    });
            }
            catch (Exception ex)
            {
                // Every exception in the try, including validation and connectivity errors, keeps
                // a local copy of the note before showing the error.
                sicknessNoteManager.Save(sickenessNote);
                if (ex is AggregateException)
                {
                    // For an AggregateException, only the first inner exception's message is
                    // shown.
                    ErrorMessage = ((AggregateException)ex).InnerExceptions[0].Message;
                }
                else
                {
                    ErrorMessage = ex.Message;
                }
                HasError = true;
            }
            finally
            {
                // The finally block runs on both success and failure, so the loading indicator is
                // always cleared before ShowResult.
                LoadingMessage = String.Empty;
                IsLoading = false;
            }
            // ShowResult depends on HasError: it was reset before the try and set only in the
            // catch, so navigation happens only after a successful send.
            ShowResult();
        }

        private bool _sent;

        public bool Sent
        {
            get => _sent;
            set
            {
                if (value == _sent)
                    return;
                _sent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// With silent set to true, nothing throws and the only effect is resetting the worker-data
        /// label and colour. Otherwise the diagnosis is checked first, then the patient.
        /// </summary>
        public void Validate(bool silent = false)
        {
            DatiDelLavoratoreLabel = "Dati del lavoratore *";
            DatiDelLavoratoreColor = "#94C11C";
            if (String.IsNullOrEmpty(DiagnosisNote) && !silent)
                throw new Exception("Inserire la diagnosi");
            string errorPatient = null;
            if (Patient == null)
            {
                errorPatient = "Nessun paziente selezionato. Impossibile inviare il certificato.";
            }
            else
            {
                // The checks do not stop at the first failure; each later one overwrites
                // errorPatient. A patient missing both tax code and city therefore gets the city
                // message, the last in the order tax code, name, surname, address, city.
                if (String.IsNullOrEmpty(Patient.TaxCode))
                {
                    errorPatient = "E' necessario impostare il codice fiscale del paziente";
                }
                if (String.IsNullOrEmpty(Patient.Name))
                {
                    errorPatient = "E' necessario impostare il nome del paziente";
                }
                if (String.IsNullOrEmpty(Patient.Surname))
                {
                    errorPatient = "E' necessario impostare il cognome del paziente";
                }

                if (String.IsNullOrEmpty(Patient.ResidenceAddress))
                {
                    errorPatient = "E' necessario impostare l'indirizzo di residenza del paziente";
                }
                if (String.IsNullOrEmpty(Patient.ResidenceCity))
                {
                    errorPatient = "E' necessario impostare la città di residenza del paziente";
                }
            }
            if (!String.IsNullOrEmpty(errorPatient) && !silent)
                throw new Exception(errorPatient);
        }
        #endregion Public Methods

        #region Private Methoss
        private void ShowResult()
        {
            if (HasError != true)
            {
                var parameters =
                    new Dictionary<string, object>
                    {
                        {Pages.Arguments.Patient, Patient},
                        {Pages.Arguments.ProtocolId, ProtocolId},
                        {Pages.Arguments.ReleaseDate, ReleaseDate},
                        {Pages.Arguments.SentCloud, SicknessNote.Sent},
                        {Pages.Arguments.SicknessNote, SicknessNote}
                    };
                ApplicationController.Current.NavigateTo(Pages.Identifiers.SendMEF, parameters);
                // Sent is set only after navigation to the SendMEF page has been requested.
                Sent = true;
            }
        }
        #endregion
    }
}
