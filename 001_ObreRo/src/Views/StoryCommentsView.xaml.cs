/*
 * Keeps a comment list scrolled to its newest entry: whenever the bindable comment count changes,
 * the property-changed handler scrolls the list to its last item.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObreRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryCommentsView : RedCorners.Forms.ContentView2
    {
        /// <summary>
        /// Defaults to 0 and binds one-way, so the bound source pushes new counts in and the view's
        /// PropertyChanged event reacts.
        /// </summary>
        public static readonly BindableProperty CommentsCountProperty = BindableProperty.Create(nameof(CommentsCount), typeof(int), typeof(StoryCommentsView), 0, BindingMode.OneWay);
        public int CommentsCount
        {
            get => (int) GetValue(CommentsCountProperty);
            set => SetValue(CommentsCountProperty, value);
        }
        
        /// <summary>
        /// Computed once per instance from the screen width minus 150, e.g. 400 gives 250.
        /// </summary>
        public double NewCommentEditorWidth { get; set; } = CurrentDeviceInfo.ScreenWidth - 50 - 50 - 50;

        public StoryCommentsView()
        {
            InitializeComponent();
            
            PropertyChanged += StoryCommentsView_PropertyChanged;
        }

        void StoryCommentsView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CommentsCount))
            {
                // Animates the last item to the top; an empty list yields null.
                CommentList.ScrollTo(CommentList.ItemsSource.Cast<object>().LastOrDefault(), ScrollToPosition.Start, true);
            }
        }
    }
}
