using System.Collections.ObjectModel;
using cyriLia.Certificati.Shared;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Ricerca dei problemi ICD9 per descrizione o codice (nuovo certificato).
    /// </summary>
    public class ProblemSearchViewModel : SearchViewModel<Problem>
    {
        public override void Search()
        {
            SearchResult = new ObservableCollection<Problem>(ProblemDAL.GetProblemsByFilter(SearchText ?? ""));
        }
    }
}
