/*
 * Handles the unlock screen for the access code: Unlock checks the entered code through the
 * security service, and on success resets the failure counter and raises Unlocked. The counter
 * lives in application settings rather than in a field, so it survives restarts. Each wrong code
 * increments it, sends a report event and builds a message with the attempts left out of five.
 * When none are left, it sets the settings flags that force a new activation and database
 * deletion.
 */
using System;
using System.Collections.Generic;

namespace cyriLia.Certificati.Core.ViewModels
{
	public class AccessCodeViewModel : ViewModelBase
	{
		private string _accessCode;
        private ISecurityService _securityService;

        /// <summary>
        /// Read back from the "NumberOfRetry" setting: missing or empty gives 0, otherwise the
        /// stored text is parsed with Convert.ToInt32. The setter writes the value back as a
        /// string.
        /// </summary>
        public int NumberOfRetry
        {
            get => String.IsNullOrEmpty(ApplicationController.Current.Settings.Get("NumberOfRetry")) ? 0 : Convert.ToInt32(ApplicationController.Current.Settings.Get("NumberOfRetry"));
            set
            {
                ApplicationController.Current.Settings.Set("NumberOfRetry", value.ToString());
            }
        }

        public string AccessCode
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

        public AccessCodeViewModel()
        {
            _securityService = ApplicationController.Current.GetService<ISecurityService>();
        }

	    #region Custom events
	    public event EventHandler<EventArgs> Unlocked;
	    #endregion

        public void Unlock()
        {
            HasError = false;
            if (String.IsNullOrEmpty(AccessCode))
            {
                ErrorMessage = "Inserire un codice valido";
                HasError = true;
                return;
            }
            
            // Any empty or null code has already returned above, so only a non-empty code reaches
            // the security service.
            var isValidAccessCode = _securityService.IsAccessCodeValid(AccessCode);
	        if (isValidAccessCode)
	        {
		        // Only a successful unlock resets the persisted counter, so failures add up across
		        // sessions.
		        NumberOfRetry = 0;
		        Unlocked?.Invoke(this, new EventArgs());
	        }
	        else
	        {
		        // The pre-increment reads the setting, adds one and stores it before subtracting.
		        // For example, a stored 2 becomes 3, giving remaining = 2 and the message "altri 2
		        // tentativi".
		        var remaining = 5 - ++NumberOfRetry;
		        // A failure while reporting is forwarded as an exception message and does not stop
		        // the attempt count or the error message below.
		        try
		        {
			        if (!_securityService.HasAccessCode())
			        {
				        MessagingCenter.Send<object, ReportingCenter.ReportEvent>(this, Messages.EventOccurred,
					        new ReportingCenter.ReportEvent
					        {
						        Identifier = "AccessCode.NotFoundWhenUnlock",
						        Properties = new Dictionary<string, string> {{"Remaining", remaining.ToString()}}
					        });
			        }
			        else
			        {
				        MessagingCenter.Send<object, ReportingCenter.ReportEvent>(this, Messages.EventOccurred,
					        new ReportingCenter.ReportEvent
					        {
						        Identifier = "AccessCode.Different",
						        Properties = new Dictionary<string, string> {{"Remaining", remaining.ToString()}}
					        });
			        }
		        }
		        catch (Exception ex)
		        {
			        MessagingCenter.Send<object, Exception>(this, Messages.ExceptionOccurred, ex);
		        }
                // Five failures bring remaining to 0, which sets NotLogged and DeleteDB to "1"
                // instead of offering another try.
                if (remaining <= 0)
                {
                    ApplicationController.Current.Settings.Set(Constants.Settings.NotLogged, "1");
                    ApplicationController.Current.Settings.Set(Constants.Settings.DeleteDB, "1");
                    ErrorMessage = "Codice non valido. Sarà ora necessario effettuare una nuova attivazione per continuare ad utilizzare l'app.";
                }
                else
                {
                    ErrorMessage = "Codice non valido. Hai " +
                                   (remaining == 1 ? "ancora un tentativo disponibile" : "altri "+remaining+" tentativi disponibili")
                                   + ". Riprova.";
                }
                HasError = true;
	        }
        }
    }
}
