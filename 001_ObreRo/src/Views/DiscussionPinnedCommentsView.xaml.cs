/*
 * Scrolls the pinned-comments list to its last item whenever an OpportunityDiscussionViewModel
 * sends the scroll-to-end message. It listens only between OnStart and OnStop, so messages sent
 * while the view is stopped are ignored.
 */
using RedCorners.Forms;
using System;
using System.ComponentModel.Design;
using Xamarin.Forms;
using ObreRo.ViewModels;
using System.Linq;
using Xamarin.Forms.Xaml;
using static ObreRo.ViewModels.OpportunityDiscussionViewModel;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscussionPinnedCommentsView : ContentView2
    {
        /// <summary>
        /// Message key shared with the view model, which must send exactly this string for the
        /// scroll to happen.
        /// </summary>
        public const string PinnedCommentsScrollToEndMessage = nameof(DiscussionPinnedCommentsView) + "_ScrollToEnd";

        double previousOffset;

        public DiscussionPinnedCommentsView()
        {
            InitializeComponent();
        }

        public override void OnStart()
        {
            SubscribeToModelMessages();
        }

        /// <summary>
        /// Removes the subscription from OnStart so a stopped view stops reacting to messages.
        /// </summary>
        public override void OnStop()
        {
            UnsubscribeFromModelMessages();
        }

        void SubscribeToModelMessages()
        {
            MessagingCenter.Subscribe<OpportunityDiscussionViewModel>(this, PinnedCommentsScrollToEndMessage, (sender) =>
            {
                // An empty list yields null here, so nothing scrolls.
                var lastItem = listview.ItemsSource.Cast<object>().LastOrDefault();
                if(lastItem != null)
                {
                    listview.ScrollTo(lastItem, ScrollToPosition.End, true);
                }
            });
        }

        void UnsubscribeFromModelMessages()
        {
            MessagingCenter.Unsubscribe<OpportunityDiscussionViewModel>(this, PinnedCommentsScrollToEndMessage);
        }
    }
}
