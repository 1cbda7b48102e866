using System.Collections.Generic;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Shared;

namespace cyriLia.Certificati.Core.Business
{
    /// <summary>
    /// Pazienti del medico collegato.
    /// </summary>
    public class PatientManager
    {
        public IEnumerable<Patient> GetAllPatients()
        {
            return PatientDAL.ReadByPractitioner(PractitionerId());
        }

        /// <summary>
        /// The postal code set on the device takes the place of the one from the cloud.
        /// </summary>
        public Patient ReadByPatientRecord(string patientRecordId)
        {
            var patient = PatientDAL.ReadByPatientRecord(PractitionerId(), patientRecordId);
            if (patient != null)
            {
                var postalCode = ConnectionProvider.Get(Databases.AppData).Find<PatientPostalCode>(patient.Id);
                if (postalCode != null)
                    patient.ResidencePostalCode = postalCode.PostalCode;
            }
            return patient;
        }

        public void UpdatePostalCode(string patientId, string postalCode)
        {
            ConnectionProvider.Get(Databases.AppData).InsertOrReplace(new PatientPostalCode { Id = patientId, PatientId = patientId, PostalCode = postalCode });
        }

        private static string PractitionerId()
        {
            return Context.Current.GetCurrentPractitioner()?.Id.ToLowerInvariant();
        }
    }
}
