/*
 * Builds the XML entries that describe a sickness note and its ICD-9 problem, and coordinates
 * sending notes to the remote certificate service and to the cloud. It also keeps the local
 * ClinicalRecords SQLite copy up to date. Send submits a note remotely, stores the returned
 * protocol id and receipt date, and, when the cloud account is logged in, saves the note and
 * pushes it with SendToCloud. SendToCloud posts the sickness-note XML, plus a problem observation
 * when an ICD-9 code is present. It records the outcome in the Sent flag and always saves the note
 * afterwards. SendFromQueue retries unsent notes, and cancellation is split between RequestCancel
 * (remote) and MarkAsCancelled (local).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyriLia.Certificati.Core.Auth;
using System.Net;
using cyriLia.Certificati.Core.Model;
using System.IO;
using System.Text;
using System.Security;
using SQLite;
using System.Xml.Xsl;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Client;

namespace cyriLia.Certificati.Core.Business
{
    public class SicknessNoteManager
    {
        /// <summary>
        /// Returns a UTF-8 MemoryStream rewound to position 0 holding a SicknessNote entry. Device
        /// and archive ids come from the IDeviceInfo service, and patient addresses are filled into
        /// optional Residence and Availability blocks. Values that come from the note or the
        /// patient are XML-escaped, except the dates and the note Id. The patient must not be null,
        /// because its address fields are read straight away.
        /// </summary>
        private Stream PrepareForSend(SicknessNoteRete sicknessNote, Patient patient)
        {
            IDeviceInfo deviceInfo = ApplicationController.Current.GetService<IDeviceInfo>();
            string deviceId = deviceInfo.DeviceId;
            string archiveId = deviceInfo.ArchiveId;
            string noteText = "Inviato da Android";

            // Fragment with five format items: {0} is the ISTAT code, then city, address, postal
            // code and province. The Number element is always left empty.
            string residence = @"<n n=""Residence"">
<n n=""City"">
<c n=""Code"" cs=""urn:rete.valvivex.it:istat:city"" c=""{0}""/>
<v xsi:type=""xs:string"">{1}</v>
</n>
<n n=""Address"">
<v xsi:type=""xs:string"">{2}</v>
</n>
<n n=""Number"">
<v xsi:type=""xs:string""></v>
</n>
<n n=""Zip"">
<v xsi:type=""xs:string"">{3}</v>
</n>
<n n=""Province"">
<v xsi:type=""xs:string"">{4}</v>
</n>
</n>
";
            string residenceStr;
            // When there is no residence address, the whole Residence block is left out rather
            // than emitted with empty values.
            if (!String.IsNullOrEmpty(patient.ResidenceAddress))
            {
                // The city is found by postal code, not by the stored city name. When no city
                // matches, an empty ISTAT code is written, while the city text still comes from
                // the patient.
                City cityResidenza = ClassificationDAL.GetCityByPostalCode(patient.ResidencePostalCode);
                string istatResidenza = cityResidenza != null ? cityResidenza.Istat : "";
                residenceStr = String.Format(residence, SecurityElement.Escape(istatResidenza), SecurityElement.Escape(patient.ResidenceCity), SecurityElement.Escape(patient.ResidenceAddress), SecurityElement.Escape(patient.ResidencePostalCode), SecurityElement.Escape(patient.ResidenceProvince));
            }
            else {
                residenceStr = "";
            }

            // Like the residence fragment, but {0} holds the availability surname, so the items
            // shift by one: {1} ISTAT, {2} city, {3} address, {4} zip, {5} province.
            string availability = @"<n n=""Availability"">
<n n=""LastName"">
<v xsi:type=""xs:string"">{0}</v>
</n>
<n n=""City"">
<c n=""Code"" cs=""urn:rete.valvivex.it:istat:city"" c=""{1}""/>
<v xsi:type=""xs:string"">{2}</v>
</n>
<n n=""Address"">
<v xsi:type=""xs:string"">{3}</v>
</n>
<n n=""Number"">
<v xsi:type=""xs:string""></v>
</n>
<n n=""Zip"">
<v xsi:type=""xs:string"">{4}</v>
</n>
<n n=""Province"">
<v xsi:type=""xs:string"">{5}</v>
</n>
</n>
";
            
            string availabilityStr;
            if (!String.IsNullOrEmpty(patient.AvailabilityAddress))
            {
                City cityDomicilio = ClassificationDAL.GetCityByPostalCode(patient.AvailabilityPostalCode);
                string istatDomicilio = cityDomicilio != null ? cityDomicilio.Istat : "";
                availabilityStr = String.Format(availability, SecurityElement.Escape(patient.AvailabilitySurname), SecurityElement.Escape(istatDomicilio), SecurityElement.Escape(patient.AvailabilityCity), SecurityElement.Escape(patient.AvailabilityAddress), SecurityElement.Escape(patient.AvailabilityPostalCode), SecurityElement.Escape(patient.AvailabilityProvince));
            }
            else {
                availabilityStr = "";
            }

            // The residence and availability strings, the event, workday and facilities codes and
            // the fixed note text are joined into the template before String.Format runs. The
            // format items that remain are filled by the call below. {12} (Owner) is reused for
            // the owner, author and patient-record-owner references, and {5} (LastPublishedDate)
            // serves both as published and as the Encounter date.
            string bodyTemplate = @"<?xml version=""1.0"" encoding=""utf-8""?>
<entry xmlns=""urn:hcp.valvivex.it"">
<category node=""SicknessNote"" />
<id>urn:rete.valvivex.it:clinicalrecords:sicknessnote:{0}</id>
<application-id>{1}</application-id>
<device-id>{2}</device-id>
<archive-id>{3}</archive-id>
<created>{4}</created>
<published>{5}</published>
<relationship node=""Owner"">	<ref-id>urn:rete.valvivex.it:personnelregistry:personnel:{12}</ref-id></relationship>
<relationship node=""Author"">	<ref-id>urn:rete.valvivex.it:personnelregistry:personnel:{12}</ref-id></relationship>
<relationship node=""PatientRecord"">	<ref-id>urn:rete.valvivex.it:secrets:patientrecord:{11}</ref-id></relationship>
<relationship node=""PatientRecordOwner"">	<ref-id>urn:rete.valvivex.it:personnelregistry:personnel:{12}</ref-id></relationship>
<status node=""urn:rete.valvivex.it:metadata:status:Active"" />
<content type=""application/xml"" model=""urn:valvivex.it:model"">
  <n n=""SicknessNote"" xmlns=""urn:valvivex.it:model"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
    <c n=""Id"" cs=""urn:rete.valvivex.it:clinicalrecords:sicknessnote"" c=""{0}"" />
    <n n=""Title"">
      <v xsi:type=""xs:string""></v>
    </n>
    <n n=""Encounter"">
      <n n=""Date"">
        <v xsi:type=""xs:dateTime"">{5}</v>
      </n>
      <n n=""Type"">
        <v xsi:type=""xs:string""></v>
      </n>
      <n n=""Reason"">
        <v xsi:type=""xs:string""></v>
      </n>
      <c n=""Criticality"" cs=""urn:rete.valvivex.it:criticality"" c=""Info"" />
      <c n=""Visibility"" cs=""urn:rete.valvivex.it:visibility"" c=""Normal"" />
      <c n=""Relevance"" cs=""urn:rete.valvivex.it:relevance"" c=""Normal"" />
    </n>
    <n n=""ReleaseDate"">
      <v xsi:type=""xs:date"">{6}</v>
    </n>
    <c n=""TypeNote"" cs=""urn:rete.valvivex.it:typeNote"" c=""{7}"" />
    <n n=""Sickness"">
      <n n=""Duration"">
        <n n=""BeginRange"">
          <v xsi:type=""xs:date"">{8}</v>
        </n>
        <n n=""EndRange"">
          <v xsi:type=""xs:date"">{9}</v>
        </n>
      </n>
      <n n=""DiagnosisNote"">
        <v xsi:type=""xs:string"">{10}</v>
      </n>
      <c n=""Nosology"" cs=""urn:rete.valvivex.it:nosologic:code"" c="""" />
      <n n=""Problem"">
        <c n=""Code"" cs=""urn:rete.valvivex.it:icd9cm:problem:code"" c=""{13}"" />
      <v xsi:type=""xs:string"">{14}</v>
      </n>
    </n>
" + residenceStr + availabilityStr + 
@"    <c n=""Event"" cs=""urn:rete.valvivex.it:event:type"" c=""" + (sicknessNote.Trauma ? "Traumatic" : "Normal") + @""" />
    <c n=""Work"" cs=""urn:rete.valvivex.it:work:type"" c=""Day"" />
    <c n=""Workday"" cs=""urn:rete.valvivex.it:workday:status"" c=""" + (sicknessNote.Worked ? "Completed" : "NotCompleted") + @""" />
    <c n=""Facilities"" cs=""urn:rete.valvivex.it:facilities:type"" c=""" + AdaptIncentives(sicknessNote.Incentives) + @""" />
    <n n=""Note"">
      <v xsi:type=""xs:string"">" + noteText + @"</v>
    </n>
    <c n=""Code"" cs=""urn:rete.valvivex.it:sac:protocolNumber"" c=""{18}"" />
    <n n=""SacResponse"">
    <n n="">AcceptingDate"">
      <v xsi:type=""xs:dateTime"">{15}</v>
    </n>
    <n n="">Status"">
      <v xsi:type=""xs:string"">{16}</v>
    </n>
    <n n="">ErrorMessage"">
      <v xsi:type=""xs:string"">{17}</v>
    </n>
    </n>
    <n n=""PatientRecord"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:secrets:patientrecord"" c=""{11}"" />
    </n>
    <n n=""Author"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:personnelregistry:personnel"" c=""{12}"" />
    </n>
    <n n=""Owner"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:personnelregistry:personnel"" c=""{12}"" />
    </n>
    <n n=""PatientRecordOwner"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:personnelregistry:personnel"" c=""{12}"" />
    </n>
    <n n=""CreationDate"">
      <v xsi:type=""xs:dateTime"">{4}</v>
    </n>
  </n>
</content>
</entry>";
            // Format item map for the call below: {0} Id, {1} app name, {2} device, {3} archive,
            // {4} creation, {5} published, {6} release, {7} type note, {8}/{9} start/end, {10}
            // diagnosis, {11} patient record, {12} owner, {13}/{14} ICD-9 code and text, {15}
            // receipt date, {16}/{17} empty status and error, {18} protocol id. Every date,
            // including the xs:date fields, uses Constants.DateTimeFormat.
            string appName = "cyriLia Certificati Android";
            string body = String.Format(bodyTemplate, sicknessNote.Id, appName, deviceId, archiveId, sicknessNote.CreationDate.ToString(Constants.DateTimeFormat), sicknessNote.LastPublishedDate.ToString(Constants.DateTimeFormat), sicknessNote.ReleaseDate.ToString(Constants.DateTimeFormat), SecurityElement.Escape(AdaptTypeNote(sicknessNote.TypeNote)), sicknessNote.StartDate.ToString(Constants.DateTimeFormat), sicknessNote.EndDate.ToString(Constants.DateTimeFormat), SecurityElement.Escape(sicknessNote.DiagnosisNote), SecurityElement.Escape(sicknessNote.PatientRecord), SecurityElement.Escape(sicknessNote.Owner), SecurityElement.Escape(sicknessNote.ProblemICD9), SecurityElement.Escape(sicknessNote.ProblemDescription), sicknessNote.ReceiptDate.ToString(Constants.DateTimeFormat), "", "", SecurityElement.Escape(sicknessNote.ProtocolId));

            // The stream is rewound so the client reads the body from its first byte.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(body));
            stream.Position = 0;
            return stream;
        }
        

        /// <summary>
        /// Builds a ProblemObservation entry for the note's ICD-9 problem. Its id is a new Guid on
        /// every call, so each send produces a distinct observation even for the same note. Owner
        /// fills {6} for all three personnel references, and the patient record fills {7}.
        /// </summary>
        public Stream PrepareForSendProblemObservation(SicknessNoteRete sicknessNote)
        {
            IDeviceInfo deviceInfo = ApplicationController.Current.GetService<IDeviceInfo>();
            string deviceId = deviceInfo.DeviceId;
            string archiveId = deviceInfo.ArchiveId;
            
            string bodyTemplate = @"<?xml version=""1.0"" encoding=""utf-8""?>
<entry xmlns=""urn:hcp.valvivex.it"">
<category node=""ProblemObservation"" />
<id>urn:rete.valvivex.it:clinicalrecords:problemobservation:{0}</id>
<application-id>{1}</application-id>
<device-id>{2}</device-id>
<archive-id>{3}</archive-id>
<created>{4}</created>
<published>{5}</published>
<relationship node=""Owner"">	<ref-id>urn:rete.valvivex.it:personnelregistry:personnel:{6}</ref-id></relationship>
<relationship node=""Author"">	<ref-id>urn:rete.valvivex.it:personnelregistry:personnel:{6}</ref-id></relationship>
<relationship node=""PatientRecord"">	<ref-id>urn:rete.valvivex.it:secrets:patientrecord:{7}</ref-id></relationship>
<relationship node=""PatientRecordOwner"">	<ref-id>urn:rete.valvivex.it:personnelregistry:personnel:{6}</ref-id></relationship>
<status node=""urn:rete.valvivex.it:metadata:status:Active"" />
<content type=""application/xml"" model=""urn:valvivex.it:model"">
  <n n=""ProblemObservation"" xmlns=""urn:valvivex.it:model"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
    <c n=""Id"" cs=""urn:rete.valvivex.it:clinicalrecords:problemobservation"" c=""{0}"" />
    <n n=""Problem"">
      <c n=""Code"" cs=""urn:rete.valvivex.it:icd9cm:problem:code"" c=""{8}"" />
      <c n=""Status"" cs=""urn:rete.valvivex.it:problem:status"" c=""Active"" />
      <v xsi:type=""xs:string"">{9}</v>
    </n>
    <n n=""ObservationDate"">
      <v xsi:type=""xs:dateTime"">{10}</v>
    </n>
    <n n=""LastUpdatedDate"">
      <v xsi:type=""xs:dateTime"">{11}</v>
    </n>
    <n n=""ProblemRelation""/>
    <n n=""Note"">
      <v xsi:type=""xs:string"">{12}</v>
    </n>
    <n n=""PatientRecord"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:secrets:patientrecord"" c=""{7}"" />
    </n>
    <n n=""Author"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:personnelregistry:personnel"" c=""{6}"" />
    </n>
    <n n=""Owner"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:personnelregistry:personnel"" c=""{6}"" />
    </n>
    <n n=""PatientRecordOwner"">
      <c n=""RefId"" cs=""urn:rete.valvivex.it:personnelregistry:personnel"" c=""{6}"" />
    </n>
    <n n=""CreationDate"">
      <v xsi:type=""xs:dateTime"">{4}</v>
    </n>
  </n>
</content>
</entry>";
            string appName = "cyriLia Certificati Android";
            // CreationDate is used for the created, ObservationDate and LastUpdatedDate values,
            // while only published takes LastPublishedDate. The Note value ({12}) is always empty.
            string body = String.Format(bodyTemplate, Guid.NewGuid(), appName, deviceId, archiveId,
                sicknessNote.CreationDate.ToString(Constants.DateTimeFormat),
                sicknessNote.LastPublishedDate.ToString(Constants.DateTimeFormat), SecurityElement.Escape(sicknessNote.Owner),
                SecurityElement.Escape(sicknessNote.PatientRecord),
                SecurityElement.Escape(sicknessNote.ProblemICD9), SecurityElement.Escape(sicknessNote.ProblemDescription), sicknessNote.CreationDate.ToString(Constants.DateTimeFormat), sicknessNote.CreationDate.ToString(Constants.DateTimeFormat),"");

            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(body));
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Maps the Italian type labels to the codes written into TypeNote, and passes any other
        /// value through unchanged; for example "Ricaduta" becomes "Relapse". Matching is exact and
        /// case-sensitive, and text must not be null because Equals is called on it.
        /// </summary>
        private string AdaptTypeNote(string text)
        {
            if (text.Equals("Inizio"))
                return "Start";
            else if (text.Equals("Continuazione"))
                return "Continuos";
            else if (text.Equals("Ricaduta"))
                return "Relapse";
            else return text;
        }

        /// <summary>
        /// Maps an incentive label to its Facilities code. Null, empty or unrecognised labels all
        /// become "", so the element is still written, with an empty code.
        /// </summary>
        private string AdaptIncentives(string incentives)
        {
            if (String.IsNullOrEmpty(incentives))
                return "";
            else if (incentives.Equals("Terapia salvavita"))
                return "LifesavingTreatment";
            else if (incentives.Equals("Causa di servizio"))
                return "OccupationalDisease";
            else if (incentives.Equals("Invalidità riconosciuta"))
                return "Disability";
            else return "";
        }

        /// <summary>
        /// Manda i certificati non ancora spediti in nuvola
        /// </summary>
        public void SendFromQueue()
        {
            try {
                // Only notes published within the last 15 days qualify. For example, with now at
                // day 20, a note last published on day 4 is skipped.
                DateTime minDate = DateTime.Now.AddDays(-15);
                // Cache of patients keyed by patient record id, so notes that share a record cost
                // one AppData query. A record with no matching patient is cached as null as well.
                Dictionary<string, Patient> patients = new Dictionary<string, Patient>();
                // Picks notes that have a protocol id (already accepted remotely), are not sent to
                // the cloud yet and are not cancelled.
                foreach (SicknessNoteRete note in ConnectionProvider.Get(Databases.ClinicalRecords).Table<SicknessNoteRete>().Where(n => n.Sent == false && n.ProtocolId != null && n.Deleted == false && n.LastPublishedDate > minDate))
                {
                    // Failures are handled per note, so one bad note does not stop the rest of the
                    // queue; the outer catch covers failures of the query itself.
                    try
                    {
                        if (!patients.ContainsKey(note.PatientRecord)) {
                            // Joins Patient to PatientRecord so that the returned Patient also
                            // carries the record id in RecordId.
                            Patient paziente = ConnectionProvider.Get(Databases.AppData).Query<Patient>("SELECT Patient.*, PatientRecord.Id AS 'RecordId' FROM Patient INNER JOIN PatientRecord ON Patient.Id = PatientRecord.PatientId WHERE PatientRecord.Id = ?", note.PatientRecord).FirstOrDefault();
                            patients.Add(note.PatientRecord, paziente);
                        }
                        SendToCloud(note, patients[note.PatientRecord]);
                    }
                    catch (Exception exc) {
                        MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
                    }
                }
            }
            catch (Exception exc)
            {
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
            }
        }

        /// <summary>
        /// Posts the note, and then the problem observation, to the cloud. Errors are reported
        /// through MessagingCenter and never rethrown. The finally block saves the note in every
        /// case, so the Sent flag set here is persisted.
        /// </summary>
        void SendToCloud(SicknessNoteRete note, Patient patient)
        {
            try {
                NvcClient nvcClient = new NvcClient(Constants.Master.BaseAddress);
                nvcClient.Post("clinicalrecords/sicknessnote", PrepareForSend(note, patient));
                if (!String.IsNullOrEmpty(note.ProblemICD9))
                    nvcClient.Post("clinicalrecords/problemobservation", PrepareForSendProblemObservation(note));
                // Sent is set only after both posts return, so a failed observation post leaves
                // the note queued for SendFromQueue.
                note.Sent = true;
            }catch (WebException exc){
                // Reads the error response body. When it contains "FRMW1014", the note is marked
                // as sent anyway, so it leaves the retry queue; any other web error keeps it
                // queued.
                if (exc.Response != null && new StreamReader(exc.Response.GetResponseStream()).ReadToEnd().ContainsIgnoreCase("FRMW1014"))
                    note.Sent = true;
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
            }
            catch (Exception exc) {
                Console.WriteLine(exc.Message);
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
            }
            finally {
                Save(note);
            }
        }

        /// <summary>
        /// Requires a logged-in MEF account and throws SACCredentialNotSetException before doing
        /// any work when it is missing. Errors from the remote submission propagate to the caller,
        /// and the finally block always sends the matching stop message.
        /// </summary>
        public void Send(SicknessNoteRete note, Patient patient, string aslCode, string regionCode)
        {
            if (!Context.Current.AccountFor(Constants.Slave.Account.MEFServiceName).IsLogged())
                throw new SACCredentialNotSetException();
            try
            {
                MessagingCenter.Send<object, string>(ApplicationController.Current, Messages.LongRunningProcessStarted, "Sending SicknessNote");

                // Invio certificato in SOGEI
                SendSicknessNoteRequest request = new SendSicknessNoteRequest();
                request.AslCode = aslCode;
                request.RegionCode = regionCode;
                request.SicknessNote = note;
                request.Patient = patient;
                SogeiClient client = new SogeiClient();
                SendSicknessNoteResponse response = client.SendSicknessNote(request);
                // The protocol id from the response is what later qualifies the note for
                // SendFromQueue and for ReadByProtocolId.
                note.ProtocolId = response.IdCertificato;
                note.ReceiptDate = response.ReceiptDate;

                // Invio certificato in cloud
                if (Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName).IsLogged()) {
                    // The note is saved first, so the protocol id is stored before the cloud
                    // attempt starts; SendToCloud saves again afterwards.
                    Save(note);
                    SendToCloud(note, patient);
                }

            }
            finally
            {
                MessagingCenter.Send<object, string>(ApplicationController.Current, Messages.LongRunningProcessStopped, "Sending SicknessNote");
            }
        }
        

        /// <summary>
        /// Asks the remote service for the patient's certificates by tax code; this reads nothing
        /// from the local store.
        /// </summary>
        public IEnumerable<SicknessNoteMEF> MEFSentByPatient(Patient patient, string regionCode, string aslCode)
        {
            SogeiClient client = new SogeiClient();
            return client.ListaCertificati(patient.TaxCode, regionCode, aslCode);
        }

        /// <summary>
        /// Returns the locally stored notes for the patient's record that have a protocol id,
        /// newest LastModifiedDate first. On a query error it logs and returns an empty list
        /// instead of throwing.
        /// </summary>
        public IEnumerable<SicknessNoteRete> DeviceSentByPatient(Patient patient, string regionCode, string aslCode)
        {
            try {
                return ConnectionProvider.Get(Databases.ClinicalRecords).Query<SicknessNoteRete>("SELECT * FROM SicknessNoteRete WHERE PatientRecord = ? and ProtocolId IS NOT NULL order by LastModifiedDate desc", patient.RecordId);
            }
            catch (Exception e) {
                Console.WriteLine(e.ToString());
                return new List<SicknessNoteRete>();
            }
            
        }
        /// <summary>
        /// Gives null when no note has this protocol id, and MarkAsCancelled relies on that.
        /// </summary>
        public SicknessNoteRete ReadByProtocolId(string protocolId)
        {
            return ConnectionProvider.Get(Databases.ClinicalRecords).Find<SicknessNoteRete>(note => note.ProtocolId == protocolId);
        }

        /// <summary>
        /// InsertOrReplace replaces any existing row with the same primary key, so calling it
        /// repeatedly on one note is harmless. Errors are only reported, so callers cannot tell
        /// whether the save worked.
        /// </summary>
        public void Save(SicknessNoteRete note)
        {
            try {
                ConnectionProvider.Get(Databases.ClinicalRecords).InsertOrReplace(note);
            }
            catch (Exception exc) {
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
            }
        }

        /// <summary>
        /// Submits a cancellation remotely and returns its id and receipt date through the out
        /// parameters. It leaves local data untouched; MarkAsCancelled is the separate local step.
        /// </summary>
        public void RequestCancel(string protocolId, Patient patient, string regionCode, string aslCode, out string idAnnullamento, out DateTime dataRicezioneAnnullamento)
        {
            CancelSicknessNoteRequest request = new CancelSicknessNoteRequest();
            request.AslCode = aslCode;
            request.RegionCode = regionCode;
            request.ProtocolId = protocolId;
            request.Patient = patient;
            SogeiClient client = new SogeiClient();
            CancelSicknessNoteResponse response = client.CancelSicknessNote(request);
            idAnnullamento = response.IdAnnullamento;
            dataRicezioneAnnullamento = response.DataRicezione;
        }

        /// <summary>
        /// Flags the local note as deleted, which also removes it from SendFromQueue. The
        /// cancellation id and date overwrite stored values only when they are supplied. An unknown
        /// protocol id does nothing.
        /// </summary>
        public void MarkAsCancelled(string protocolId, string idAnnullamento = null, DateTime? dataRicezioneAnnullamento = null)
        {
            SicknessNoteRete note = this.ReadByProtocolId(protocolId);
            if (note != null) {
                note.Deleted = true;
                if (idAnnullamento != null)
                    note.DeleteId = idAnnullamento;
                if (dataRicezioneAnnullamento != null)
                    note.DeleteDate = dataRicezioneAnnullamento.Value;
                Save(note);
            }
        }

        /// <summary>
        /// A temporary certificate is a note for this patient record that has no protocol id yet.
        /// Returns null when there is none or when the lookup fails.
        /// </summary>
        public SicknessNoteRete ReadTemporaryCertificate(Patient patient)
        {
            SicknessNoteRete certificatoTemporaneo = null;
            try
            {
                certificatoTemporaneo = ConnectionProvider.Get(Databases.ClinicalRecords)
                    .Find<SicknessNoteRete>(x => x.ProtocolId == null && x.PatientRecord == patient.RecordId);
            }
            catch (Exception exc)
            {
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
            }
            return certificatoTemporaneo;
        }

        /// <summary>
        /// Deletes every note for the patient record that has no protocol id, not just the first
        /// one. Errors are reported, not thrown.
        /// </summary>
        public void DeleteTemporaryCertificate(Patient patient)
        {
            try {
                SQLiteConnection connection = ConnectionProvider.Get(Databases.ClinicalRecords);
                connection
                .Table<SicknessNoteRete>()
                .Where(x => x.ProtocolId == null && x.PatientRecord == patient.RecordId)
                .ForEach(x => connection.Delete(x));
            }
            catch (Exception exc){
                MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, exc);
            }
        }
    }
}
