/*
 * Shows an opportunity's discussion list and slides its header away during large scroll jumps. The
 * view listens for the view model's scroll-to-end message from OnStart until OnStop. The scroll
 * handler and that message handler share previousOffset, the offset each scroll is measured
 * against.
 */
using RedCorners.Forms;
using Rg.Plugins.Popup.Extensions;
using ObreRo.Models;
using ObreRo.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityDiscussionView : ContentView2
    {
        public const string ScrollToEndMessage = nameof(OpportunityDiscussionView) + "_ScrollToEnd";
        double previousOffset = 0;

        /// <summary>
        /// Leaves 150 units beside the editor, so a 400-wide screen gives 250.
        /// </summary>
        public double NewCommentEditorWidth { get; set; } = CurrentDeviceInfo.ScreenWidth - 50 - 50 - 50;

        public OpportunityDiscussionView()
        {
            InitializeComponent();
        }

        public override void OnStart()
        {
            SubscribeToModelMessages();
        }

        public override void OnStop()
        {
            UnsubscribeFromModelMessages();
        }

        private void SubscribeToModelMessages()
        {
            MessagingCenter.Subscribe<OpportunityDiscussionViewModel>(this, ScrollToEndMessage, sender =>
           {
               // The first item of the list source is treated as the newest comment, and an empty
               // list skips the scroll.
               var newest = listview.ItemsSource.Cast<object>().FirstOrDefault();
               if (newest != null)
                   listview.ScrollTo(newest, ScrollToPosition.End, true);

               // The next scroll event is then measured from zero.
               previousOffset = 0;
           });
        }

        private void UnsubscribeFromModelMessages()
        {
            MessagingCenter.Unsubscribe<OpportunityDiscussionViewModel>(this, ScrollToEndMessage);
        }

        async void ListView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var animationFinished = false;
            var visibility = true;
            var translationY = 0.0;

            // A move of more than 45 units hides the header: 0 to 60 slides it up 30, while 0 to
            // 40 restores it.
            if (Math.Abs(previousOffset - e.ScrollY) > 45)
            {
                translationY = -30;
                visibility = false;
            }
            else if (Math.Abs(previousOffset - e.ScrollY) <= 45)
            {
                translationY = 0;
                visibility = true;
            }
            else
            {
                return;
            }

            await header.TranslateTo(header.TranslationX, translationY, 300);

            await Task.Delay(200);

            // The visibility change waits for the 300 ms slide plus a 200 ms pause.
            header.IsVisible = visibility;

            // This runs after the awaits, so scroll events that arrive meanwhile still compare
            // against the older offset.
            previousOffset = Math.Abs(e.ScrollY);
        }
    }
}
