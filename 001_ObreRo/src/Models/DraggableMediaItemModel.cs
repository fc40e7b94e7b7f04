/*
 * Drag wrapper for media view models that adds nothing to the generic base.
 */
using System.Collections.ObjectModel;

namespace ObreRo.Models
{
    public class DraggableMediaItemModel : DraggableItemModel<MediaViewModel>
    {
        public DraggableMediaItemModel(MediaViewModel item) : base(item)
        {
        }
    }
}
