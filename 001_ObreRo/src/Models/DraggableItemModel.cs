/*
 * Wraps one list item with bindable drag state: whether it is dragged, whether something hovers
 * over it, and its position. Each setter raises PropertyChanged only when the value actually
 * changes.
 */
namespace ObreRo.Models
{
    public class DraggableItemModel<T> : ObservableObject
    {
        private bool _isBeingDragged;
        private bool _isBeingDraggedOver;
        private int _index;
        
        /// <summary>
        /// Item is a plain property and raises no change notification.
        /// </summary>
        public T Item { get; set; }
        
        public DraggableItemModel(T item)
        {
            Item = item;
        }
        
        public bool IsBeingDragged
        {
            get => _isBeingDragged;
            set => SetProperty(ref _isBeingDragged, value);
        }
        
        public bool IsBeingDraggedOver
        {
            get => _isBeingDraggedOver;
            set => SetProperty(ref _isBeingDraggedOver, value);
        }
        
        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }        
    }
}
