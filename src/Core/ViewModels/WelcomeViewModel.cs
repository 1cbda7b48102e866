/*
 * Drives the welcome and activation flow. It decides whether usage rights must be accepted first,
 * whether a cloud sign-in through an OAuth 1.0 authenticator is needed, or whether the app can
 * move on. Once a cloud account is logged in, Init and CompleteInit look up the practitioner
 * locally, sync it when it is missing, and call NavigateToNextPage. That method picks the patients
 * page, access-code setup or the MEF authorization page. StartLogin builds the authenticator and
 * passes it to a caller-supplied action that presents it; completion is routed to
 * Handle_AuthenticationCompleted.
 */
using System;
using Xamarin.Auth;
using Pages = cyriLia.Certificati.Pages;


namespace cyriLia.Certificati.Core.ViewModels
{
    using Constants = cyriLia.Certificati.Constants;

    public partial class WelcomeViewModel : ViewModelBase, ICallbackListener<bool?>
    {
        private Account _cloudAccount;

        private bool? _isAuthenticated;
        private string _stateDescription;

        public WelcomeViewModel()
        {
        }

        public event EventHandler AuthenticationCompleted;

        /// <summary>
        /// When the cloud account is already logged in, this goes straight to the next page.
        /// Otherwise it needs a data connection before building the authenticator.
        /// </summary>
        private void StartLogin(Action<OAuth1Authenticator> onComplete)
        {
            HasError = false;
            ErrorMessage = "";

            if (!Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName).IsLogged())
            {
                if(Reachability.InternetConnectionStatus()==NetworkStatus.NotReachable)
                {
                    ErrorMessage = "E' necessario avere una connessione dati disponibile per poter eseguire l'attivazione.";
                    HasError = true; 
                    return;
                }

                Console.WriteLine("RequestTokenUrl: " + Constants.Master.OAuth.Endpoints.RequestToken);
                Console.WriteLine("AuthorizeUrl: " + Constants.Master.OAuth.Endpoints.Authorize);
                Console.WriteLine("AccessTokenUrl: " + Constants.Master.OAuth.Endpoints.AccessToken);

                StateDescription = "...sto contattando il server per l'autenticazione...";
                IsLoading = true;

                // The authorize URL carries a j_cancel query parameter holding the URL-encoded
                // base address. The callback is the base address followed by "oauth/wait".
                var authenticator = new OAuth1Authenticator(
                    consumerKey: Constants.Slave.OAuth.ConsumerKey,
                    consumerSecret: Constants.Slave.OAuth.ConsumerSecret,
                    requestTokenUrl: new Uri(Constants.Master.OAuth.Endpoints.RequestToken),
                    authorizeUrl: new Uri(Constants.Master.OAuth.Endpoints.Authorize + "?j_cancel=" + System.Web.HttpUtility.UrlEncode(Constants.Master.BaseAddress)),
                    accessTokenUrl: new Uri(Constants.Master.OAuth.Endpoints.AccessToken),
                    callbackUrl: new Uri(Constants.Master.BaseAddress + "oauth/wait"),
                    getUsernameAsync: null,
                    logoutUrl: new Uri(Constants.Master.OAuth.Endpoints.Logout)
                )
                {
                    // Cookies are cleared before login so an earlier session's cookies do not
                    // carry over into this sign-in.
                    ClearCookiesBeforeLogin = true,
                    Title = "Credenziali"
                };

                // The device id, device name and application name are sent as extra request
                // parameters. The requests use POST.
                authenticator.RequestParameters.Add("device-id", ApplicationController.Current.DeviceInfo.DeviceId);
                authenticator.RequestParameters.Add("device-name", ApplicationController.Current.DeviceInfo.DeviceName);
                authenticator.RequestParameters.Add("application-name", ApplicationController.Current.DeviceInfo.ApplicationName);
                authenticator.HttpMethod = "POST";

                // If authorization succeeds or is canceled, .Completed will be fired.
                authenticator.Completed += (s, e) => { Handle_AuthenticationCompleted(s, e); };

                // The caller presents the authenticator. IsLoading stays true here and is not
                // reset in this method.
                onComplete.Invoke(authenticator);
            }
            else
            {
                NavigateToNextPage();
            }
        }

        public void GoToInfoPage(ICustomUrlHandler handler)
        {

            handler.OpenUrl(new Uri("http://www.app-info.example/apps/certificati/"), null);
        }

        /// <summary>
        /// Same steps as Init, but AppMode is left unchanged.
        /// </summary>
        public void CompleteInit()
        {
            var cloudAccount = Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName);
            if (cloudAccount.IsLogged())
            {
                try
                {
                    ErrorMessage = "";
                    HasError = false;

                    var manager = new cyriLia.Certificati.Core.Business.PractitionerManager();
                    // The practitioner id is the account's "practitionerId" property with a fixed
                    // URN prefix removed. A missing property throws, and the catch shows the
                    // message.
                    string personelId = cloudAccount.Properties["practitionerId"].Replace("urn:rete.valvivex.it:personnelregistry:personnel:", "");

                    // The remote sync runs only when no local practitioner record exists.
                    if (manager.Read(personelId) == null)
                        manager.Sync(personelId);

                    NavigateToNextPage();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    HasError = true;
                }
            }
        }

        /// <summary>
        /// Does nothing when no cloud account is logged in, which leaves the page waiting for
        /// StartActivation.
        /// </summary>
        public void Init()
        {
            var cloudAccount = Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName);
            if (cloudAccount.IsLogged())
            {

                Context.Current.AppMode = AppMode.Default;

                try
                {
                    ErrorMessage = "";
                    HasError = false;

                    var manager = new cyriLia.Certificati.Core.Business.PractitionerManager();
                    string personelId = cloudAccount.Properties["practitionerId"].Replace("urn:rete.valvivex.it:personnelregistry:personnel:", "");

                    if (manager.Read(personelId) == null)
                        manager.Sync(personelId);

                    NavigateToNextPage();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    HasError = true;
                }
            }
        }


        /// <summary>
        /// Later checks override earlier ones. A missing MEF login beats a missing access code,
        /// which beats the patients page. Example: with no access code and no MEF login, the MEF
        /// authorization page opens.
        /// </summary>
        private void NavigateToNextPage()
        {


            string pageId = Pages.Identifiers.Patients;
            if (!ApplicationController.Current.GetService<ISecurityService>().HasAccessCode())
                pageId = Pages.Identifiers.SetAccessCode;

            if (!Context.Current.AccountFor(Constants.Slave.Account.MEFServiceName).IsLogged())
                pageId = Pages.Identifiers.SogeiAuthorization;

            ApplicationController.Current.NavigateTo(pageId, null);
        }

        public bool? ReturnValue
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Assigning a different account saves it under the cloud service name before notifying
        /// listeners.
        /// </summary>
        public Account CloudAccount
        {
            get { return _cloudAccount; }
            set
            {
                if (value == _cloudAccount)
                    return;
                _cloudAccount = value;
                Context.Current.SaveAccount(Constants.Slave.Account.CloudServiceName, _cloudAccount);
                OnPropertyChanged();
            }
        }

        public bool? IsAuthenticated
        {
            get { return _isAuthenticated; }
            set
            {
                if (value == _isAuthenticated)
                    return;
                _isAuthenticated = value;
                OnPropertyChanged();
            }
        }

        public string StateDescription
        {
            get { return _stateDescription; }
            set
            {
                if (value == _stateDescription)
                    return;
                _stateDescription = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// SingleCall mode goes straight to the MEF authorization page. Otherwise login starts only
        /// when the usage-rights setting equals "accepted". In any other case the usage-rights page
        /// opens with this view model as its callback listener.
        /// </summary>
        public void StartActivation(Action<OAuth1Authenticator> onLoginCompleted)
        {
            if (Context.Current.AppMode == AppMode.SingleCall)
            {
                var arguments = new System.Collections.Generic.Dictionary<string, object>();
                ApplicationController.Current.NavigateTo(Pages.Identifiers.SogeiAuthorization, arguments);
            }
            else if (ApplicationController.Current.Settings.Get(Constants.Settings.UsageRights) == "accepted")
                StartLogin(onLoginCompleted);
            else
            {
                var arguments = new System.Collections.Generic.Dictionary<string, object>();
                arguments.Add(Pages.Arguments.CallbackListener, this);
                ApplicationController.Current.NavigateTo(Pages.Identifiers.UsageRights, arguments);
            }
        }

    }
}
