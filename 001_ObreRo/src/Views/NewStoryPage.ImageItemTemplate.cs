/*
 * Builds in code the view for one image item on the new-story page: a grid holding a rounded
 * cached image, a "COVER" badge and a tap target for image actions. Drag and drop on the grid and
 * image fire both page event handlers and commands bound on the page's view model. Colors, a font
 * size and a converter are looked up in page resources first, then application resources. Bindings
 * without an explicit source resolve against the item's binding context, which is expected to
 * expose Item.Url and Index.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace ObreRo.Views
{
    public partial class NewStoryPage : RedCorners.Forms.ContentPage2
    {
        /// <summary>
        /// A new loader is made on each call, and each load returns a new grid, so no two items
        /// share views.
        /// </summary>
        object LoadImageItemTemplate() => new ImageItemTemplateLoader { root = this }.LoadDataTemplate();

        private sealed partial class ImageItemTemplateLoader
        {
            internal NewStoryPage root;

            internal object LoadDataTemplate()
            {
                // A key found in the page's resources wins; otherwise the application dictionary's
                // indexer is used, which throws if the key is missing there too.
                object GetResource(string key) =>
                    root.Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

                var grid = new Grid();
                // Gives each grid its own name scope, separate from the page's.
                Xamarin.Forms.Internals.NameScope.SetNameScope(grid, new Xamarin.Forms.Internals.NameScope());

                var dropGesture = new DropGestureRecognizer { AllowDrop = true };
                // The commands bind with source set to the page, so they reach its ViewModel
                // rather than the item; their parameters bind to ".", which is the item's own
                // binding context.
                dropGesture.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, new Binding("ViewModel.ImageItems.ItemDragLeave", source: root));
                dropGesture.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
                dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandProperty, new Binding("ViewModel.ImageItems.ItemDraggedOver", source: root));
                dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
                // The Drop event handler and the bound DropCommand are both attached, so a drop
                // reaches the page code-behind and the view model.
                dropGesture.Drop += root.DropGestureRecognizer_Drop_Collection;
                dropGesture.SetBinding(DropGestureRecognizer.DropCommandProperty, new Binding("ViewModel.ImageItems.ItemDropped", source: root));
                dropGesture.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(dropGesture);

                var image = new CachedImage();
                Grid.SetColumn(image, 0);
                image.SetBinding(CachedImage.SourceProperty, new Binding("Item.Url"));
                image.HeightRequest = 90;
                image.WidthRequest = 100;
                image.Aspect = Aspect.Fill;
                image.VerticalOptions = LayoutOptions.Center;
                // Rounds the loaded image with radius 30 before it is shown in the 100 by 90 box.
                image.Transformations.Add(new RoundedTransformation { Radius = 30 });

                var dragGesture = new DragGestureRecognizer { CanDrag = true };
                // As with dropping, the drag start and completion each go to a page handler and to
                // a view model command.
                dragGesture.DropCompleted += root.DragGestureRecognizer_DragCompleted_Collection;
                dragGesture.SetBinding(DragGestureRecognizer.DropCompletedCommandProperty, new Binding("ViewModel.ImageItems.ItemDropCompleted", source: root));
                dragGesture.DragStarting += root.DragGestureRecognizer_DragStarting_Collection;
                dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, new Binding("ViewModel.ImageItems.ItemDragged", source: root));
                dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
                image.GestureRecognizers.Add(dragGesture);
                grid.Children.Add(image);

                var coverFrame = new Frame
                {
                    CornerRadius = 8,
                    Padding = new Thickness(8),
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = (Color)GetResource("Accent15"),
                };
                // Visibility comes from the "Equals" resource converter applied to Index with
                // parameter "0", so for example an item with Index 0 is compared against "0".
                coverFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Index", converter: (IValueConverter)GetResource("Equals"), converterParameter: "0"));
                coverFrame.HorizontalOptions = LayoutOptions.Start;
                coverFrame.VerticalOptions = LayoutOptions.End;

                var coverLabel = new Label
                {
                    Text = "COVER",
                    FontSize = (double)GetResource("FontSizeS"),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = Vars.SemiBoldFont,
                    TextColor = (Color)GetResource("Accent14"),
                    HorizontalOptions = LayoutOptions.Start,
                };
                coverFrame.Content = coverLabel;
                grid.Children.Add(coverFrame);

                var actionsFrame = new Frame
                {
                    InputTransparent = false,
                    CornerRadius = 15,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Padding = new Thickness(4),
                    Margin = new Thickness(0, 15, 5, 0),
                    BackgroundColor = (Color)GetResource("Accent15"),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                };

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.ShowImageActionsCommand", source: root));
                // The tap sends the item's Index, not the item itself, to ShowImageActionsCommand.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Index"));
                actionsFrame.GestureRecognizers.Add(tapGesture);

                var actionsIcon = new Image
                {
                    Source = "dotshorizontal",
                    HeightRequest = 18,
                    WidthRequest = 18,
                };
                actionsFrame.Content = actionsIcon;
                grid.Children.Add(actionsFrame);

                // Returned as object, the grid holds the image first, then the badge and actions
                // frame layered over it in the same cell.
                return grid;
            }
        }
    }
}
