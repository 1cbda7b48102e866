// The cloud jobs against the cloud stand-in started in-process: activation and the patient list
// sync with its monitoring report and token revocation.
using CloudServer;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.ViewModels;
using cyriLia.Certificati.Shared;
using Xamarin.Auth;
using Xunit;

namespace cyriLia.Certificati.Tests
{
    public class CloudTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own cloud server. It
        /// starts on port 0 from the default seed, and Dispose stops it.
        /// </summary>
        readonly Cloud _cloud = Cloud.Start(0, Cloud.DefaultSeedPath);
        readonly TestApp _app;

        public CloudTests()
        {
            // The app points at the cloud by host and port only, the authority of its URL, and
            // records the usage rights as accepted before any test runs.
            _app = TestApp.Start(app =>
            {
                app.AppSettings.Set(Constants.Settings.HostName, new Uri(_cloud.Url).Authority);
                app.AppSettings.Set(Constants.Settings.UsageRights, "accepted");
            });
        }

        public void Dispose() => _cloud.Dispose();

        /// <summary>
        /// StartActivation hands out the OAuth 1 authenticator it builds. Logging in through it
        /// completes the activation that the view model began, and the view model is returned so
        /// its state can be checked.
        /// </summary>
        async Task<WelcomeViewModel> Activate(string username, string password)
        {
            var vm = new WelcomeViewModel();
            OAuth1Authenticator authenticator = null;
            vm.StartActivation(a => authenticator = a);
            await authenticator.LoginAsync(username, password);
            return vm;
        }

        [Fact]
        public async Task Activation_logs_in_through_OAuth_and_syncs_the_practitioner_with_asl_and_region()
        {
            // A good login stores the cloud account with the practitioner's full id. The synced
            // practitioner's ASL and region codes match the classification lookup for the office
            // city's ISTAT code.
            var vm = await Activate("mrossi", "Medico2024!");

            Assert.True(vm.IsAuthenticated);
            Assert.NotEqual(true, vm.HasError);
            var account = Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName);
            Assert.Equal("urn:rete.valvivex.it:personnelregistry:personnel:4711", account.Properties["practitionerId"]);
            var practitioner = new PractitionerManager().Read("4711");
            Assert.Equal("Rossi", practitioner.Surname);
            Assert.Equal("058091", practitioner.OfficeCityIstatCode);
            Assert.Equal("201", practitioner.AslCode);
            Assert.Equal("120", practitioner.RegionCode);
            Assert.Equal(Pages.Identifiers.SogeiAuthorization, _app.Pages.Last);
        }

        [Fact]
        public async Task Activation_with_a_wrong_password_is_an_error_and_saves_no_account()
        {
            // A refused login leaves no account and opens no page.
            var vm = await Activate("mrossi", "sbagliata");

            Assert.False(vm.IsAuthenticated);
            Assert.True(vm.HasError);
            Assert.Null(Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName));
            Assert.Empty(_app.Pages.Opened);
        }

        [Fact]
        public async Task Activation_of_a_practitioner_whose_office_city_has_no_asl_is_an_error()
        {
            // This user's office city has no ASL, so the error names the city code and the
            // practitioner is not saved.
            var vm = await Activate("lverdi", "Medico2024!");

            Assert.True(vm.HasError);
            Assert.Contains("999999", vm.ErrorMessage);
            Assert.Null(new PractitionerManager().Read("4712"));
            Assert.Empty(_app.Pages.Opened);
        }

        [Fact]
        public async Task Sync_brings_patients_records_exemptions_then_only_changes_and_deletions_and_reports_to_the_cloud()
        {
            await Activate("mrossi", "Medico2024!");
            // A page size of 2 means three patients cannot come in one page, so paging is
            // exercised.
            _cloud.PageSize = 2;
            var sync = new SyncService();

            // MustSync is true before the first full sync and false right after it.
            Assert.True(sync.MustSync());
            sync.SyncAll();
            Assert.False(sync.MustSync());

            var patients = new PatientManager().GetAllPatients().ToList();
            Assert.Equal(new[] { "Bianchi", "Esposito", "Russo" }, patients.Select(p => p.Surname).OrderBy(s => s));
            var bianchi = new PatientManager().ReadByPatientRecord(patients.Single(p => p.Surname == "Bianchi").RecordId);
            Assert.Equal("BNCGLI85L62H501R", bianchi.TaxCode);
            Assert.Equal("347 1234567", bianchi.MobilePhone);
            Assert.Equal("Via Tuscolana 45", bianchi.ResidenceAddress);
            Assert.Equal(new DateTime(1985, 7, 22), bianchi.DateOfBirth);
            // Exemptions are stored per patient record; this synced record carries exactly one.
            Assert.Equal("013_250", PatientExemptionDAL.GetExemptionsByPatientRecord("r-2001").Single().Code);

            // On the server, one patient's phone changes and one record is deleted. The second
            // sync must apply both, and the patient of the deleted record leaves the list.
            _cloud.Update<PatientRow>("p-1002", p => p.MobilePhone = "333 0000000");
            _cloud.Delete<RecordRow>("r-2003");
            sync.SyncAll();

            patients = new PatientManager().GetAllPatients().ToList();
            Assert.Equal(new[] { "Bianchi", "Esposito" }, patients.Select(p => p.Surname).OrderBy(s => s));
            Assert.Equal("333 0000000", new PatientManager().ReadByPatientRecord("r-2002").MobilePhone);

            // Each sync posts one monitoring report. The first counts every item brought in as
            // updated (8), and the second counts only the one change and the one deletion.
            var reports = await Reports(2);
            Assert.Equal("8", reports[0]["practitioner.1.last.synchronization.updated"]);
            Assert.Equal("1", reports[1]["practitioner.1.last.synchronization.updated"]);
            Assert.Equal("1", reports[1]["practitioner.1.last.synchronization.deleted"]);
            Assert.Equal("success", reports[1]["practitioner.1.last.synchronization.status"]);
            Assert.Equal("urn:rete.valvivex.it:personnelregistry:personnel:4711", reports[1]["practitioner.1.id"]);
        }

        [Fact]
        public async Task A_revoked_token_sends_the_revocation_message_and_the_patient_list_shows_no_error()
        {
            await Activate("mrossi", "Medico2024!");
            var revoked = 0;
            // Counts revocation messages from NvcClient. The count is only required to be above
            // zero, so more than one message is accepted.
            MessagingCenter.Subscribe<Core.Client.NvcClient>(this, Core.Client.NvcClient.AccessTokenRevokedMessage, _ => Interlocked.Increment(ref revoked));
            _cloud.RevokeTokens();

            // With the tokens revoked, a full sync throws AccessRevokedException and has sent the
            // message by the time it returns.
            Assert.Throws<AccessRevokedException>(() => new SyncService().SyncAll());
            Assert.True(revoked > 0);

            // The list is loaded under a fresh plain SynchronizationContext, and the refresh with
            // a revoked token must end with no error shown.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var vm = new PatientsViewModel();
            vm.LoadAsync(true);
            for (var i = 0; i < 100 && vm.IsLoading == true; i++)
                await Task.Delay(50);
            Assert.False(vm.IsLoading);
            Assert.NotEqual(true, vm.HasError);
            Assert.True(string.IsNullOrEmpty(vm.ErrorMessage));
        }

        [Fact]
        public async Task Each_failed_refresh_of_the_patient_list_shows_its_error()
        {
            await Activate("mrossi", "Medico2024!");
            // After activation, the master address is moved to a port that nothing answers on, so
            // every refresh fails.
            Constants.Master.BaseAddress = "http://127.0.0.1:9/";
            var vm = new PatientsViewModel();
            var errors = 0;
            // Counts each change of HasError to true. The total reaches two only if the second
            // failed refresh raises the change again.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.HasError) && vm.HasError == true) Interlocked.Increment(ref errors); };
            for (var refresh = 1; refresh <= 2; refresh++)
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                vm.LoadAsync(true);
                // Each round waits up to 5 seconds for its own error before the next refresh
                // starts.
                for (var i = 0; i < 100 && errors < refresh; i++)
                    await Task.Delay(50);
            }
            Assert.Equal(2, errors);
        }

        // The monitoring reports the cloud received, as key/value properties, oldest first.
        async Task<List<Dictionary<string, string>>> Reports(int count)
        {
            // Polls every 50 ms, for up to 5 seconds, until at least count reports have arrived.
            // If time runs out, fewer are returned.
            for (var i = 0; i < 100 && _cloud.Posted.Count(p => p.Resource == "monitoring/synchronization") < count; i++)
                await Task.Delay(50);
            // Each report becomes a dictionary of its entry elements that carry a key attribute,
            // keyed by that attribute. A repeated key would make ToDictionary throw.
            return _cloud.Posted.Where(p => p.Resource == "monitoring/synchronization")
                .Select(p => p.Body.Descendants().Where(e => e.Name.LocalName == "entry" && e.Attribute("key") != null)
                    .ToDictionary(e => e.Attribute("key").Value, e => e.Value))
                .ToList();
        }
    }
}
