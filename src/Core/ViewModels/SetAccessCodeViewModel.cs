/*
 * Lets the user choose an access code on first use. Init runs its check only once, and moves
 * straight to the patients page when a code already exists. Save requires at least six characters
 * and a matching confirmation. It then stores the code, sets the "AccessCodeJustSet" global flag,
 * resets and creates the database connection, and navigates. Skip stores an empty code and
 * navigates without any database step.
 */
namespace cyriLia.Certificati.Core.ViewModels
{
    using System;
    using Code.Data;

    public class SetAccessCodeViewModel : ViewModelBase
    {
        private String _accessCodeConfirmation;
        private String _accessCode;
        private ISecurityService SecurityService;
        private bool _initializated;

        public String AccessCodeConfirmation
        {
            get => _accessCodeConfirmation;
            set
            {
                if (value == _accessCodeConfirmation)
                    return;
                _accessCodeConfirmation = value;
                OnPropertyChanged();
            }
        }

        public String AccessCode
        {
            get => _accessCode;
            set
            {
                if (value == _accessCode)
                    return;
                _accessCode = value;
                OnPropertyChanged();
            }
        }

        public SetAccessCodeViewModel()
        {
            // Both codes start as empty strings, so Save's Length and Equals calls run on non-null
            // values unless a binding later sets null.
            AccessCode = "";
            AccessCodeConfirmation = "";
            SecurityService = ApplicationController.Current.GetService<ISecurityService>();
        }

        public void Init()
        {
            // Once the flag is set, repeated Init calls do nothing, so the redirect is attempted
            // only once per instance.
            if (_initializated)
                return;
            _initializated = true;
            if (SecurityService.HasAccessCode())
            {
                ApplicationController.Current.NavigateTo(Pages.Identifiers.Patients, null);
            }
        }

        public void Save()
        {
            try
            {
                HasError = false;
                // Only the length is checked: five characters are rejected and six are accepted.
                if (AccessCode.Length < 6)
                {
                    throw new Exception("Impostare un codice valido di minimo sei caratteri alfanumerici");
                }

                // string.Equals(string) compares ordinally and case-sensitively, so "Abc123" and
                // "abc123" do not match.
                if (!AccessCode.Equals(AccessCodeConfirmation))
                {
                    throw new Exception("Il codice di accesso e il codice di conferma non corrispondono");
                }

                SecurityService.SetAccessCode(AccessCode);
                // The flag is added or overwritten, so a second Save never tries to add the same
                // key twice.
                if (!ApplicationController.Current.Global.ContainsKey("AccessCodeJustSet"))
                    ApplicationController.Current.Global.Add("AccessCodeJustSet", "true");
                else
                    ApplicationController.Current.Global["AccessCodeJustSet"] = "true";
                // The connection pool is cleared before CreateDatabase runs, and navigation
                // happens only after both succeed; a failure in either goes to the catch below.
                ConnectionProvider.ClearPool();
                ConnectionProvider.CreateDatabase();
                ApplicationController.Current.NavigateTo(Pages.Identifiers.Patients, null);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                HasError = true;
            }
        }

        public void Skip()
        {
            // Skip stores an empty string as the code, unlike Save, which rejects anything under
            // six characters.
            SecurityService.SetAccessCode("");
            ApplicationController.Current.NavigateTo(Pages.Identifiers.Patients, null);
        }
    }
}
