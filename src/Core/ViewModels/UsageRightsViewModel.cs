namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Condizioni d'uso: il testo viene dalla risorsa UsageRightsText; la risposta (true se
    /// accettate) torna a chi ha aperto la pagina.
    /// </summary>
    public class UsageRightsViewModel : ViewModelBase, ICallbackInvoker<bool?>
    {
        public ICallbackListener<bool?> Callback { get; set; }

        public string UsageRightText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public void Init()
        {
            UsageRightText = Android.App.Application.Context.GetString(Droid.Resource.String.UsageRightsText);
        }

        public void Accept()
        {
            ApplicationController.Current.Settings.Set(Constants.Settings.UsageRights, "accepted");
            Answer(true);
        }

        public void Deny()
        {
            Answer(false);
        }

        private void Answer(bool accepted)
        {
            // Prima si chiude la pagina, poi risponde chi l'ha aperta (che può aprirne un'altra).
            GoBack(null);
            if (Callback != null)
                Callback.ReturnValue = accepted;
        }
    }
}
