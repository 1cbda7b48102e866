/*
 * Base for ListView adapters over an ObservableCollection: it supplies indexing, count and id.
 * GetView forwards each row, with its item and position, to the subclass's OnGetView.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;

namespace cyriLia.Certificati.Droid.Activities.Adapters
{
    /// <summary>
    /// Adapter di una lista di elementi: le classi derivate costruiscono solo la riga.
    /// </summary>
    public abstract class BaseListAdapter<T> : BaseAdapter<T>
    {
        protected Activity Context { get; private set; }
        protected ObservableCollection<T> Items { get; private set; }

        protected BaseListAdapter(Activity context, ObservableCollection<T> items)
        {
            Context = context;
            // A null collection becomes an empty one, so Count is 0 rather than throwing.
            Items = items ?? new ObservableCollection<T>();
        }

        public override T this[int position] => Items[position];

        public override int Count => Items.Count;

        /// <summary>
        /// The id is just the position, so it is not stable when items are inserted or removed.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Indexing happens here, so the subclass receives the item already resolved.
            return OnGetView(convertView, Items[position], parent, position);
        }

        protected abstract View OnGetView(View convertView, T item, ViewGroup parent, int position);
    }
}
