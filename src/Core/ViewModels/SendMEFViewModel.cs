/*
 * Shows the outcome of a sent certificate and lets the user share it. SendMail builds the address,
 * subject and body from the patient, release date and stored note, then opens the mail page.
 * SendSMS builds a target number and a protocol text, then opens the SMS page. Both clear the
 * error state first. Any exception while building the parameters, such as a null Patient or
 * SicknessNote, becomes ErrorMessage with HasError set.
 */
namespace cyriLia.Certificati.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using cyriLia.Certificati.Core.Model;
    using cyriLia.Certificati.Core.Data;

    public class SendMEFViewModel : ViewModelBase
    {
        #region Private Fields
        private String _protocolId;
        private Patient _patient;
        private SicknessNoteRete _sicknessNote;
        private DateTime _releaseDate;
        #endregion Private Fields

        #region Public Properties

        public String ProtocolId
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

        public Boolean SentCloud { get => Get<Boolean>(); set => Set(value); }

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

        /// <summary>
        /// Computed on each read from ProtocolId, with no backing field.
        /// </summary>
        public string ProtocolDescription => "Numero di protocollo: " + ProtocolId;
        #endregion Public Properties

        #region Public Methods

        public void SendMail()
        {
            try
            {
                ErrorMessage = "";
                HasError = false;
                var parameters = new Dictionary<string, object>
                {
                    {"email_address", Patient.Email ?? ""},
                    {
                        "email_subject",
                        "cyriLia Certificati - Certificato del " + ReleaseDate.ToString(Constants.DisplayDateTimeFormat)
                    }
                };
                // The count includes the end day by adding one day to EndDate. For example, a note
                // from the 1st to the 3rd at the same time of day gives 4th minus 1st = 3 days. If
                // the two times of day differ, TotalDays can be fractional.
                var numDays = (SicknessNote.EndDate.AddDays(1) - SicknessNote.StartDate).TotalDays;
                var body = new StringBuilder("Il numero di protocollo del certificato è " + ProtocolId +" \n\nPROGNOSI: \nGiorni: "+ numDays +"\nIl lavoratore dichiara di essere ammalato dal "+ SicknessNote.StartDate.ToShortDateString()+".\nViene assegnata prognosi clinica a tutto il "+ SicknessNote.EndDate.ToShortDateString()+".\n\n");

                // The diagnosis section appears only when there is an ICD9 code or a note. The
                // "Codice" line needs the code, while the "Note" line is always written inside the
                // section, even when the note is empty.
                if (!String.IsNullOrEmpty(SicknessNote.ProblemICD9) || !String.IsNullOrEmpty(SicknessNote.DiagnosisNote))
                {
                    body.AppendLine("DIAGNOSI: ");
                    if (!String.IsNullOrEmpty(SicknessNote.ProblemICD9))
                    {
                        body.AppendLine("Codice: " + SicknessNote.ProblemICD9);
                    }
                    body.AppendLine("Note: " + SicknessNote.DiagnosisNote);
                }
                
                parameters.Add("email_body", body.ToString());
                ApplicationController.Current.NavigateTo(Pages.Identifiers.SendMail, parameters);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                HasError = true;
            }
        }

        public void SendSMS()
        {
            try
            {
                ErrorMessage = "";
                HasError = false;
                var parameters = new Dictionary<string, object>
                {
                    {"sms_target", Patient.MobilePhone.Replace(new[] {"/", " ", "-"}, "") ?? ""},
                    {"sms_text", "cyriLia - Il numero di protocollo del certificato è " + ProtocolId}
                };
                ApplicationController.Current.NavigateTo(Pages.Identifiers.SendSMS, parameters);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                HasError = true;
            }
        }

        #endregion
    }
}
