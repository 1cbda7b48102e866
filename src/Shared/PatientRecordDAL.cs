/*
 * Reads every stored PatientRecord of one patient by exact match, so the id must be in the
 * lowercase form LoadFromXml stores.
 */
using cyriLia.Certificati.Code.Data;
using System.Collections.Generic;

namespace cyriLia.Certificati.Shared
{
    public class PatientRecordDAL : DAL<PatientRecord>
    {
        public static IEnumerable<PatientRecord> GetPatientRecordsByPatient(string patientId)
        {
            return ConnectionProvider.Get(Databases.AppData).Query<PatientRecord>(
                "SELECT * FROM PatientRecord WHERE PatientId = ?",
                patientId
            );
        }
    }
}
