/*
 * Observable collection that loads more items as the view scrolls. The view calls NeedToLoadMore
 * with the item just shown, and when that item is near the end it calls LoadMoreAsync.
 * LoadMoreAsync runs the supplied loader while the IsLoading flag blocks overlapping loads. Bulk
 * inserts add many items and raise one Reset notification instead of one event per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using ObreRo.Interfaces;

namespace ObreRo.Models
{
    public class InfiniteScrollingObservableCollection<T> : ObservableCollection<T>, IInfiniteScrolling
    {
        private const int LoadMoreThreshold = 5;
        /// <summary>
        /// Volatile so that reads on other threads see the latest value.
        /// </summary>
        private volatile bool _isLoading;
        
        public bool IsLoading
        {
            get => _isLoading;
            set => _isLoading = value;
        }
        
        public bool IsReverse { get; set; }

        public Func<Task> LoadMoreFunc { get; set; }

        public InfiniteScrollingObservableCollection() { }
        
        public InfiniteScrollingObservableCollection(IEnumerable<T> e)
        {
            foreach (var item in e)
                base.Add(item);
        }

        public void InsertRange(IEnumerable<T> items)
        {
            // Throws, as ObservableCollection does, when the list is changed from within a
            // CollectionChanged handler still in progress.
            this.CheckReentrancy();

            foreach (var item in items)
                Items.Add(item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        
        public void InsertRangeAtStart(IEnumerable<T> items)
        {
            this.CheckReentrancy();

            // Inserting each item at index 0 reverses the input: adding a, b, c leaves c first,
            // then b, then a.
            foreach (var item in items)
                Items.Insert(0, item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool NeedToLoadMore(object lastObject)
        {
            // Scans backward from the last item for the given object by reference; an object that
            // is not found leaves index at 0.
            var index = Count - 1;
            while (index > 0)
            {
                if ((object)this[index] == lastObject)
                    break;

                index--;
            }

            if (index < 0) return false;
            // With 20 items and a threshold of 5, this is true only for indexes 16 to 19, the last
            // four items.
            return index > Count - LoadMoreThreshold;
        }

        public async Task LoadMoreAsync()
        {
            // While a load is running, further calls return at once without loading.
            if (IsLoading) return;
            if (LoadMoreFunc == null) return;
            
            IsLoading = true;
            
            try
            {
                await LoadMoreFunc();
            }
            finally
            {
                // Resets the flag even when the loader throws, so later loads can run, while the
                // exception still reaches the caller.
                IsLoading = false;                
            }
        }
    }    
}
