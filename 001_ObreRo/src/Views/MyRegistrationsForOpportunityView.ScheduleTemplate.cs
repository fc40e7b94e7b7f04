/*
 * Builds the visual tree for each schedule row of a registration card as a DataTemplate: a
 * horizontal rule above a two-column grid holding title and subtitle text on the left and a cancel
 * button or busy spinner on the right. Every control binds by path to the row's binding context
 * (Title, Subtitle, CancelCommand, IsIdle, CanCancel, IsBusy), so the row's data object drives the
 * text, the visibility and the cancel action. ScheduleTemplateLoader supplies the rows by
 * instantiating the template and creating its content. Fonts, colors and the "And" converter are
 * read from application resources while the tree is built, so a missing key or a value of another
 * type makes the lookup or cast fail.
 */
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.Views
{
    public partial class MyRegistrationsForOpportunityView : ContentView2
    {
        private sealed partial class RegistrationCardTemplateLoader
        {
            internal MyRegistrationsForOpportunityView root;
            internal object[] parentValues;
        }

        // The schedule rows of the card (ScheduleTemplateLoader in MyRegistrationsForOpportunityView.RegistrationCardTemplate.cs) are RegistrationTemplate rows.
        private sealed class ScheduleTemplateLoader
        {
            internal MyRegistrationsForOpportunityView root;
            internal object[] parentValues;
            /// <summary>
            /// Each call builds a new template and a fresh visual tree, so rows never share
            /// controls.
            /// </summary>
            internal object LoadDataTemplate() => new RegistrationTemplate().CreateContent();
        }

        class RegistrationTemplate : DataTemplate
        {
            /// <summary>
            /// Hands the static factory to DataTemplate, which runs it each time content is
            /// created.
            /// </summary>
            public RegistrationTemplate() : base(LoadTemplate)
            {
            }

            static object LoadTemplate()
            {
                var titleLabel = new Label()
                {
                    FontSize = (double)Application.Current.Resources["FontSizeL"],
                    TextColor = (Color)Application.Current.Resources["Accent4"],
                    FontAttributes = FontAttributes.Bold
                };
                // Only a path is given, so the source is the binding context that the row inherits
                // from its data item.
                titleLabel.SetBinding(Label.TextProperty, "Title");

                var subtitleLabel = new Label()
                {
                    FontSize = (double)Application.Current.Resources["FontSizeL"],
                    TextColor = (Color)Application.Current.Resources["Accent21"]
                };
                subtitleLabel.SetBinding(Label.TextProperty, "Subtitle");

                var cancelTap = new TapGestureRecognizer();
                // The inner label is input-transparent, so a tap anywhere on the frame reaches
                // this recognizer and runs the bound command.
                cancelTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelCommand");

                var cancelFrame = new Frame()
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(8, 5),
                    BackgroundColor = (Color)Application.Current.Resources["Accent25"],
                    Content = new Label()
                    {
                        Text = "Cancel",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = (double)Application.Current.Resources["FontSizeM"],
                        TextColor = (Color)Application.Current.Resources["Accent12"],
                        InputTransparent = true
                    },
                    GestureRecognizers =
                    {
                        cancelTap
                    }
                };
                // The frame shows only when the "And" converter finds both IsIdle and CanCancel
                // true. For example, IsIdle true with CanCancel false hides it.
                cancelFrame.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding()
                {
                    Converter = (IMultiValueConverter)Application.Current.Resources["And"],
                    Bindings =
                    {
                        new Binding("IsIdle"),
                        new Binding("CanCancel"),
                    },
                });
                // Column 1 has Auto width, so it sizes to the button, and the star column 0 takes
                // the remaining width.
                Grid.SetColumn(cancelFrame, 1);

                var busyIndicator = new ActivityIndicator()
                {
                    Color = (Color)Application.Current.Resources["Accent25"],
                    HeightRequest = 18,
                    WidthRequest = 18,
                };
                // The indicator shares column 1 with the cancel frame, so both occupy the same
                // cell and overlap; it spins only while the row is busy, when the frame is hidden.
                busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
                // Visibility also follows IsBusy, so the indicator appears only while the row is
                // busy.
                busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
                Grid.SetColumn(busyIndicator, 1);

                // The separator line sits above each row's grid, which is padded 20 horizontally
                // and 10 vertically.
                return new StackLayout()
                {
                    Children =
                    {
                        new HorizontalLine(),
                        new Grid()
                        {
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = GridLength.Star },
                                new ColumnDefinition { Width = GridLength.Auto }
                            },
                            Padding = new Thickness(20, 10),
                            Children =
                            {
                                new StackLayout()
                                {
                                    // Centers the title and subtitle vertically against the button
                                    // or spinner. Zero spacing keeps the two lines tight together.
                                    VerticalOptions = LayoutOptions.Center,
                                    Spacing = 0,
                                    Children =
                                    {
                                        titleLabel,
                                        subtitleLabel,
                                    }
                                },
                                cancelFrame,
                                busyIndicator
                            }
                        }
                    }
                };
            }
        }
    }
}
