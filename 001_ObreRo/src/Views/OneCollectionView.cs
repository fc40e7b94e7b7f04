/*
 * Shows items in a vertical grid with 10-unit spacing whose column count follows the control's
 * width: over 900 gives three columns, over 600 gives two, otherwise one; for example, a width of
 * 750 gives two.
 */
using System;
using Xamarin.Forms;

namespace ObreRo.Views
{
    public class OneCollectionView : CollectionView
    {
        readonly GridItemsLayout layout;
        public OneCollectionView()
        {
            layout = new GridItemsLayout(1, ItemsLayoutOrientation.Vertical);
            layout.HorizontalItemSpacing = 10;
            layout.VerticalItemSpacing = 10;
            ItemsLayout = layout;
            
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Both limits are exclusive: a width of exactly 900 gives two columns, and exactly 600
            // gives one.
            if(Width > 900)
            {
                layout.Span = 3;
            }
            else if(Width > 600)
            {
                layout.Span = 2;
            }
            else
            {
                layout.Span = 1;
            }
        }
    }
}
