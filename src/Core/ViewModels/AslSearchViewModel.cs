using System.Collections.ObjectModel;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Scelta della ASL di una regione; la ASL scelta torna a chi ha aperto la pagina.
    /// </summary>
    public class AslSearchViewModel : SearchViewModel<Asl>, ICallbackInvoker<Asl>
    {
        public ICallbackListener<Asl> Callback { get; set; }

        public string RegionCode { get; set; }

        public override void Search()
        {
            SearchResult = new ObservableCollection<Asl>(ClassificationDAL.SearchAslByRegion(RegionCode));
        }

        public void SelectAsl()
        {
            if (Callback != null)
                Callback.ReturnValue = SelectedItem;
        }
    }
}
