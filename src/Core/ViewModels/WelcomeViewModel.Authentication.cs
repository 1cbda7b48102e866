using System;
using Xamarin.Auth;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Apre un indirizzo fuori dall'app (la pagina di benvenuto lo implementa).
    /// </summary>
    public interface ICustomUrlHandler
    {
        void OpenUrl(Uri url, string title);
    }

    public partial class WelcomeViewModel
    {
        /// <summary>
        /// Fine del login OAuth: l'account ottenuto diventa l'account cyriLia e l'attivazione
        /// prosegue; un login annullato o fallito è un errore.
        /// </summary>
        private void Handle_AuthenticationCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            IsLoading = false;
            StateDescription = "";

            if (e.IsAuthenticated)
            {
                e.Account.Login();
                CloudAccount = e.Account;
                IsAuthenticated = true;
                CompleteInit();
            }
            else
            {
                IsAuthenticated = false;
                ErrorMessage = "Autenticazione non eseguita: l'attivazione è stata annullata o le credenziali non sono valide.";
                HasError = true;
            }

            AuthenticationCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
