// Stand-in for Rg.Plugins.Popup's PopupPage and its animation settings: a ContentPage shown above
// every other page while it is on PopupNavigation.Instance.PopupStack.
using System.Windows.Input;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundInputTransparentProperty =
            BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundClickedCommandProperty =
            BindableProperty.Create(nameof(BackgroundClickedCommand), typeof(ICommand), typeof(PopupPage));
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage));

        /// <summary>The content keeps clear of the system bars (the phone has none).</summary>
        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        /// <summary>A tap on the background also reaches the page beneath.</summary>
        public bool BackgroundInputTransparent
        {
            get => (bool)GetValue(BackgroundInputTransparentProperty);
            set => SetValue(BackgroundInputTransparentProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public ICommand BackgroundClickedCommand
        {
            get => (ICommand)GetValue(BackgroundClickedCommandProperty);
            set => SetValue(BackgroundClickedCommandProperty, value);
        }

        /// <summary>How the popup moves in and out; the phone shows it at once.</summary>
        public ScaleAnimation Animation
        {
            get => (ScaleAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// A tap outside the popup's content: runs BackgroundClickedCommand, closes this popup when
        /// CloseWhenBackgroundIsClicked, and returns true when the tap should go on to the page
        /// beneath (BackgroundInputTransparent).
        /// </summary>
        public bool SendBackgroundClick()
        {
            var command = BackgroundClickedCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
            if (CloseWhenBackgroundIsClicked)
                PopupNavigation.Instance.RemovePageAsync(this);
            return BackgroundInputTransparent;
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum PopupPosition { Center, Top, Bottom }

    /// <summary>Scale and slide settings of a popup's entry and exit (durations in ms).</summary>
    public class ScaleAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public bool HasBackgroundAnimation { get; set; } = true;
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public PopupPosition PositionIn { get; set; }
        public PopupPosition PositionOut { get; set; }
    }
}
