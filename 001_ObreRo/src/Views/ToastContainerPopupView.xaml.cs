/*
 * Builds a toast popup's content at runtime from a ToastEventModel. The layout is a two-column
 * grid with an optional icon badge on the left, and on the right a vertical stack holding an
 * optional title, description and up to two tappable text buttons. A model field adds a view only
 * when it is non-empty. The "Accent1" app resource, or black when it is absent, colors both the
 * icon background and the button text. Each call replaces the content of the toast element, so
 * only the last model passed to ShowToast is shown.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Humanizer;
using Rg.Plugins.Popup.Extensions;
using ObreRo.Models;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToastContainerPopupView : PopupPage
	{
		public ToastContainerPopupView()
		{
			InitializeComponent();
        }

        public void ShowToast(ToastEventModel model)
        {
            // The first column is sized to the icon and the star column takes the remaining width
            // for the text stack.
            var grid = new Grid
            {
                Margin = 16,
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                  },
                InputTransparent = false,
                CascadeInputTransparent = true

            };

            var color = Color.Black;
            // The cast expects the "Accent1" resource to hold a Color. With no such key, the
            // default black is kept.
            if (Xamarin.Forms.Application.Current.Resources.TryGetValue("Accent1", out var accent))
            {
                color = (Color)accent;
            }

            // ImageSourceConverter turns the icon string into an ImageSource. No column is set
            // here, so the frame lands in column 0 by default.
            if (!String.IsNullOrEmpty(model.Icon))
            {
                grid.Children.Add(new Frame
                {
                    Content = new Image
                    {
                        Source = new ImageSourceConverter().ConvertFromInvariantString(model.Icon) as ImageSource,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = 50,
                        WidthRequest = 50,
                    },
                    CornerRadius = 20,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Padding = 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = color
                });
            }

            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                InputTransparent = false
            };
            // Title and description are added only when non-empty, so a model with neither leaves
            // only the icon and any buttons.
            if (!String.IsNullOrEmpty(model.Title))
            {
                stackLayout.Children.Add(new Label
                {
                    Text = model.Title,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(4, 0, 0, 0),
                    FontSize = 18,
                    LineHeight = 1.2

                });
            }
            if (!String.IsNullOrEmpty(model.Description))
            {
                stackLayout.Children.Add(new Label
                {
                    Text = model.Description,
                    Margin = new Thickness(4, 4, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                });
            }

            // The button row is built only when at least one button text exists. EndAndExpand
            // pushes it to the right edge of the stack.
            if (!String.IsNullOrEmpty(model.LeftButtonText) || !String.IsNullOrEmpty(model.RightButtonText))
            {
                var buttonContainer = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    InputTransparent = false,
                    CascadeInputTransparent = true,
                    Spacing = 0
                };

                if (!String.IsNullOrEmpty(model.LeftButtonText))
                {
                    var leftButton = new Label
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        Text = model.LeftButtonText,
                        FontAttributes = FontAttributes.Bold,
                        TextDecorations = TextDecorations.Underline,
                        TextColor = color,
                        Margin = new Thickness(0, 4, 4,4)
                    };
                    var leftTap = new TapGestureRecognizer();
                    // The command runs first with a null parameter, and only then are all open
                    // popups closed, this toast included. With no command set, the tap just
                    // dismisses.
                    leftTap.Tapped += (sender, args) =>
                    {
                        model.LeftButtonCommand?.Execute(null);
                        Navigation.PopAllPopupAsync();
                    };
                    leftButton.GestureRecognizers.Add(leftTap);

                    buttonContainer.Children.Add(leftButton);
                }

                if (!String.IsNullOrEmpty(model.RightButtonText))
                {
                    var rightButton = new Label
                    {
                        HorizontalOptions = LayoutOptions.End,
                        Text = model.RightButtonText,
                        FontAttributes = FontAttributes.Bold,
                        TextDecorations = TextDecorations.Underline,
                        TextColor = color,
                        Margin = new Thickness(10,4, 4,4),
                        InputTransparent = false
                    };
                    var rightTap = new TapGestureRecognizer();
                    // Mirrors the left button, except for the larger left margin that separates
                    // the two labels.
                    rightTap.Tapped += (sender, args) =>
                    {
                        model.RightButtonCommand?.Execute(null);
                        Navigation.PopAllPopupAsync();
                    };
                    rightButton.GestureRecognizers.Add(rightTap);
                    buttonContainer.Children.Add(rightButton);
                }
                stackLayout.Children.Add(buttonContainer);
            }

            // Setting column 1 keeps the text to the right of the icon. When there is no icon, the
            // auto column has nothing to size and the text can take the full width.
            Grid.SetColumn(stackLayout, 1);
            grid.Children.Add(stackLayout);

            // Assigning the grid here discards any layout from an earlier call.
            toast.Content = grid;
        }
    }
}
