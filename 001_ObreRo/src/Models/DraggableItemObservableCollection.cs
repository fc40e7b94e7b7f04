/*
 * Holds wrapped items for a reorderable drag-and-drop list and exposes commands that a view fires
 * as drag gestures happen. Starting a drag marks one item as dragged, and hovering highlights the
 * hovered item unless it is the dragged one. Dropping onto another item moves the dragged item to
 * that item's position, while dropping on the delete target removes it. The dragged flag links
 * these steps, so a drop acts only after the drag command has set it; after a move or delete, each
 * item's Index is renumbered to match its position.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ObreRo.Models
{
    public class DraggableItemObservableCollection<T> : ObservableCollection<DraggableItemModel<T>>
    {
        /// <summary>
        /// Protected, so only derived collections can create one.
        /// </summary>
        protected DraggableItemObservableCollection()
        {
            ItemDragged = new Command<DraggableItemModel<T>>(OnItemDragged);
            ItemDraggedOver = new Command<DraggableItemModel<T>>(OnItemDraggedOver);
            ItemDragLeave = new Command<DraggableItemModel<T>>(OnItemDragLeave);
            ItemDropped = new Command<DraggableItemModel<T>>(async i => await OnItemDropped(i));
            ItemDroppedOnDelete = new Command(async () => await OnItemDroppedOnDelete());
            ItemDropCompleted = new Command(OnItemDropCompleted);
        }

        public ICommand ItemDragged { get; }
        public ICommand ItemDraggedOver { get; }
        public ICommand ItemDragLeave { get; }
        public ICommand ItemDropped { get; }
        public ICommand ItemDroppedOnDelete { get; }
        public ICommand ItemDropCompleted { get; }

        private void OnItemDragged(DraggableItemModel<T> item)
        {
            // Clears the flag on every other item, so at most one item counts as dragged.
            Items.ForEach(i =>
            {
                i.IsBeingDragged = item == i;
            });
        }

        private void OnItemDraggedOver(DraggableItemModel<T> item)
        {
            var itemBeingDragged = Items.FirstOrDefault(i => i.IsBeingDragged);
            Items.ForEach(i =>
            {
                // Hovering over the dragged item itself highlights nothing.
                i.IsBeingDraggedOver = item == i && item != itemBeingDragged;
            });
        }

        private void OnItemDragLeave(DraggableItemModel<T> item)
        {
            // Clears the hover highlight on every item, whichever item was left.
            this.ForEach(i =>
            {
                i.IsBeingDraggedOver = false;
            });
        }

        private void OnItemDropCompleted()
        {
        }

        private async Task OnItemDropped(DraggableItemModel<T> item)
        {
            var itemToMove = this.FirstOrDefault(i => i.IsBeingDragged);
            var itemToInsertBefore = item;

            // Nothing moves without a dragged item, or when the item is dropped on itself.
            if (itemToMove == null || itemToInsertBefore == null || itemToMove == itemToInsertBefore) return;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The target index is read before removal. With A, B, C, D, dropping A on C reads
                // 2 and yields B, C, A, D, so A lands after C. Dropping D on B reads 1 and yields
                // A, D, B, C, placing D before B.
                var insertAtIndex = IndexOf(itemToInsertBefore);

                Remove(itemToMove);
                await Task.Delay(300);
                Insert(insertAtIndex, itemToMove);

                // Renumber after insertion so each Index matches the new order.
                UpdateItemsState();
                await Task.Delay(300);
                // Drag and hover flags are cleared only after the second delay.
                itemToMove.IsBeingDragged = false;
                itemToInsertBefore.IsBeingDraggedOver = false;
                PrintItemsState();
            });
        }

        private async Task OnItemDroppedOnDelete()
        {
            // A drop while no item is being dragged deletes nothing.
            var itemToDelete = this.FirstOrDefault(i => i.IsBeingDragged);
            if (itemToDelete == null) return;

            Remove(itemToDelete);
            await Task.Delay(300);

            // Renumbering closes the gap left by the removal.
            UpdateItemsState();
            PrintItemsState();
        }

        public void UpdateItemsState()
        {
            // After removing the second of four items, the remaining three get 0, 1, 2.
            for (var i = 0; i < Count; i++)
            {
                this[i].Index = i;
            }
        }

        public void PrintItemsState()
        {
            for (var i = 0; i < Count; i++)
            {
            }
        }
    }
}
