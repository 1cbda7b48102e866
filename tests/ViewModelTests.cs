// Usage rights, the searches (city, problem, region and ASL), the MEF credentials, the settings and a
// cancelled activation, through the view models as the activities drive them.
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Core.ViewModels;
using Xamarin.Auth;
using Xunit;

namespace cyriLia.Certificati.Tests
{
    public class ViewModelTests
    {
        /// <summary>
        /// This reads a named argument of the last page opened. It throws if the arguments are
        /// null, the name is missing or the cast fails.
        /// </summary>
        static T Argument<T>(TestApp app, string name) => (T)app.Pages.Opened[^1].Arguments[name];

        [Fact]
        public void UsageRights_DenyAndAcceptGoBackToTheWelcomePage()
        {
            var app = TestApp.Start();
            var welcome = new WelcomeViewModel();
            // The callback fails the test if called: usage rights are not yet accepted, so
            // StartActivation must go to the usage-rights page instead.
            welcome.StartActivation(authenticator => Assert.Fail("login before the usage rights"));
            Assert.Equal(Pages.Identifiers.UsageRights, app.Pages.Last);

            // The callback listener passed to the page is how Deny and Accept report back to the
            // welcome view model.
            var vm = new UsageRightsViewModel { Callback = Argument<ICallbackListener<bool?>>(app, Pages.Arguments.CallbackListener) };
            vm.Init();
            Assert.StartsWith("Condizioni", vm.UsageRightText);

            vm.Deny();
            // Deny sets ReturnValue to false and leaves the setting unwritten.
            Assert.False(welcome.ReturnValue);
            Assert.Null(app.AppSettings.Get(Constants.Settings.UsageRights));

            vm.Accept();
            Assert.True(welcome.ReturnValue);
            Assert.Equal("accepted", app.AppSettings.Get(Constants.Settings.UsageRights));
            // Deny and Accept each navigate back once.
            Assert.Equal(2, app.Pages.Returned.Count);
        }

        [Fact]
        public void Activation_CancelledLoginIsAnError()
        {
            var app = TestApp.Start(a => a.AppSettings.Set(Constants.Settings.UsageRights, "accepted"));
            var welcome = new WelcomeViewModel();
            OAuth1Authenticator authenticator = null;
            welcome.StartActivation(a => authenticator = a);
            // IsLoading stays true while the login waits for the authenticator.
            Assert.True(welcome.IsLoading);

            // OnCancelled acts as a user who closes the login page.
            authenticator.OnCancelled();

            Assert.True(welcome.HasError);
            Assert.False(welcome.IsLoading);
            Assert.False(welcome.IsAuthenticated);
            Assert.Null(Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName));
            // A cancelled login opens no page.
            Assert.Empty(app.Pages.Opened);
        }

        [Fact]
        public void CitySearch_FindsTheLiveCitiesWithTheirPostalCode()
        {
            TestApp.Start();
            var vm = new CitySearchViewModel { SearchText = "roma" };
            // Search is synchronous, so the results can be checked on the next line.
            vm.Search();
            var city = Assert.Single(vm.SearchResult);
            Assert.Equal(("ROMA", "00185", "RM"), (city.Name, city.CAP, city.Province));
        }

        [Fact]
        public void ProblemSearch_FindsByDescriptionOrCode()
        {
            TestApp.Start();
            var vm = new ProblemSearchViewModel { SearchText = "lombalgia" };
            vm.Search();
            Assert.Equal("724.2", Assert.Single(vm.SearchResult).Code);

            vm = new ProblemSearchViewModel { SearchText = "487" };
            // A search by code finds the problem whose code matches, and the test checks its
            // description.
            vm.Search();
            Assert.Equal("INFLUENZA CON ALTRE MANIFESTAZIONI RESPIRATORIE", Assert.Single(vm.SearchResult).Description);
        }

        [Fact]
        public void RegionAndAslSearch_TheChosenAslReachesTheCredentialsPage()
        {
            var app = TestApp.Start();
            var authorization = new AuthorizationViewModel();
            authorization.SelectRegionAndAsl();
            Assert.Equal(Pages.Identifiers.RegionSelector, app.Pages.Last);

            var regions = new RegionSearchViewModel { Callback = Argument<ICallbackListener<Asl>>(app, Pages.Arguments.CallbackListener) };
            var regionSelectorClosed = false;
            regions.PropertyChanged += (s, e) => regionSelectorClosed |= e.PropertyName == nameof(RegionSearchViewModel.ReturnValue);
            regions.Search();
            // The search with no text returns 20 regions.
            Assert.Equal(20, regions.SearchResult.Count);
            regions.SelectedItem = regions.SearchResult.Single(r => r.DescrizioneRegione == "Lazio");
            regions.SelectAsl();
            Assert.Equal(Pages.Identifiers.AslSelector, app.Pages.Last);

            var asls = new AslSearchViewModel
            {
                Callback = Argument<ICallbackListener<Asl>>(app, Pages.Arguments.CallbackListener),
                RegionCode = Argument<string>(app, Pages.Arguments.RegionCode)
            };
            asls.Search();
            // The ASLs of the chosen region come back in this order.
            Assert.Equal(new[] { "ASL ROMA 1", "ASL ROMA 4", "ASL ROMA 6" }, asls.SearchResult.Select(a => a.DescrizioneAsl));
            // Index 1 picks the second ASL in the list. Its CodiceAsl passes back through both
            // callbacks into authorization.Asl.
            asls.SelectedItem = asls.SearchResult[1];
            asls.SelectAsl();

            Assert.True(regionSelectorClosed);
            Assert.Equal("204", authorization.Asl.CodiceAsl);
        }

        [Fact]
        public void MefCredentials_MissingOnesAreNamedThenTheAccountIsSaved()
        {
            var app = TestApp.Start();
            var vm = new AuthorizationViewModel();
            vm.Init();
            vm.Username = "MEF001";
            vm.Password = "";
            vm.Pincode = "1234";
            // An empty password fails validation. The message names the missing field, and no
            // account, setting or page is written.
            vm.Save();
            Assert.True(vm.IsValidationFailed);
            Assert.Contains("password", vm.ValidationMessage);
            Assert.Null(Context.Current.AccountFor(Constants.Slave.Account.MEFServiceName));
            Assert.Empty(app.Pages.Opened);

            vm.Password = "segreta";
            // Once the password is filled in, Save stores all three values, logs in the MEF
            // account and opens SetAccessCode.
            vm.Save();
            Assert.False(vm.IsValidationFailed);
            Assert.Equal("MEF001", app.AppSettings.Get(Constants.Settings.MEFUsername));
            Assert.Equal("segreta", app.AppSettings.Get(Constants.Settings.MEFPassword));
            Assert.Equal("1234", app.AppSettings.Get(Constants.Settings.MEFPincode));
            Assert.True(Context.Current.AccountFor(Constants.Slave.Account.MEFServiceName).IsLogged());
            Assert.Equal(Pages.Identifiers.SetAccessCode, app.Pages.Last);
        }

        [Fact]
        public void Settings_SaveSetsTheHostLogsOutAndResetsTheDatabase()
        {
            // The host is seeded before Init so that the settings page shows it.
            var app = TestApp.Start(a => a.AppSettings.Set(Constants.Settings.HostName, "127.0.0.1:9"));
            AppJobsTests.SignInDoctor();
            AppJobsTests.AddPatient("a1", "Mario", "Rossi");
            var vm = new SettingsViewModel();
            vm.Init();
            Assert.Equal(("127.0.0.1:9", "doctor", "test-device"), (vm.ServerHost, vm.CloudName, vm.DeviceId));

            // The practitioner is checked before Save, so the change after Save can be compared
            // with it.
            Assert.Equal("p001", Context.Current.GetCurrentPractitioner().Id);
            vm.ServerHost = "127.0.0.1:8";
            vm.MustCleanAccount = true;
            vm.MustCleanDatabase = true;
            vm.Save(false, false).Wait();

            Assert.Equal("127.0.0.1:8", app.AppSettings.Get(Constants.Settings.HostName));
            Assert.Equal("http://127.0.0.1:8/", Constants.Master.BaseAddress);
            Assert.Null(Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName));
            // MustCleanDatabase empties the app data, so the Patient table has no rows.
            Assert.Equal(0, ConnectionProvider.Get(Databases.AppData).Table<Patient>().Count());
            Assert.Equal(Pages.Identifiers.Welcome, app.Pages.Last);
            // Save sets the flag back to false after cleaning.
            Assert.False(vm.MustCleanDatabase);

            // Another practitioner activates the app in the same session.
            TestApp.SignIn("p002");
            // After the reset, signing in as another practitioner makes GetCurrentPractitioner
            // return the new id, not the cached "p001".
            Assert.Equal("p002", Context.Current.GetCurrentPractitioner().Id);
        }
    }
}
