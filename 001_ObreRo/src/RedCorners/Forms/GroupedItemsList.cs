using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    /// <summary>
    /// List that contains an observable collection and also supports adding a string property
    /// that makes this class a group head for grouped lists.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GroupedItemsList<T> : ObservableCollection<T>
    {
        /// <summary>
        /// The group header text, for example a title shown above the items in a grouped list.
        /// </summary>
        public string Head { get; set; }

        public GroupedItemsList() { }

        /// <summary>
        /// Copies the given items into the collection when it is created.
        /// </summary>
        public GroupedItemsList(IEnumerable<T> list) : base(list) { }
    }
}
