/*
 * Code-behind for a story-editing page that gives its layout fixed thickness values and sizes the
 * editor from the screen height. When the page appears, it takes its view model from the
 * BindingContext and prints the image items' state.
 */
using ObreRo.ViewModels;
using RedCorners.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewStoryPage : ContentPage2
    {
        public ObreRo.ViewModels.NewStoryViewModel ViewModel { get; set; }
        public Thickness EntryHeight
        {
            get
            {
                return new Thickness(30);
            }
        }
        public Thickness TabBarHeight
        {
            get
            {
                return new Thickness(50);
            }
        }
        public Thickness EditorHeight
        {
            get
            {
                // Subtracts the Top of the entry and tab bar thicknesses, so a screen height of
                // 800 gives 800 - 30 - 50 = 720 on all four sides.
                return new Thickness(CurrentDeviceInfo.ScreenHeight - EntryHeight.Top - TabBarHeight.Top);
            }
        }
        public NewStoryPage()
        {
            InitializeComponent();
            Console.WriteLine("Debug-- NewStoryPage");
        }
        protected override void OnAppearing()
        {
            // If the BindingContext is another type, the cast leaves ViewModel null, and the
            // null-conditional call below then does nothing.
            ViewModel = this.BindingContext as NewStoryViewModel;
            ViewModel?.ImageItems.PrintItemsState();
        }
        private void DragGestureRecognizer_DragStarting_Collection(object sender, DragStartingEventArgs e)
        {

        }

        private void DragGestureRecognizer_DragCompleted_Collection(object sender, DropCompletedEventArgs e)
        {

        }
        private void DropGestureRecognizer_Drop_Collection(object sender, DropEventArgs e)
        {
            // Handled tells Xamarin.Forms to skip its own drop processing.
            e.Handled = true;
        }
    }
}
