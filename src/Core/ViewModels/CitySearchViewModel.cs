using System.Collections.ObjectModel;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Ricerca dei comuni per nome (scheda del lavoratore).
    /// </summary>
    public class CitySearchViewModel : SearchViewModel<City>
    {
        public override void Search()
        {
            SearchResult = new ObservableCollection<City>(ClassificationDAL.SearchCity(SearchText ?? ""));
        }
    }
}
