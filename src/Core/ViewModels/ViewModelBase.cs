/*
 * Base view model whose bindable properties keep their values in one dictionary keyed by property
 * name. Get and Set take the name from the calling property through CallerMemberName. Set raises
 * PropertyChanged only when the value really changes, and each view model inherits the shared
 * error, loading and practitioner state together with back navigation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core.ViewModels
{
    /// <summary>
    /// Base dei view model: notifica dei cambi di proprietà, stato di errore e di caricamento.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for all Get/Set properties. A property that was never set has no entry.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private Practitioner _practitioner;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected T Get<T>([CallerMemberName] string name = null)
        {
            // A missing entry gives default(T), so it returns null for bool? and string. A stored
            // value of another type throws InvalidCastException.
            return _values.TryGetValue(name, out var value) ? (T)value : default(T);
        }

        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            // Equal values return without notifying. A first Set to null still stores the value
            // and notifies, because the key is absent.
            if (_values.TryGetValue(name, out var current) && Equals(current, value))
                return;
            _values[name] = value;
            OnPropertyChanged(name);
        }

        public bool? HasError
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public string ErrorMessage
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool? IsLoading
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public string LoadingMessage
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Il medico passato alla pagina, altrimenti quello collegato.
        /// </summary>
        public Practitioner Practitioner
        {
            // Falls back to the linked practitioner on each read while none was assigned. Changes
            // in that fallback raise no notification.
            get { return _practitioner ?? Context.Current.GetCurrentPractitioner(); }
            set { _practitioner = value; OnPropertyChanged(); }
        }

        public void GoBack(IDictionary<string, object> arguments)
        {
            // Passes the arguments to the workflow. Null gives the caller no result, and a
            // dictionary, even an empty one, gives it Result.Ok.
            ApplicationController.Current.NavigateBack(arguments);
        }
    }
}
