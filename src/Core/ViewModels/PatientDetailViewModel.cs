/*
 * Presents one patient on a detail page, turning its raw fields into display strings and
 * navigation actions. Assigning Patient clears the cached address and rebuilds Phones from the
 * normalized home, mobile and work numbers before raising the change notification. DisplayAddress
 * is built lazily from the residence fields and cached until the patient changes. Each action
 * method puts its values into an argument dictionary and passes it to
 * ApplicationController.Current.NavigateTo with the matching page identifier.
 */
namespace cyriLia.Certificati.Core.ViewModels
{
    using Model;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class PatientDetailViewModel : ViewModelBase
    {
        private Patient _patient;
        private ObservableCollection<KeyValuePair<string, string>> _phones;
        private string _displayAddress;

        public string SelectedPhone
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public Patient Patient
        {
            get
            {
                return _patient;
            }
            set
            {
                // Assigning the same instance again does nothing: phones are not rebuilt and no
                // notification is raised.
                if (value == _patient)
                {
                    return;
                }

                _patient = value;
                // The cached address belongs to the previous patient, so it must be cleared before
                // anything reads DisplayAddress.
                _displayAddress = null;
                // Patient must not be null here, because CompletePatient reads the phone
                // properties, which dereference it. Phones is rebuilt before listeners hear about
                // the new patient.
                CompletePatient();
                OnPropertyChanged();
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> Phones
        {
            get
            {
                return _phones;
            }

            set
            {
                if (value == _phones)
                {
                    return;
                }

                _phones = value;
                OnPropertyChanged();
            }
        }

        public string DisplayDateOfBirth
        {
            get
            {
                return "nato il " + Patient.DateOfBirth.AdjustDateOfBirth();
            }
        }

        public string DisplayName
        {
            get
            {
                return Patient.Surname + " " + Patient.Name;
            }
        }

        public string DisplayHomePhone
        {
            get
            {
                // The separators "/", " " and "-" are removed, so "06/12 34-5" becomes "0612345".
                // Null or empty values are returned unchanged.
                return string.IsNullOrEmpty(Patient.HomePhone) ? Patient.HomePhone : Patient.HomePhone.Replace(new[] { "/", " ", "-" }, "");
            }
        }

        public string DisplayMobilePhone
        {
            get
            {
                return string.IsNullOrEmpty(Patient.MobilePhone) ? Patient.MobilePhone : Patient.MobilePhone.Replace(new[] { "/", " ", "-" }, "");
            }
        }

        public string DisplayWorkPhone
        {
            get
            {
                return string.IsNullOrEmpty(Patient.WorkPhone) ? Patient.WorkPhone : Patient.WorkPhone.Replace(new[] { "/", " ", "-" }, "");
            }
        }

        public string DisplayAddress
        {
            get
            {
                // The address is computed only while the cache is empty, so an all-empty result is
                // recomputed on each read.
                if (string.IsNullOrEmpty(_displayAddress))
                {
                    string[] searchCriteria = new[] { Patient.ResidenceAddress, Patient.ResidenceCity, Patient.ResidencePostalCode, Patient.ResidenceProvince };

                    if (searchCriteria.Any(c => !string.IsNullOrEmpty(c)))
                    {
                        // Empty parts are skipped and the rest are joined with ", " in the order
                        // address, city, postal code, province: "A", "", "P", "R" gives "A, P, R".
                        // The Any check stops Aggregate from throwing on an empty sequence.
                        _displayAddress = searchCriteria.Where(c => !string.IsNullOrEmpty(c)).Aggregate((c, n) => c + ", " + n);
                    }
                }

                // Returns "" rather than null when no residence field is set.
                return _displayAddress ?? (_displayAddress = "");
            }
        }

        private void CompletePatient()
        {
            // The labels are the dictionary keys, and only non-empty numbers are added, so the
            // collection holds zero to three entries.
            var phones = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(DisplayHomePhone))
            {
                phones.Add("Casa", DisplayHomePhone);
            }

            if (!string.IsNullOrEmpty(DisplayMobilePhone))
            {
                phones.Add("Cellulare", DisplayMobilePhone);
            }

            if (!string.IsNullOrEmpty(DisplayWorkPhone))
            {
                phones.Add("Lavoro", DisplayWorkPhone);
            }

            // A new collection is assigned so the Phones setter raises its change notification.
            Phones = new ObservableCollection<KeyValuePair<string, string>>(phones);
        }

        /// <summary>
        /// Display the address of this patient on a map.
        /// </summary>
        public void ShowMap()
        {
            // There is nothing to show when every residence field is empty.
            if (string.IsNullOrEmpty(DisplayAddress))
            {
                return;
            }

            var arguments = new Dictionary<string, object>();
            arguments.Add("map_address", DisplayAddress);
            ApplicationController.Current.NavigateTo(Pages.Identifiers.Map, arguments);
        }

        /// <summary>
        /// Call the given or the selected phone number of this patient.
        /// </summary>
        public void ExecuteCall(string phoneNumber = null)
        {
            var arguments = new Dictionary<string, object>();
            // An explicit number takes precedence over SelectedPhone. Navigation still happens if
            // both are null.
            arguments.Add("phone_number", phoneNumber ?? SelectedPhone);
            ApplicationController.Current.NavigateTo(Pages.Identifiers.Phone, arguments);
        }

        /// <summary>
        /// Compose e-mail to this patient.
        /// </summary>
        public void ComposeMail()
        {
            // No mail is composed without an address. The subject and body start empty.
            if (string.IsNullOrEmpty(Patient.Email))
            {
                return;
            }

            var arguments = new Dictionary<string, object>();
            arguments.Add("email_address", Patient.Email);
            arguments.Add("email_subject", "");
            arguments.Add("email_body", "");

            ApplicationController.Current.NavigateTo(Pages.Identifiers.SendMail, arguments);
        }

        /// <summary>
        /// Show sent sickness notes of this Patient.
        /// </summary>
        public void ShowSentSicknessNotes()
        {
            var arguments = new Dictionary<string, object>();
            // The whole patient object is passed under the shared patient argument key.
            arguments.Add(Pages.Arguments.Patient, Patient);
            ApplicationController.Current.NavigateTo(Pages.Identifiers.SicknessNotesSent, arguments);
        }
    }
}
