/*
 * A list view that asks its items source for more data as rows come into view, starting the load
 * in the background whenever the source implements IInfiniteScrolling and says it needs more.
 */
using System;
using System.Threading.Tasks;
using ObreRo.Interfaces;
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.Views
{
    public class InfiniteScrollingListView : ListView
    {
        public InfiniteScrollingListView()
        {
            // Rows here cannot be selected, so the list only displays items.
            SelectionMode = ListViewSelectionMode.None;

            ItemAppearing += InfiniteScrollingListView_ItemAppearing;
        }

        private void InfiniteScrollingListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (ItemsSource is IInfiniteScrolling i)
            {
                // Every row that appears is checked, so keeping loads from overlapping is left to
                // the source.
                if (i.NeedToLoadMore(e.Item))
                {
                    // do not await. We don't care result
                    Task.Run(i.LoadMoreAsync);
                }
            }
        }
    }
}
