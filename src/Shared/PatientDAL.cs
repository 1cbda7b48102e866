/*
 * Reads patients for one practitioner by joining Patient to PatientRecord on OwnerId, and exposes
 * the record id as RecordId.
 */
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core.Model;
using System.Collections.Generic;
using System.Linq;

namespace cyriLia.Certificati.Shared
{
    public class PatientDAL : DAL<Patient>
    {
        /// <summary>
        /// Returns only summary columns. A patient with several records owned by the same
        /// practitioner appears once per record.
        /// </summary>
        public static IEnumerable<Patient> ReadByPractitioner(string practitionerId)
        {
            return ConnectionProvider.Get(Databases.AppData).Query<Patient>(
                "SELECT Patient.Id, Patient.Name, Patient.Surname, Patient.DateOfBirth, PatientRecord.Id AS 'RecordId' FROM Patient INNER JOIN PatientRecord ON Patient.Id = PatientRecord.PatientId WHERE PatientRecord.OwnerId = ?",
                practitionerId
            );
        }

        /// <summary>
        /// Returns null when the record does not exist or belongs to another practitioner.
        /// </summary>
        public static Patient ReadByPatientRecord(string practitionerId, string patientRecordId)
        {
            return ConnectionProvider.Get(Databases.AppData).Query<Patient>(
                "SELECT Patient.*, PatientRecord.Id AS 'RecordId' FROM Patient INNER JOIN PatientRecord ON Patient.Id = PatientRecord.PatientId WHERE PatientRecord.OwnerId = ? AND PatientRecord.Id = ?",
                practitionerId, patientRecordId
            ).FirstOrDefault();
        }
    }
}
