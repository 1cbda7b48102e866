// The screens through the device program as a user drives it: the cloud and SAC stand-ins run in
// process, the device runs as its own process from the app's start on a data folder, a script on its
// standard input; the tests read what each command left on the screen. Only what the activities add to
// their view models is checked here.
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CloudServer;
using Xunit;

namespace cyriLia.Certificati.Tests
{
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Both servers start on free ports, and the data folder is a fresh temporary directory. A
        /// test's device therefore begins with no data unless the test runs it more than once on
        /// this folder.
        /// </summary>
        readonly Cloud _cloud = Cloud.Start(0, Cloud.DefaultSeedPath);
        readonly SacServer _sac = SacServer.Start(0, SacServer.DefaultKeyPath, SacServer.DefaultUsersPath);
        readonly string _data = Directory.CreateTempSubdirectory("cyrilia-device").FullName;

        // Usage rights, cloud login, MEF credentials: the app then asks for the access code.
        static readonly string[] Activation =
        {
            "tap Attiva", "tap Accetto", "type username mrossi", "type password Medico2024!", "tap Login",
            "type AuthorizationUsernameBlock medico", "type AuthorizationPasswordBlock password",
            "type AuthorizationPincodeBlock 1234567890", "tap AuthorizationCompleteButton"
        };

        /// <summary>
        /// Types the same eight-character code in both fields and confirms. The SetAccessCode test
        /// also uses these three commands one by one.
        /// </summary>
        static readonly string[] AccessCode =
        {
            "type SetAccessCodeUnlockText segreto1", "type SetAccessCodeUnlockConfirmText segreto1", "tap CompletaAccessCodeButton"
        };

        // Activated, on the patient list: Bianchi Giulia (row 2), her sent certificates, a new one.
        static readonly string[] NewCertificate = Activation.Concat(AccessCode)
            .Concat(new[] { "row PatientsListView 2", "tap DisplaySentSicknessNotesButton", "menu action_compose" }).ToArray();

        /// <summary>
        /// Stops both servers and deletes the data folder with everything the device wrote in it.
        /// </summary>
        public void Dispose()
        {
            _cloud.Dispose();
            _sac.Dispose();
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// Starts the device on the data folder, runs the prefix then the script and quits. Answers the screens:
        /// [0] the one the prefix left, [i] the one script command i left (with any line the app printed).
        /// </summary>
        string[] Run(string[] prefix, params string[] script)
        {
            // Runs dotnet Device.dll from the test output folder, passing the data folder and both
            // server URLs. All three standard streams are redirected.
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Device.dll"), "--data", _data, "--cloud", _cloud.Url, "--sac", _sac.Url })
                info.ArgumentList.Add(arg);
            using var device = Process.Start(info);
            // Both output streams are read asynchronously from the start, so a full pipe cannot
            // block the device while the script is written.
            var output = device.StandardOutput.ReadToEndAsync();
            var errors = device.StandardError.ReadToEndAsync();
            // Each command goes on its own line and quit is appended. Closing the input afterwards
            // gives the device end of file.
            foreach (var line in prefix.Concat(script).Append("quit"))
                device.StandardInput.WriteLine(line);
            device.StandardInput.Close();
            // Waits at most two minutes. A device still running is killed along with its child
            // processes, and the test fails showing what it printed.
            if (!device.WaitForExit(120000))
            {
                device.Kill(true);
                Assert.Fail("the device did not end:\n" + output.Result);
            }
            // Any FATAL EXCEPTION text on standard error fails the test.
            Assert.DoesNotContain("FATAL EXCEPTION", errors.Result);
            // The device prints a prompt line starting with "> " before reading each command.
            // Splitting there gives the startup text, then one piece per command. With a
            // nine-command prefix and a two-command script, pieces 9 to 11 are returned: the
            // screen the prefix left, then one per script command.
            var screens = Regex.Split(output.Result, "^> ", RegexOptions.Multiline);
            // If fewer pieces exist, the device stopped before the script ended; the whole output
            // becomes the failure message.
            Assert.True(screens.Length > prefix.Length + script.Length, output.Result);
            return screens.Skip(prefix.Length).Take(script.Length + 1).ToArray();
        }

        [Fact]
        public void Start_TheSplashLeadsToTheWelcomePageAndLeavesNothingBehindIt()
        {
            // Tapping the footer sends a view intent out of the app. Back then leaves no activity,
            // which the device reports as the app closed.
            var s = Run(Array.Empty<string>(), "tap welcome_footer", "back");

            Assert.Contains("=== cyriLia Certificati (WelcomeActivity)", s[0]);
            Assert.Contains("AttivaButton: (button) Attiva", s[0]);
            Assert.Contains(">> intent android.intent.action.VIEW http://www.app-info.example/apps/certificati/", s[1]);
            Assert.Contains("(no activity left: the app is closed)", s[2]);
        }

        [Fact]
        public void SetAccessCode_AShortCodeShowsTheErrorDialogAGoodOneOpensThePatientList()
        {
            // A short code shows the error dialog and OK dismisses it. The three AccessCode
            // commands then set a good code, so s[7] is the screen after the last of them.
            var s = Run(Activation, "type SetAccessCodeUnlockText 12345", "type SetAccessCodeUnlockConfirmText 12345",
                "tap CompletaAccessCodeButton", "button OK", AccessCode[0], AccessCode[1], AccessCode[2]);

            Assert.Contains("(SetAccessCodeActivity)", s[0]);
            Assert.Contains("[dialog] \"cyriLia Certificati\": Impostare un codice valido di minimo sei caratteri alfanumerici", s[3]);
            Assert.DoesNotContain("[dialog]", s[4]);
            Assert.Contains("=== Pazienti (PatientsActivity)", s[7]);
            Assert.Contains("2. \"Bianchi Giulia\"", s[7]);
        }

        [Fact]
        public void Unlock_ALaterStartAsksTheCodeAndFiveWrongOnesWipeTheDataBackToWelcome()
        {
            // The first run activates and sets the code on the data folder, and the later runs
            // start from what it saved.
            Run(Activation.Concat(AccessCode).ToArray());

            // A wrong code shows the dialog with four tries left. The good code, submitted through
            // the keyboard's done action rather than the button, also unlocks.
            var s = Run(Array.Empty<string>(), "type AccessCodeUnlockText sbagliato", "tap UnlockButton", "button OK",
                "type AccessCodeUnlockText segreto1", "done AccessCodeUnlockText");
            Assert.Contains("(AccessCodeActivity)", s[0]);
            Assert.Contains("[dialog] \"cyriLia Certificati\": Codice non valido. Hai altri 4 tentativi disponibili. Riprova.", s[2]);
            Assert.Contains("=== Pazienti (PatientsActivity)", s[5]);

            // A wrong code is typed once and submitted five times, each followed by OK on the
            // dialog. The fifth dialog is in the second-to-last screen, and its OK leads to the
            // welcome page.
            var wrong = new[] { "type AccessCodeUnlockText sbagliato" }
                .Concat(Enumerable.Repeat(new[] { "tap UnlockButton", "button OK" }, 5).SelectMany(c => c)).ToArray();
            s = Run(Array.Empty<string>(), wrong);
            Assert.Contains("Sarà ora necessario effettuare una nuova attivazione", s[^2]);
            Assert.Contains("=== cyriLia Certificati (WelcomeActivity)", s[^1]);
            // The device's data.db is opened directly to check that the patient table was emptied.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(_data, "databases", "data.db")))
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT count(*) FROM Patient"));

            // No access code and no account are left: the next start stays on the welcome page.
            Assert.Contains("=== cyriLia Certificati (WelcomeActivity)", Run(Array.Empty<string>())[0]);
        }

        [Fact]
        public void Certificate_TheFormFieldsReachSacAndTheCloudAndTheSentPageShowsTheProtocol()
        {
            // Dates are picked in release, start, end order, and the type and incentive lists take
            // items 2 and 3. The problem is found by search and its prefilled diagnosis then
            // overwritten. s[12] follows the problem row, s[20] the back after send, s[21] the
            // yes, s[22] the next back and s[23] the SAC tab.
            var s = Run(NewCertificate, "tap ReleaseDateBlock", "date 2025-03-03", "tap StartDateBlock", "date 2025-03-02",
                "tap EndDateBlock", "date 2025-03-09", "tap TypeBlock", "item 2", "button Imposta",
                "tap ProblemBlock", "type ProblemSearchView lombalgia", "row ProblemListView 1", "type DiagnosisEditView dolore lombare acuto",
                "tap WorkdayBlock", "tap TraumaBlock", "tap IncentivesBlock", "item 3", "button Imposta", "menu action_send", "back", "button Si", "back", "tab SAC");

            // Choosing the problem fills the diagnosis field with its description before the typed
            // text replaces it.
            Assert.Contains("ProblemBlock: \"Problema (ICD9)\" \"LOMBALGIA\"", s[12]);
            Assert.Contains("DiagnosisEditView: [LOMBALGIA]", s[12]);
            // The question stays until it is answered.
            Assert.Contains("[dialog] Inviare il certificato?", s[20]);
            // The protocol number is read from the sent page and must not be empty, and both lists
            // below must show the same number.
            var protocol = Regex.Match(s[21], "ProtocolLabel: \"Numero di protocollo: (\\d+)\"").Groups[1].Value;
            Assert.Contains("=== Certificato Inviato (SendMEFActivity)", s[21]);
            Assert.NotEqual("", protocol);
            // Back from the sent page the form is gone: the device's list, then SAC's, hold the certificate.
            Assert.Contains("1. \"Certificato del 03/03/2025 con protocollo " + protocol + "\" | \"LOMBALGIA dal 02/03/2025 al 09/03/2025 (Continuazione)\"", s[22]);
            // SAC's list shows the period and type but not the problem description.
            Assert.Contains("1. \"Certificato del 03/03/2025 con protocollo " + protocol + "\" | \"dal 02/03/2025 al 09/03/2025 (Continuazione)\"", s[23]);

            // Exactly one sickness note must reach the cloud. Its c elements carry name and code
            // pairs, collected as (n, c) tuples.
            var note = Assert.Single(_cloud.Posted, p => p.Resource == "clinicalrecords/sicknessnote").Body;
            var codes = note.Descendants().Where(e => e.Name.LocalName == "c").Select(e => ((string)e.Attribute("n"), (string)e.Attribute("c"))).ToList();
            Assert.Contains(("Code", protocol), codes);
            // Besides the chosen problem's ICD9 code, the pairs follow the form's choices. Type
            // item 2 gives continuation, the trauma tap gives a traumatic event, the workday tap
            // gives completed, and incentives item 3 gives occupational disease.
            Assert.Contains(("Code", "724.2"), codes);
            Assert.Contains(("TypeNote", "Continuos"), codes);
            Assert.Contains(("Event", "Traumatic"), codes);
            Assert.Contains(("Workday", "Completed"), codes);
            Assert.Contains(("Facilities", "OccupationalDisease"), codes);
            // The note sent carries the typed diagnosis, not the prefilled description.
            Assert.Contains(note.Descendants(), e => (string)e.Attribute("n") == "DiagnosisNote" && e.Value == "dolore lombare acuto");
        }

        [Fact]
        public void WorkerData_TheCitySearchFillsPostalCodeAndProvinceAndTheDataGoBackToTheCertificate()
        {
            // Picks the residence city from a search, then the availability city from another,
            // accepts, and reopens the worker data from the certificate. s[4] follows the first
            // city row, s[7] the second, s[8] the accept and s[9] the reopening.
            var s = Run(NewCertificate, "tap WorkerDataBlock", "tap EditPatientComuneButton", "type CitySearchView roma", "row CityListView 1",
                "tap EditPatientComuneReperibilitaButton", "type CitySearchView frascati", "row CityListView 1",
                "menu action_accept", "tap WorkerDataBlock");

            // The postal code starts empty, and the search shows a single row.
            Assert.Contains("PatientEditCAPBlock: \"CAP\" []", s[1]);
            Assert.Contains("CityListView: list, 1 rows", s[3]);
            // Choosing the residence city fills city, postal code and province, and the reopened
            // page in s[9] shows the accepted values again.
            foreach (var screen in new[] { s[4], s[9] })
            {
                Assert.Contains("PatientEditComune: \"ROMA\"", screen);
                Assert.Contains("PatientEditCAPBlock: \"CAP\" [00185]", screen);
                Assert.Contains("PatientEditProvinciaBlock: \"Provincia\" [RM]", screen);
            }
            Assert.Contains("PatientEditComuneReperibilita: \"FRASCATI\"", s[7]);
            Assert.Contains("PatientEditCAPReperibilitaBlock: \"CAP\" [00044]", s[7]);
            // Choosing the availability city leaves the residence postal code as it was.
            Assert.Contains("PatientEditCAPBlock: \"CAP\" [00185]", s[7]);
            Assert.Contains("=== Certificato (CertificateActivity)", s[8]);
            Assert.Contains("PatientEditCAPReperibilitaBlock: \"CAP\" [00044]", s[9]);
        }

        [Fact]
        public void Settings_ShowTheDeviceSaveHostAndMefUserAndLogOutBackToWelcome()
        {
            // s[1] is the settings page and s[2] the info dialog. The server, user and logout
            // edits come next, then the accept in s[7]. s[8] is settings opened from the welcome
            // page, and s[9] and s[10] are the two backs.
            var s = Run(Activation.Concat(AccessCode).ToArray(), "menu action_patients_settings", "tap InfoButton", "button OK",
                "type SettingsServerText 127.0.0.1:9", "type SettingsUsernameText medico2", "tap SettingsAccountEsciToggle",
                "menu action_accept", "menu action_settings", "back", "back");

            // The server field shows the host and port the test set, the MEF user is the one given
            // during activation, and the account name is the cloud login.
            Assert.Contains("SettingsServerText: [" + new Uri(_cloud.Url).Authority + "]", s[1]);
            Assert.Contains("SettingsUsernameText: [medico]", s[1]);
            Assert.Contains("SettingsAccountNameText: \"mrossi\"", s[1]);
            // The info dialog shows the device id stored in the data folder's android_id file and
            // a version line.
            Assert.Contains("Id: " + File.ReadAllText(Path.Combine(_data, "android_id")).Trim(), s[2]);
            Assert.Matches("Versione: .+ / Archivio: \\w+ / Dispositivo: ", s[2]);
            Assert.Contains("=== cyriLia Certificati (WelcomeActivity)", s[7]);
            // Logged out, the settings show only the server (as saved) and the archive.
            Assert.Contains("SettingsServerText: [127.0.0.1:9]", s[8]);
            Assert.DoesNotContain("Credenziali SAC", s[8]);
            Assert.DoesNotContain("Account cyriLia", s[8]);
            // Nothing of the session stays behind the welcome page.
            Assert.Contains("(no activity left: the app is closed)", s[10]);
            // The shared preferences are a single XML file whose entries carry the key in a name
            // attribute. The new MEF user must be saved there even though the user logged out.
            var prefs = XDocument.Load(Directory.GetFiles(Path.Combine(_data, "shared_prefs")).Single());
            Assert.Contains(prefs.Root.Elements(), e => (string)e.Attribute("name") == Constants.Settings.MEFUsername && e.Value == "medico2");
        }
    }
}
