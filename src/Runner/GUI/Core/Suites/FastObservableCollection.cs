using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Runner.Core.Suites
{
    public class FastObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds the items with one change notification.
        /// </summary>
        public void AddItems(List<T> items)
        {
            // Adding to Items raises no event per item. The notifications below make listeners
            // reread the whole list once.
            foreach (T item in items)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
