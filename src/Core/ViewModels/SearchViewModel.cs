using System.Collections.ObjectModel;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Base delle ricerche: testo cercato, risultati ed elemento scelto.
    /// </summary>
    public abstract class SearchViewModel<T> : ViewModelBase
    {
        public string SearchText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ObservableCollection<T> SearchResult
        {
            get { return Get<ObservableCollection<T>>(); }
            set { Set(value); }
        }

        public T SelectedItem
        {
            get { return Get<T>(); }
            set { Set(value); }
        }

        public abstract void Search();
    }
}
