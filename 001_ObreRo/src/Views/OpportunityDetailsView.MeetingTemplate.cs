/*
 * Builds the visual tree for one meeting item in code: a padded frame holding a two-column grid,
 * with a calendar icon on the left and a stack of name, date and time labels on the right. Colours
 * and font sizes come from FindResource. It searches the elements in parentValues before the
 * application resources, so parentValues should be set before LoadDataTemplate runs if their
 * resources are to take precedence. The labels bind to Model.Name, HasDate, DatePeriodText and
 * TimePeriodText on the item's binding context.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObreRo.Views {

    public partial class OpportunityDetailsView : global::RedCorners.Forms.ContentView2 {
        private sealed partial class MeetingTemplateLoader
            {
            /// <summary>
            /// Elements whose resource dictionaries are searched in array order; when null, lookup
            /// goes straight to the application resources.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
              var frame2 = new global::RedCorners.Forms.Frame2();
              frame2.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10.0));
              ((Frame) frame2).BorderColor = (Color) FindResource("Accent6");

              var grid = new Grid();
              grid.ColumnDefinitions = new ColumnDefinitionCollection
              {
                  new ColumnDefinition { Width = GridLength.Auto },
                  new ColumnDefinition { Width = GridLength.Star }
              };
              grid.ColumnSpacing = 20.0;

              var image = new Image
              {
                  HeightRequest = 20.0,
                  WidthRequest = 20.0,
                  HorizontalOptions = LayoutOptions.Center,
                  VerticalOptions = LayoutOptions.Start,
                  Source = ImageSource.FromFile("calendar")
              };
              grid.Children.Add(image);

              var stackLayout = new StackLayout();
              // Column 1 is the star column, so the text gets whatever width the auto-sized icon
              // column leaves.
              Grid.SetColumn(stackLayout, 1);

              var nameLabel = new Label
              {
                  FontAttributes = FontAttributes.Bold,
                  FontSize = (double) FindResource("FontSizeL"),
                  TextColor = (Color) FindResource("Accent4")
              };
              nameLabel.SetBinding(Label.TextProperty, "Model.Name");
              stackLayout.Children.Add(nameLabel);

              var dateLabel = new Label
              {
                  FontSize = (double) FindResource("FontSizeM"),
                  TextColor = (Color) FindResource("Accent4")
              };
              // The date and time labels share the HasDate binding, so both hide together when
              // there is no date.
              dateLabel.SetBinding(VisualElement.IsVisibleProperty, "HasDate");
              dateLabel.SetBinding(Label.TextProperty, "DatePeriodText");
              stackLayout.Children.Add(dateLabel);

              var timeLabel = new Label
              {
                  FontSize = (double) FindResource("FontSizeM"),
                  TextColor = (Color) FindResource("Accent6")
              };
              timeLabel.SetBinding(VisualElement.IsVisibleProperty, "HasDate");
              timeLabel.SetBinding(Label.TextProperty, "TimePeriodText");
              stackLayout.Children.Add(timeLabel);

              grid.Children.Add(stackLayout);
              frame2.SetValue(ContentView.ContentProperty, grid);
              return frame2;
            }

            /// <summary>
            /// Returns the first match: the earliest VisualElement in parentValues whose Resources
            /// contain key, otherwise Application.Current's resources. Entries that are not
            /// VisualElements are skipped. A missing key throws KeyNotFoundException, which aborts
            /// LoadDataTemplate.
            /// </summary>
            private object FindResource(string key)
            {
              if (parentValues != null)
              {
                  foreach (var parent in parentValues)
                  {
                      if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                          return value;
                  }
              }
              if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                  return appValue;
              throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
            }

    }
}
