/*
 * Builds an XML monitoring report about one synchronization run and posts it to the
 * "monitoring/synchronization" path through NvcClient. Send first gathers device facts from the
 * IDeviceInfo service. It then counts rows and finds the newest LastPublishedDate in four tables
 * of the AppData database and one table of the ClinicalRecords database. These values and the
 * MonitorInfo values become key/value entry elements inside a namespaced envelope, which is saved
 * to a memory stream and posted. SendAsync does the same work on the thread pool, and any failure
 * leaves Send as a MonitorException.
 */
using cyriLia.Certificati.Core.Client;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core.Model;
using SQLite;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace cyriLia.Certificati.Core
{
  public class MonitorClient
  {
    /// <summary>
    /// Runs Send on a thread-pool thread, so a MonitorException thrown there faults the returned
    /// task and is rethrown when the caller awaits it.
    /// </summary>
    public static Task SendAsync(MonitorInfo monitorInfo) => Task.Run(() => Send(monitorInfo));

    public static void Send(MonitorInfo monitorInfo)
    {
      // Any failure in the body is rethrown as MonitorException with the original as inner
      // exception, so callers need to catch only that one type. This covers a null monitorInfo or
      // Practitioner, a query error and a posting error.
      try
      {
        // Device values are read once here because archiveId appears twice in the envelope, and
        // deviceId appears in both the properties and the envelope.
        IDeviceInfo service = ApplicationController.Current.GetService<IDeviceInfo>();
        string archiveId = service.ArchiveId;
        string deviceId = service.DeviceId;
        string deviceName = service.DeviceName;
        string applicationName = service.ApplicationName;
        string os = service.OS;
        string osVersion = service.OSVersion;
        string osArchitecture = service.OSArchitecture;
        // This full id fills the practitioner id entry and both relationship ref-ids, while the
        // plain Practitioner.Id goes to slave.username.
        string practitionerId = monitorInfo.Practitioner.GetFullPractitionerId();
        // Count and ToList run their queries immediately, so every AppData value is settled before
        // connection is pointed at the ClinicalRecords database below.
        SQLiteConnection connection = ConnectionProvider.Get(Databases.AppData);
        int patientCount = connection.Table<Patient>().Count();
        // Sorting by LastPublishedDate descending with Take(1) loads only the newest row. ToList
        // materializes that row so the projection to its date runs in memory, with
        // DateTime.MinValue given as the fallback for an empty table.
        DateTime lastPatientDate = connection.Table<Patient>().OrderByDescending(p => p.LastPublishedDate).Take(1).ToList().Select(p => p.LastPublishedDate).FirstOrDefault(() => DateTime.MinValue);
        int patientRecordCount = connection.Table<PatientRecord>().Count();
        DateTime lastPatientRecordDate = connection.Table<PatientRecord>().OrderByDescending(p => p.LastPublishedDate).Take(1).ToList().Select(p => p.LastPublishedDate).FirstOrDefault(() => DateTime.MinValue);
        int patientExemptionCount = connection.Table<PatientExemption>().Count();
        DateTime lastPatientExemptionDate = connection.Table<PatientExemption>().OrderByDescending(p => p.LastPublishedDate).Take(1).ToList().Select(p => p.LastPublishedDate).FirstOrDefault(() => DateTime.MinValue);
        int practitionerCount = connection.Table<Practitioner>().Count();
        DateTime lastPractitionerDate = connection.Table<Practitioner>().OrderByDescending(p => p.LastPublishedDate).Take(1).ToList().Select(p => p.LastPublishedDate).FirstOrDefault(() => DateTime.MinValue);
        connection = ConnectionProvider.Get(Databases.ClinicalRecords);
        int sicknessNoteCount = connection.Table<SicknessNoteRete>().Count();
        DateTime lastSicknessNoteDate = connection.Table<SicknessNoteRete>().OrderByDescending(p => p.LastPublishedDate).Take(1).ToList().Select(p => p.LastPublishedDate).FirstOrDefault(() => DateTime.MinValue);
        // The two version entries below both carry this same value.
        string syncVersion = "Certificati/" + service.ApplicationVersion;
        // All practitioner keys are built from this block index. For example,
        // clinicalRecordsPrefix + ".sicknessnote.size" gives
        // practitioner.1.domain.clinicalrecords.sicknessnote.size.
        const string practitionerPrefix = "practitioner.1";
        string clinicalRecordsPrefix = practitionerPrefix + ".domain.clinicalrecords";
        string patientRegistryPrefix = practitionerPrefix + ".domain.patientregistry";
        string secretsPrefix = practitionerPrefix + ".domain.secrets";
        string personnelRegistryPrefix = practitionerPrefix + ".domain.personnelregistry";
        string lastSynchronizationPrefix = practitionerPrefix + ".last.synchronization";
        // The braces make this an expanded XName, so namespacePrefix + a local name puts the
        // element in that namespace. Elements built without it, such as ref-id, have no namespace
        // and are saved with xmlns="" under a namespaced parent.
        const string namespacePrefix = "{urn:hcp.valvivex.it}";
        // Each entry's key attribute names the property and its text holds the value. A null
        // value, such as an absent device name, leaves that entry empty instead of failing.
        XElement content = new XElement("properties");
        content.Add(new XElement("entry", new XAttribute("key", "client.id"), deviceName));
        content.Add(new XElement("entry", new XAttribute("key", "device.id"), deviceId));
        content.Add(new XElement("entry", new XAttribute("key", "os.name"), os));
        content.Add(new XElement("entry", new XAttribute("key", "os.version"), osVersion));
        content.Add(new XElement("entry", new XAttribute("key", "os.arch"), osArchitecture));
        content.Add(new XElement("entry", new XAttribute("key", "copernico.version"), syncVersion));
        content.Add(new XElement("entry", new XAttribute("key", "sync.version"), syncVersion));
        content.Add(new XElement("entry", new XAttribute("key", "slave.application.name"), applicationName));
        content.Add(new XElement("entry", new XAttribute("key", "slave.username"), monitorInfo.Practitioner.Id));
        content.Add(new XElement("entry", new XAttribute("key", practitionerPrefix + ".id"), practitionerId));
        content.Add(new XElement("entry", new XAttribute("key", practitionerPrefix + ".practitioner.name"), monitorInfo.Practitioner.Name + " " + monitorInfo.Practitioner.Surname));
        content.Add(new XElement("entry", new XAttribute("key", personnelRegistryPrefix + ".category"), "Personnel"));
        content.Add(new XElement("entry", new XAttribute("key", personnelRegistryPrefix + ".personnel.size"), practitionerCount));
        // XmlConvert.ToString applies the shared message format, so an empty table reports
        // DateTime.MinValue written in that same format.
        content.Add(new XElement("entry", new XAttribute("key", personnelRegistryPrefix + ".personnel.last.modified.date"), XmlConvert.ToString(lastPractitionerDate, Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", patientRegistryPrefix + ".category"), "Patient"));
        content.Add(new XElement("entry", new XAttribute("key", patientRegistryPrefix + ".patient.size"), patientCount));
        content.Add(new XElement("entry", new XAttribute("key", patientRegistryPrefix + ".patient.last.modified.date"), XmlConvert.ToString(lastPatientDate, Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", secretsPrefix + ".category"), "PatientRecord"));
        content.Add(new XElement("entry", new XAttribute("key", secretsPrefix + ".patientrecord.size"), patientRecordCount));
        content.Add(new XElement("entry", new XAttribute("key", secretsPrefix + ".patientrecord.last.modified.date"), XmlConvert.ToString(lastPatientRecordDate, Constants.MessageDateTimeFormat)));
        // This category lists two record types, so a size and a date entry follow for each of
        // them.
        content.Add(new XElement("entry", new XAttribute("key", clinicalRecordsPrefix + ".category"), "PatientExemption,SicknessNote"));
        content.Add(new XElement("entry", new XAttribute("key", clinicalRecordsPrefix + ".patientexemption.size"), patientExemptionCount));
        content.Add(new XElement("entry", new XAttribute("key", clinicalRecordsPrefix + ".patientexemption.last.modified.date"), XmlConvert.ToString(lastPatientExemptionDate, Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", clinicalRecordsPrefix + ".sicknessnote.size"), sicknessNoteCount));
        content.Add(new XElement("entry", new XAttribute("key", clinicalRecordsPrefix + ".sicknessnote.last.modified.date"), XmlConvert.ToString(lastSicknessNoteDate, Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".time.start"), monitorInfo.Start.AsString(Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".time.finish"), monitorInfo.Finish.AsString(Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".time.successful"), monitorInfo.LastSuccessful.AsString(Constants.MessageDateTimeFormat)));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".created"), monitorInfo.Created));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".updated"), monitorInfo.Updated));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".deleted"), monitorInfo.Deleted));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".failed"), monitorInfo.Failed));
        content.Add(new XElement("entry", new XAttribute("key", lastSynchronizationPrefix + ".status"), monitorInfo.Status));
        // error.message is added only when there is text, so a run without an error has no such
        // key at all rather than an empty entry.
        if (!string.IsNullOrEmpty(monitorInfo.ErrorMessage))
          content.Add(new XElement("entry", new XAttribute("key", "error.message"), monitorInfo.ErrorMessage));
        // The properties sit inside a synchronization element in its own monitoring namespace,
        // which the content element names again in its model attribute.
        XElement resourceContent = new XElement("{urn:hcp.valvivex.it:monitoring}synchronization");
        resourceContent.Add(content);
        XElement contentElement = new XElement(namespacePrefix + "content", new XAttribute("type", "application/xml"), new XAttribute("model", "urn:hcp.valvivex.it:monitoring"), resourceContent);
        XElement entryElement = new XElement(namespacePrefix + "entry");
        entryElement.Add(new XElement(namespacePrefix + "category", new XAttribute("node", "Synchronization")));
        // The id is a fixed URN prefix followed by archiveId, so every report from one archive
        // carries the same id.
        entryElement.Add(new XElement(namespacePrefix + "id", "urn:rete.valvivex.it:monitoring:synchronization:" + archiveId));
        entryElement.Add(new XElement(namespacePrefix + "device-id", deviceId));
        entryElement.Add(new XElement(namespacePrefix + "archive-id", archiveId));
        entryElement.Add(new XElement(namespacePrefix + "relationship", new XAttribute("node", "Owner"), new XElement("ref-id", practitionerId)));
        entryElement.Add(new XElement(namespacePrefix + "relationship", new XAttribute("node", "Author"), new XElement("ref-id", practitionerId)));
        entryElement.Add(new XElement(namespacePrefix + "status", new XAttribute("node", "urn:rete.valvivex.it:metadata:status:Active")));
        entryElement.Add(contentElement);
        XDocument xdocument = new XDocument(entryElement);
        // The document is serialized into an in-memory stream, which is handed to NvcClient.Post
        // along with the relative path.
        MemoryStream memoryStream = new MemoryStream();
        xdocument.Save(memoryStream);
        new NvcClient().Post("monitoring/synchronization", memoryStream);
      }
      catch (Exception ex)
      {
        // Only the message and the inner exception are carried over; the original exception type
        // stays reachable through InnerException.
        throw new MonitorException(ex.Message, ex);
      }
    }
  }
}
