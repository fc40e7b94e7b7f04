/*
 * Displays a discussion comment from compiled XAML and exposes a bindable reply command that a
 * hosting page can bind or set.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscussionCommentView : RedCorners.Forms.Frame2
    {
        public DiscussionCommentView() {
            InitializeComponent();
        }

        public ICommand ReplyToCommentCommand
        {
            get => (ICommand)GetValue(ReplyToCommentCommandProperty);
            set => SetValue(ReplyToCommentCommandProperty, value);
        }

        /// <summary>
        /// Registered with no default value, so the command stays null until it is bound or set.
        /// </summary>
        public static readonly BindableProperty ReplyToCommentCommandProperty = BindableProperty.Create(
            nameof(ReplyToCommentCommand), typeof(ICommand), typeof(DiscussionCommentView));
    }
}
