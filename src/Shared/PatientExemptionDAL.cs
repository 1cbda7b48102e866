/*
 * Returns the stored exemptions attached to one patient record by exact PatientRecordId match, or
 * an empty sequence when there are none.
 */
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core.Model;
using System.Collections.Generic;

namespace cyriLia.Certificati.Shared
{
    public class PatientExemptionDAL : DAL<PatientExemption>
    {
        public static IEnumerable<PatientExemption> GetExemptionsByPatientRecord(string patientRecordId)
        {
            return ConnectionProvider.Get(Databases.AppData).Query<PatientExemption>("SELECT * FROM PatientExemption WHERE PatientRecordId = ?", patientRecordId);
        }
    }
}
