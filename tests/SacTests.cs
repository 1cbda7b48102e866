// The SAC jobs against the SAC and cloud stand-ins started in-process: a new certificate sent to
// SAC, stored and posted to the cloud, kept when it can't be sent, the cloud queue, and
// the sent certificates from the device and from SAC with their cancellation.
using CloudServer;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Auth;
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Shared;
using Xamarin.Auth;
using Xunit;

namespace cyriLia.Certificati.Tests
{
    public class SacTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so both servers are already
        /// listening when the constructor reads their Url. Port 0 is passed in and the address is
        /// read back from Url rather than fixed. xUnit builds a new SacTests for every test and
        /// calls Dispose after it, so each test gets its own servers, data folder and credentials.
        /// </summary>
        readonly Cloud _cloud = Cloud.Start(0, Cloud.DefaultSeedPath);
        readonly SacServer _sac = SacServer.Start(0, SacServer.DefaultKeyPath, SacServer.DefaultUsersPath);
        readonly TestApp _app;
        readonly Patient _patient;

        /// <summary>
        /// The steps depend on each other in order. The app starts with the cloud's host, then the
        /// client is pointed at SAC, then the cloud login runs, and only then are the patient and
        /// its record saved for every test to use.
        /// </summary>
        public SacTests()
        {
            _app = TestApp.Start(app =>
            {
                app.AppSettings.Set(Constants.Settings.HostName, new Uri(_cloud.Url).Authority);
                // Without this value, StartActivation opens the usage-rights page and never calls
                // back, as ViewModelTests shows, so the next line would leave the authenticator
                // null.
                app.AppSettings.Set(Constants.Settings.UsageRights, "accepted");
            });
            // SogeiClient.Address is static and shared by every instance, so each test sets it
            // again to its own SAC server.
            SogeiClient.Address = _sac.Url;

            OAuth1Authenticator authenticator = null;
            new WelcomeViewModel().StartActivation(a => authenticator = a);
            // StartActivation must have handed over the authenticator before this line, or it
            // throws. Wait blocks until the login to the cloud completes.
            authenticator.LoginAsync("mrossi", "Medico2024!").Wait();

            // As the cloud syncs it: no postal code.
            DAL<Patient>.Save(new Patient { Id = "a1", Name = "Maria", Surname = "Rossi", TaxCode = "RSSMRA80A01H501U", ResidenceAddress = "Via Roma 1", ResidenceCity = "ROMA", ResidencePostalCode = "", ResidenceProvince = "" });
            // The record links patient "a1" to record "ra1". Its OwnerId and AuthorId match the
            // PractitionerId that NewCertificate uses.
            DAL<PatientRecord>.Save(new PatientRecord { Id = "ra1", PatientId = "a1", OwnerId = "4711", AuthorId = "4711" });
            // The patient is read back through the manager from the record id, not taken from the
            // object saved just above.
            _patient = new PatientManager().ReadByPatientRecord("ra1");
        }

        public void Dispose()
        {
            // Both servers are disposed here. The temporary data folder made by TestApp.Start is
            // not removed.
            _cloud.Dispose();
            _sac.Dispose();
        }

        // The MEF credentials as the authorization page saves them; the seed user's PIN is 1234567890.
        static void EnterMefCredentials(string pincode = "1234567890")
        {
            // Save validates the fields, stores them in the settings and saves the MEF account, as
            // the credentials test in ViewModelTests checks. Passing another pincode stores
            // credentials that SAC refuses.
            new AuthorizationViewModel { Username = "medico", Password = "password", Pincode = pincode }.Save();
        }

        /// <summary>
        /// Each call returns a fresh view model. Its dates are taken from today, and the end date
        /// is three days later, which the SAC listing must return as DataFine.
        /// </summary>
        CertificateViewModel NewCertificate() => new CertificateViewModel
        {
            Patient = _patient,
            PractitionerId = "4711",
            ReleaseDate = DateTime.Today,
            StartDate = DateTime.Today,
            EndDate = DateTime.Today.AddDays(3),
            TypeNote = "Inizio",
            SelectedProblem = new Problem { Code = "487.1", Description = "Influenza" }
        };

        // As on the app's main thread, work posted to the context runs with the context current, so the
        // view model's continuations can schedule their own.
        class PoolContext : SynchronizationContext
        {
            /// <summary>
            /// The context is set on the pool thread before the callback runs. An await inside the
            /// callback then captures this same context and posts its continuation here again,
            /// instead of running with no context.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) =>
                ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); d(state); });
        }

        // Answers the first button ("si, annulla" when cancelling).
        class ConfirmDialogs : IDialogService
        {
            /// <summary>
            /// This answers Button1, where the default Dialogs in TestApp answers Button2 to Ask.
            /// It is registered in the cancel test so that the confirmation goes ahead.
            /// </summary>
            public Task<MessagingResult> Ask(string title, string message, string button1Text, string button2Text) => Task.FromResult(MessagingResult.Button1);
            public Task<MessagingResult> Inform(string title, string message, string buttonText) => Task.FromResult(MessagingResult.Button1);
        }

        /// <summary>
        /// This polls the condition up to 200 times, waiting 50 ms between checks, about 10 s in
        /// all. The final Assert checks once more, so a condition that never turns true fails the
        /// test instead of returning quietly.
        /// </summary>
        static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        [Fact]
        public async Task NewCertificate_is_sent_to_SAC_stored_with_its_protocol_and_posted_to_the_cloud()
        {
            EnterMefCredentials();
            var vm = NewCertificate();

            await vm.SendAsync();

            // HasError is compared with true, so both false and null pass.
            Assert.NotEqual(true, vm.HasError);
            Assert.False(string.IsNullOrEmpty(vm.ProtocolId));
            var stored = new SicknessNoteManager().ReadByProtocolId(vm.ProtocolId);
            Assert.True(stored.Sent);
            Assert.NotEqual(default, stored.ReceiptDate);
            // After a successful send, the last page opened is SendMEF.
            Assert.Equal(Pages.Identifiers.SendMEF, _app.Pages.Last);
            var note = Assert.Single(_cloud.Posted, p => p.Resource == "clinicalrecords/sicknessnote");
            // The cloud id of the note is built from the local stored Id, not from the SAC
            // protocol.
            Assert.Equal("urn:rete.valvivex.it:clinicalrecords:sicknessnote:" + stored.Id, note.Id);
            // The protocol reaches the cloud body as an element named "c", whose "cs" attribute
            // names the protocol number code system and whose "c" attribute holds the value.
            Assert.Contains(note.Body.Descendants(), e => e.Name.LocalName == "c" && (string)e.Attribute("cs") == "urn:rete.valvivex.it:sac:protocolNumber" && (string)e.Attribute("c") == vm.ProtocolId);
            // One send posts two resources: the sickness note and a problem observation.
            Assert.Single(_cloud.Posted, p => p.Resource == "clinicalrecords/problemobservation");
        }

        [Fact]
        public async Task A_certificate_that_cannot_reach_SAC_is_kept_unsent_and_the_error_says_why()
        {
            EnterMefCredentials();
            // The connectivity flag is static. It is switched back on right after the send so that
            // the wrong-PIN step and the queue can reach the servers.
            Android.Net.ConnectivityManager.IsNetworkOn = false;
            var offline = NewCertificate();
            await offline.SendAsync();
            Android.Net.ConnectivityManager.IsNetworkOn = true;

            Assert.True(offline.HasError);
            // The error message tells the user that the certificate was saved even though it was
            // not sent.
            Assert.Contains("Il certificato è stato salvato", offline.ErrorMessage);
            var kept = new SicknessNoteManager().ReadTemporaryCertificate(_patient);
            Assert.NotNull(kept);

            // The wrong pincode replaces the saved credentials. SAC refuses them, so the error
            // comes back from the server rather than from the network check.
            EnterMefCredentials("0000000000");
            var wrongPin = NewCertificate();
            await wrongPin.SendAsync();

            Assert.True(wrongPin.HasError);
            Assert.Equal("Credenziali non valide (utente, password o PIN)", wrongPin.ErrorMessage);
            var stillKept = new SicknessNoteManager().ReadTemporaryCertificate(_patient);
            // The second failed send reuses the kept draft instead of creating another one, so the
            // Id is unchanged.
            Assert.Equal(kept.Id, stillKept.Id);
            // A null ProtocolId shows that SAC never accepted the draft.
            Assert.Null(stillKept.ProtocolId);
            // The queue posts only what reached SAC: the draft stays off the cloud.
            new SicknessNoteManager().SendFromQueue();
            Assert.DoesNotContain(_cloud.Posted, p => p.Resource == "clinicalrecords/sicknessnote");
            // SendFromQueue opens no page.
            Assert.DoesNotContain(_app.Pages.Opened, p => p.Page == Pages.Identifiers.SendMEF);

            // A new certificate offers the unsent draft again.
            new SicknessNoteSentViewModel { Patient = _patient }.CreateSicknessNote();
            Assert.Equal(Pages.Identifiers.NewCertificate, _app.Pages.Last);
            // Opened[^1] is the last navigation. Its SicknessNote argument carries the draft that
            // was kept earlier.
            Assert.Equal(kept.Id, ((SicknessNoteRete)_app.Pages.Opened[^1].Arguments[Pages.Arguments.SicknessNote]).Id);
        }

        [Fact]
        public async Task A_certificate_the_cloud_missed_is_posted_by_the_queue_and_FRMW1014_counts_as_sent()
        {
            EnterMefCredentials();
            // Only the cloud address is moved, so SAC still accepts the certificate while the post
            // to the cloud fails.
            Constants.Master.BaseAddress = "http://127.0.0.1:9/";
            var vm = NewCertificate();
            await vm.SendAsync();
            // The address is restored so that SendFromQueue below reaches the cloud this test
            // started.
            Constants.Master.BaseAddress = _cloud.Url;

            Assert.NotEqual(true, vm.HasError);
            // The SentCloud argument of the page opened after the send records that the post to
            // the cloud failed. The send itself reports no error.
            Assert.False((bool)_app.Pages.Opened[^1].Arguments[Pages.Arguments.SentCloud]);
            var manager = new SicknessNoteManager();
            Assert.False(manager.ReadByProtocolId(vm.ProtocolId).Sent);

            // SendFromQueue posts notes that reached SAC but are not marked Sent, then sets Sent.
            manager.SendFromQueue();
            Assert.True(manager.ReadByProtocolId(vm.ProtocolId).Sent);
            Assert.Single(_cloud.Posted, p => p.Resource == "clinicalrecords/sicknessnote");

            // Posted again, the cloud refuses the repeated id with FRMW1014: the note counts as sent.
            var note = manager.ReadByProtocolId(vm.ProtocolId);
            // Clearing Sent and saving the note puts it back in the queue, so SendFromQueue posts
            // the same id a second time.
            note.Sent = false;
            manager.Save(note);
            manager.SendFromQueue();
            Assert.True(manager.ReadByProtocolId(vm.ProtocolId).Sent);
            // The count stays at one, so the refused repeat adds no second note, while Sent is
            // still set back to true.
            Assert.Single(_cloud.Posted, p => p.Resource == "clinicalrecords/sicknessnote");
        }

        [Fact]
        public async Task Sent_certificates_are_listed_from_the_device_and_from_SAC_and_cancel_marks_them_cancelled()
        {
            EnterMefCredentials();
            var certificate = NewCertificate();
            await certificate.SendAsync();
            var protocol = certificate.ProtocolId;

            // The context is installed on the current thread before LoadAsync, so the view model
            // captures PoolContext and its continuations keep running with it.
            SynchronizationContext.SetSynchronizationContext(new PoolContext());
            var vm = new SicknessNoteSentViewModel { Patient = _patient };
            // LoadAsync is not awaited. Until polls for the list to fill, and SicknessNotes stays
            // null until the first load is done.
            vm.LoadAsync();
            await Until(() => vm.SicknessNotes != null);
            // The list starts in the device view, which holds only the certificate sent above.
            Assert.Equal(protocol, Assert.Single(vm.SicknessNotes).ProtocolId);

            vm.CurrentView = SicknessNoteSentViewModel.SentViewType.FromMEF;
            vm.LoadAsync();
            // IsLoading is compared with false, so a null value keeps the loop waiting.
            await Until(() => vm.IsLoading == false);
            Assert.NotEqual(true, vm.HasError);
            var fromSac = Assert.Single(vm.SicknessNotes);
            Assert.Equal(protocol, fromSac.ProtocolId);
            Assert.Equal(DateTime.Today.AddDays(3), fromSac.DataFine);
            Assert.False(fromSac.Annullato);

            vm.SelectedSicknessNote = fromSac;
            // With a note selected, ReplySicknessNote opens NewCertificate and passes the note,
            // with its protocol, as an argument.
            vm.ReplySicknessNote();
            Assert.Equal(Pages.Identifiers.NewCertificate, _app.Pages.Last);
            Assert.Equal(protocol, ((SicknessNoteRete)_app.Pages.Opened[^1].Arguments[Pages.Arguments.SicknessNote]).ProtocolId);

            ApplicationController.Current.RegisterServices(new ConfirmDialogs());
            // After the awaited call, the list may refresh later, so Until waits for the first
            // note to show Annullato.
            await vm.CancelSicknessNoteAsync();
            await Until(() => vm.SicknessNotes.FirstOrDefault()?.Annullato == true);

            Assert.NotEqual(true, vm.HasError);
            // The title of the cancelled note carries "ANNULLATO".
            Assert.Contains("ANNULLATO", vm.SicknessNotes[0].Title);
            var cancelled = new SicknessNoteManager().ReadByProtocolId(protocol);
            // Locally the note is marked Deleted and keeps the DeleteId of the cancellation.
            Assert.True(cancelled.Deleted);
            Assert.False(string.IsNullOrEmpty(cancelled.DeleteId));
            // The device's view, listed before the cancel, shows it cancelled too.
            vm.CurrentView = SicknessNoteSentViewModel.SentViewType.FromDevice;
            vm.LoadAsync();
            await Until(() => vm.SicknessNotes.FirstOrDefault()?.Annullato == true);

            // A second cancellation of the same protocol is refused by SAC.
            var again = Assert.Throws<SACException>(() => new SicknessNoteManager().RequestCancel(protocol, _patient, "120", "201", out _, out _));
            Assert.Contains(protocol, again.Message);
        }

        [Fact]
        public void SAC_without_MEF_credentials_throws_SACCredentialNotSetException()
        {
            // No MEF credentials are entered in this test, and a fresh instance starts from an
            // empty data folder, so the call throws before any request.
            Assert.Throws<SACCredentialNotSetException>(() => new SicknessNoteManager().MEFSentByPatient(_patient, "120", "201"));
        }
    }
}
