/*
 * Keeps a titled, numbered list of text lines for binding. Items are added on the UI thread with
 * 1-based numbers, and every collection change raises HasItems and IsEmpty for the view.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObreRo.ViewModels
{
    public class OrderedTextViewModel : RedCorners.Forms.BindableModel
    {
        public int Number { get; set; }

        public string Text { get; set; }
    }

    public class OrderedTextViewModelList : ObservableCollection<OrderedTextViewModel>, INotifyPropertyChanged
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            // Raises the change through ObservableCollection's own PropertyChanged, so bindings to
            // Title update.
            set { _title = value; OnPropertyChanged(new PropertyChangedEventArgs("Title")); }
        }

        /// <summary>
        /// The number is worked out when the queued action runs, from the count at that moment.
        /// Three queued calls on an empty list give 1, 2 and 3.
        /// </summary>
        public void Add(string text)
        {
            App.Instance.RunOnUI(() =>
            {
                var item = new OrderedTextViewModel
                {
                    Text = text,
                    Number = this.Count + 1,
                };
                // Calls the base Add(OrderedTextViewModel) overload, not this string overload.
                this.Add(item);
            });
        }

        /// <summary>
        /// Replaces the items, so a model loaded again (a refetch) does not repeat them.
        /// </summary>
        public void AddRange(IEnumerable<string> texts)
        {
            // Numbering restarts at 1 because the list is cleared first.
            App.Instance.RunOnUI(() =>
            {
                Clear();
                foreach (var text in texts)
                {
                    var item = new OrderedTextViewModel
                    {
                        Text = text,
                        Number = this.Count + 1,
                    };
                    this.Add(item);
                }
            });
        }

        public OrderedTextViewModelList(string title = null)
        {
            Title = title;
            CollectionChanged += OrderedTextViewModelList_CollectionChanged;
        }

        /// <summary>
        /// Raises both flags for any change, whether items were added, removed or cleared.
        /// </summary>
        private void OrderedTextViewModelList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            App.Instance.RunOnUI(() =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs("HasItems"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsEmpty"));
            });
        }

        public bool HasItems => Count > 0;

        public bool IsEmpty => Count == 0;
    }
}
