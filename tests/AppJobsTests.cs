// The jobs that need no server: start, access code, unlock, patient list filter, worker's data,
// certificate validation; through the view models and DALs as the app joins them.
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Shared;
using Xunit;

namespace cyriLia.Certificati.Tests
{
    public class AppJobsTests
    {
        /// <summary>
        /// Builds the practitioner the helpers save and sign in. Its id is also the owner and
        /// author id that AddPatient writes on each record.
        /// </summary>
        internal static Practitioner Doctor() => new Practitioner { Id = "p001", Name = "Mario", Surname = "Bianchi", AslCode = "201", RegionCode = "120" };

        /// <summary>
        /// Saves a patient and a record for it, both under the fixed practitioner id, then reads
        /// the patient back through the manager by record id. The record id is the patient id with
        /// an r prefix, so a1 gives ra1. The postal code starts empty, so a later value can be seen
        /// to stick.
        /// </summary>
        internal static Patient AddPatient(string id, string name, string surname, string taxCode = "RSSMRA80A01H501U")
        {
            DAL<Patient>.Save(new Patient { Id = id, Name = name, Surname = surname, TaxCode = taxCode, ResidenceAddress = "Via Roma 1", ResidenceCity = "ROMA", ResidencePostalCode = "" });
            DAL<PatientRecord>.Save(new PatientRecord { Id = "r" + id, PatientId = id, OwnerId = "p001", AuthorId = "p001" });
            return new PatientManager().ReadByPatientRecord("r" + id);
        }

        /// <summary>
        /// Stores the practitioner first, then signs in under the same id that AddPatient writes as
        /// owner and author.
        /// </summary>
        internal static void SignInDoctor()
        {
            PractitionerDAL.Save(Doctor());
            TestApp.SignIn("p001");
        }

        [Fact]
        public void Start_InitBuildsTheDatabasesAndPointsTheCloudAtTheHost()
        {
            // The host is set without a scheme. The assertion below shows that Start turns it into
            // the master base address by adding http and a trailing slash.
            TestApp.Start(app => app.AppSettings.Set(Constants.Settings.HostName, "127.0.0.1:9"));

            Assert.Equal("http://127.0.0.1:9/", Constants.Master.BaseAddress);
            // Start leaves the base database file on disk and the app data and clinical record
            // tables present but empty.
            Assert.True(File.Exists(ConnectionProvider.GetDatabasePath(Databases.Base)));
            Assert.Equal(0, ConnectionProvider.Get(Databases.AppData).Table<Patient>().Count());
            Assert.Equal(0, ConnectionProvider.Get(Databases.ClinicalRecords).Table<SicknessNoteRete>().Count());

            // A data file that is no database is made again, with all its tables.
            ConnectionProvider.ClearPool();
            // The pool is cleared first so that the next Get opens the file again rather than an
            // open connection. The file is then overwritten with plain text.
            File.WriteAllText(ConnectionProvider.GetDatabasePath(Databases.AppData), "no database here");
            // This table was not read before the file was spoiled, so a count of zero shows that
            // it was created in the rebuilt file.
            Assert.Equal(0, ConnectionProvider.Get(Databases.AppData).Table<PatientPostalCode>().Count());
        }

        [Fact]
        public void SetAccessCode_RefusesShortOrUnconfirmedCodesAndSavesAGoodOne()
        {
            var app = TestApp.Start();
            // Five characters is under the six-character minimum, so Save stops on the length rule
            // even though both fields match.
            var vm = new SetAccessCodeViewModel { AccessCode = "12345", AccessCodeConfirmation = "12345" };
            vm.Save();
            Assert.Equal("Impostare un codice valido di minimo sei caratteri alfanumerici", vm.ErrorMessage);

            // These codes are long enough but differ, so the mismatch message comes next and no
            // code is stored.
            vm.AccessCode = "segreto1";
            vm.AccessCodeConfirmation = "segreto2";
            vm.Save();
            Assert.Equal("Il codice di accesso e il codice di conferma non corrispondono", vm.ErrorMessage);
            Assert.False(app.AccessCodes.HasAccessCode());

            // With two matching codes of six or more characters, Save stores the code, clears the
            // error and opens the patient list as the last page.
            vm.AccessCodeConfirmation = "segreto1";
            vm.Save();
            Assert.False(vm.HasError);
            Assert.True(app.AccessCodes.IsAccessCodeValid("segreto1"));
            Assert.Equal(Pages.Identifiers.Patients, app.Pages.Last);
        }

        [Fact]
        public void Unlock_FiveWrongCodesWipeTheDataAndLogOut()
        {
            var app = TestApp.Start();
            // The code is set before signing in and adding a patient, so the wipe below has an
            // account and data to remove.
            app.AccessCodes.SetAccessCode("segreto1");
            SignInDoctor();
            AddPatient("a1", "Maria", "Rossi");
            var unlocked = 0;
            var vm = new AccessCodeViewModel();
            vm.Unlocked += (s, e) => unlocked++;

            // One wrong code leaves four of five tries. The right code then raises Unlocked once
            // and resets the retry count to zero.
            vm.AccessCode = "sbagliato";
            vm.Unlock();
            Assert.Equal("Codice non valido. Hai altri 4 tentativi disponibili. Riprova.", vm.ErrorMessage);
            vm.AccessCode = "segreto1";
            vm.Unlock();
            Assert.Equal(1, unlocked);
            Assert.Equal(0, vm.NumberOfRetry);

            // Counting restarts after the reset. Four wrong codes leave one try, and the fifth
            // asks for a new activation and sets the delete and not-logged flags to 1.
            vm.AccessCode = "sbagliato";
            for (var i = 0; i < 4; i++)
                vm.Unlock();
            Assert.Equal("Codice non valido. Hai ancora un tentativo disponibile. Riprova.", vm.ErrorMessage);
            vm.Unlock();
            Assert.StartsWith("Codice non valido. Sarà ora necessario effettuare una nuova attivazione", vm.ErrorMessage);
            Assert.Equal("1", app.AppSettings.Get(Constants.Settings.DeleteDB));
            Assert.Equal("1", app.AppSettings.Get(Constants.Settings.NotLogged));

            // The next Init acts on the flags: it removes the cloud account, empties the patient
            // table and resets the delete flag to empty.
            ApplicationController.Current.Init();
            Assert.Null(Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName));
            Assert.Equal(0, ConnectionProvider.Get(Databases.AppData).Table<Patient>().Count());
            Assert.Equal("", app.AppSettings.Get(Constants.Settings.DeleteDB));
        }

        [Fact]
        public async Task PatientList_FilterFindsByNameOrSurnameAndBearsAPatientWithoutSurname()
        {
            TestApp.Start();
            SignInDoctor();
            AddPatient("a1", "Maria", "Rossi");
            AddPatient("a2", "Luca", "Verdi");
            // A patient with a null surname must still load and be grouped, under the empty key.
            AddPatient("a3", "Anna", null);
            // The network flag is off because no cloud server runs for these tests, so the list is
            // loaded from local data.
            Android.Net.ConnectivityManager.IsNetworkOn = false;
            var vm = new PatientsViewModel();
            // LoadAsync is not awaited. The loop polls IsLoading every 50 ms for at most 5
            // seconds.
            vm.LoadAsync(false);
            for (var i = 0; i < 100 && vm.IsLoading == true; i++)
                await Task.Delay(50);

            // Groups are keyed by the surname's first letter: R, V, and the empty key for the
            // patient without a surname.
            Assert.Equal(new[] { "", "R", "V" }, vm.GroupedPatients.Select(g => g.Key).OrderBy(k => k));
            // The filter matches part of the name or surname regardless of case. ross finds a
            // surname, and ANNA finds the name of the patient without a surname.
            vm.FilterText = "ross";
            Assert.Equal("Maria", Assert.Single(vm.SearchResult).Name);
            vm.FilterText = "ANNA";
            Assert.Equal("a3", Assert.Single(vm.SearchResult).Id);
        }

        [Fact]
        public void EditWorker_PostalCodeIsKeptOnTheDevice()
        {
            var app = TestApp.Start();
            SignInDoctor();
            var patient = AddPatient("a1", "Maria", "Rossi");
            patient.ResidencePostalCode = "00044";

            // Commit must hand the same patient instance back to the calling page and write the
            // changed postal code to local data, read back here through record ra1.
            new PatientViewModel { Patient = patient }.Commit();

            Assert.Same(patient, app.Pages.Returned.Single()[Pages.Arguments.Patient]);
            Assert.Equal("00044", new PatientManager().ReadByPatientRecord("ra1").ResidencePostalCode);
        }

        [Fact]
        public async Task NewCertificate_ValidationNamesWhatIsMissing()
        {
            TestApp.Start();
            // The patient has the residence fields the checks need, but no diagnosis is chosen, so
            // the diagnosis is the failure named.
            var vm = new CertificateViewModel { Patient = new Patient { Name = "Maria", Surname = "Rossi", TaxCode = "RSSMRA80A01H501U", ResidenceAddress = "Via Roma 1", ResidenceCity = "ROMA" } };
            Assert.Equal("Inserire la diagnosi", Assert.Throws<Exception>(() => vm.Validate()).Message);
            // The silent form does not throw on the same missing diagnosis.
            vm.Validate(silent: true);

            // Choosing the single problem that matches influenza fills the diagnosis note with its
            // description, and Validate then passes.
            vm.SelectedProblem = ProblemDAL.GetProblemsByFilter("influenza").Single();
            Assert.Equal("INFLUENZA CON ALTRE MANIFESTAZIONI RESPIRATORIE", vm.DiagnosisNote);
            vm.Validate();

            // An empty residence city fails once the diagnosis is set, and a null patient gives
            // its own message.
            vm.Patient.ResidenceCity = "";
            Assert.Equal("E' necessario impostare la città di residenza del paziente", Assert.Throws<Exception>(() => vm.Validate()).Message);
            vm.Patient = null;
            Assert.Equal("Nessun paziente selezionato. Impossibile inviare il certificato.", Assert.Throws<Exception>(() => vm.Validate()).Message);
            // SendAsync runs the same check but shows the failure as ErrorMessage instead of
            // throwing.
            await vm.SendAsync();
            Assert.Equal("Nessun paziente selezionato. Impossibile inviare il certificato.", vm.ErrorMessage);
        }
    }
}
