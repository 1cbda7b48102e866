/*
 * Holds the patient shown on a patient page and formats its name, birth date and availability
 * address. It also returns the patient's picture bytes, decompressing them when they are gzip
 * data. Commit saves the residence postal code through PatientManager when the patient has an Id,
 * then navigates back, handing the patient to the previous page.
 */
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace cyriLia.Certificati.Core.ViewModels
{
    public class PatientViewModel : ViewModelBase
    {
        private Patient _patient;
          
        /// <summary>
        /// The current patient.
        /// </summary>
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

        public string DisplayBirthday
        {
            get
            {
                // Every display property returns "" when no patient is set.
                return _patient != null ? "nato il " + Patient.DateOfBirth.AdjustDateOfBirth() : "";
            }
        }

        public string DisplayName
        {
            get
            {
                return _patient != null ? Patient.Surname + " " + Patient.Name : "";
            }
        }

        public string DisplayAvailabilityAddress
        {
            get
            {
                if (_patient == null || String.IsNullOrEmpty(Patient.AvailabilityCity))
                {
                    return "";
                }

                // Formatted as postal code, city, then province in parentheses: "P", "C", "R"
                // gives "P C (R)". The result stays empty unless the city is set.
                return String.Format("{0} {1} ({2})", Patient.AvailabilityPostalCode, Patient.AvailabilityCity, Patient.AvailabilityProvince);
            }
        }

        public byte[] GetPatientImage()
        {
            byte[] pictureData = Patient.Picture;
            if (pictureData != null && pictureData.Length > 0)
            {
                try
                {
                    // Every gzip stream opens with the bytes 31 and 139, so only such data is
                    // decompressed. Anything else is returned unchanged.
                    if ((pictureData[0] == 31) && (pictureData[1] == 139))
                    {
                        using (var compress = new GZipStream(new MemoryStream(pictureData), CompressionMode.Decompress))
                        {
                            byte[] buffer = new byte[4096];

                            using (var memStr = new MemoryStream())
                            {
                                int count = 0;
                                // Reads in 4096-byte chunks until Read returns 0, appending each
                                // chunk to the output stream.
                                do
                                {
                                    count = compress.Read(buffer, 0, 4096);
                                    if (count > 0)
                                        memStr.Write(buffer, 0, count);
                                }
                                while (count > 0);

                                // pictureData is replaced only after the whole stream has been
                                // read. If decompression throws, the catch leaves the original
                                // bytes to be returned; a one-byte array throws on pictureData[1]
                                // and is returned as it is.
                                pictureData = memStr.ToArray();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return pictureData;
        }

        public void Commit()
        {
            // Without an Id the postal code is not saved, but navigation back still happens.
            if (Patient != null && !string.IsNullOrEmpty(Patient.Id))
            {
                // Aggiorna il CAP del paziente, solo se Patient.Id è valorizzato
                PatientManager pm = new PatientManager();
                pm.UpdatePostalCode(Patient.Id, Patient.ResidencePostalCode);
            }

            var arguments = new System.Collections.Generic.Dictionary<string, object>();
            arguments.Add(Pages.Arguments.Patient, Patient);
            // The possibly edited patient is returned to the previous page under the shared
            // patient key.
            ApplicationController.Current.NavigateBack(arguments);
        }
    }
}
