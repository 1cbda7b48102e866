using System.Collections.Generic;
using cyriLia.Certificati.Core.Model;
using Xamarin.Auth;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Credenziali MEF (sistema TS): nome utente, password, codice PIN e, in modalità
    /// SingleCall, la ASL scelta tramite regione.
    /// </summary>
    public class AuthorizationViewModel : ViewModelBase, ICallbackListener<Asl>
    {
        public string Username
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Password
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Pincode
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public Asl Asl
        {
            get { return Get<Asl>(); }
            set { Set(value); }
        }

        /// <summary>
        /// La ASL scelta nella pagina della regione.
        /// </summary>
        public Asl ReturnValue
        {
            get { return Asl; }
            set { Asl = value; }
        }

        public bool IsValidationFailed
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string ValidationMessage
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public void Init()
        {
            var settings = ApplicationController.Current.Settings;
            Username = settings.Get(Constants.Settings.MEFUsername);
            Password = settings.Get(Constants.Settings.MEFPassword);
            Pincode = settings.Get(Constants.Settings.MEFPincode);
        }

        public void Save()
        {
            IsValidationFailed = false;

            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(Pincode))
                ValidationMessage = "Inserire nome utente, password e codice PIN del sistema TS.";
            else if (Context.Current.AppMode == AppMode.SingleCall && Asl == null)
                ValidationMessage = "Selezionare la ASL di appartenenza.";
            else
                ValidationMessage = null;

            if (ValidationMessage != null)
            {
                IsValidationFailed = true;
                return;
            }

            var settings = ApplicationController.Current.Settings;
            settings.Set(Constants.Settings.MEFUsername, Username);
            settings.Set(Constants.Settings.MEFPassword, Password);
            settings.Set(Constants.Settings.MEFPincode, Pincode);
            if (Asl != null)
            {
                settings.Set(Constants.Settings.MEFCodiceRegione, Asl.CodiceRegione);
                settings.Set(Constants.Settings.MEFCodiceAsl, Asl.CodiceAsl);
            }

            var account = new Account(Username);
            account.Login();
            Context.Current.SaveAccount(Constants.Slave.Account.MEFServiceName, account);

            // Come WelcomeViewModel.NavigateToNextPage, ora che l'account MEF c'è.
            string pageId = Pages.Identifiers.Patients;
            if (!ApplicationController.Current.GetService<ISecurityService>().HasAccessCode())
                pageId = Pages.Identifiers.SetAccessCode;
            ApplicationController.Current.NavigateTo(pageId, null);
        }

        public void SelectRegionAndAsl()
        {
            var arguments = new Dictionary<string, object>();
            arguments.Add(Pages.Arguments.CallbackListener, this);
            ApplicationController.Current.NavigateTo(Pages.Identifiers.RegionSelector, arguments);
        }
    }
}
