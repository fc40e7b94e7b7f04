/*
 * Gives a public constructor for the generic drag-and-drop collection of media items.
 */
using System.Collections.ObjectModel;

namespace ObreRo.Models
{
    public class DraggableMediaItemObservableCollection : DraggableItemObservableCollection<MediaViewModel>
    {
        public DraggableMediaItemObservableCollection()
        {
        }
    }
}
