using System.Collections.Generic;
using System.Collections.ObjectModel;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Scelta della regione: la regione scelta apre la scelta della ASL, che risponde a questo
    /// view model; la ASL ricevuta passa a chi ha aperto la pagina.
    /// </summary>
    public class RegionSearchViewModel : SearchViewModel<Region>, ICallbackInvoker<Asl>, ICallbackListener<Asl>
    {
        public ICallbackListener<Asl> Callback { get; set; }

        /// <summary>
        /// La ASL scelta: passa al Callback e chiude la scelta della regione.
        /// </summary>
        public Asl ReturnValue
        {
            get { return Get<Asl>(); }
            set
            {
                if (Callback != null)
                    Callback.ReturnValue = value;
                Set(value);
            }
        }

        public override void Search()
        {
            SearchResult = new ObservableCollection<Region>(ClassificationDAL.SearchRegion(SearchText));
        }

        public void SelectAsl()
        {
            var arguments = new Dictionary<string, object>();
            arguments.Add(Pages.Arguments.CallbackListener, this);
            arguments.Add(Pages.Arguments.RegionCode, SelectedItem.CodiceRegione);
            ApplicationController.Current.NavigateTo(Pages.Identifiers.AslSelector, arguments);
        }
    }
}
