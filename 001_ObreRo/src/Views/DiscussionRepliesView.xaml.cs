/*
 * Keeps the discussion reply list scrolled to its last item. Between OnStart and OnStop it scrolls
 * to the end whenever the list view changes size or when either of two view model types sends the
 * shared scroll-to-end message. OnStop removes both the subscriptions and the size handler.
 */
using System;
using System.Linq;
using ObreRo.ViewModels;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DiscussionRepliesView : ContentView2
{
    public const string ScrollToEndMessage = nameof(DiscussionRepliesView) + "_ScrollToEnd";

    /// <summary>
    /// Set once to the screen width minus 150, so a 400-wide screen gives 250.
    /// </summary>
    public double NewCommentEditorWidth { get; set; } = CurrentDeviceInfo.ScreenWidth - 50 - 50 - 50;

    public DiscussionRepliesView()
    {
        InitializeComponent();
    }

    public override void OnStart()
    {
        SubscribeToModelMessages();
        listview.SizeChanged += OnSizeChanged;
    }

    public override void OnStop()
    {
        UnsubscribeFromModelMessages();
        listview.SizeChanged -= OnSizeChanged;
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
        ScrollToEnd();
    }

    private void SubscribeToModelMessages()
    {
        // Only messages with this exact string from a sender of this type reach the handler.
        MessagingCenter.Subscribe<DiscussionCommentViewModel>(this, ScrollToEndMessage, (vm) =>
        {
            ScrollToEnd();
        });

        MessagingCenter.Subscribe<OpportunityDiscussionViewModel>(this, ScrollToEndMessage, (vm) =>
        {
            ScrollToEnd();
        });
    }

    private void ScrollToEnd()
    {
        // Cast lets any non-generic item source work; a null or empty source gives null, so
        // nothing scrolls.
        var last = listview.ItemsSource?.Cast<object>().LastOrDefault();
        if (last != null)
        {
            listview.ScrollTo(last, ScrollToPosition.End, animated: true);
        }
    }

    private void UnsubscribeFromModelMessages()
    {
        MessagingCenter.Unsubscribe<DiscussionCommentViewModel>(this, ScrollToEndMessage);
        MessagingCenter.Unsubscribe<OpportunityDiscussionViewModel>(this, ScrollToEndMessage);
    }
}
