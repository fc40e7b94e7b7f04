/*
 * Builds the story editor's controls in code and binds them by property name to the binding
 * context; a bottom side bar shows the opportunity picker or the tips, chosen by a bound tab
 * index.
 */
#nullable enable
using RestSharp;
using ObreRo.Models;
using RalviRix.Mobile.Api.Client;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Work;
using Humanizer;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using FFImageLoading;

namespace ObreRo.Views
{
    public partial class NewStoryPage : ContentPage2
    {
        /// <summary>
        /// Throws if the key is missing or its value isn't a T.
        /// </summary>
        static T GetResource<T>(string key) => (T)Application.Current.Resources[key];

        /// <summary>
        /// The title, editor and bottom bar take their heights from this page's own properties, not
        /// from the binding context.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            SetValue(FixTopPaddingProperty, true);
            BackgroundColor = GetResource<Color>("Accent2");

            var rootGrid = new Grid
            {
                BackgroundColor = GetResource<Color>("Accent2"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainStack = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };

            // Header
            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Padding = new Thickness(20, 10),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };

            var closeButton = new ImageButton2
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 40
            };
            closeButton.SetBinding(ImageButton2.CommandProperty, "GoBackNavigationCommand");
            closeButton.SetValue(ImageButton2.SourceProperty, Xamarin.Forms.ImageSource.FromFile("times"));
            headerGrid.Children.Add(closeButton);

            var titleLabel = new Label { Style = GetResource<Style>("StyleLabelProfileTitle") };
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "PageTitle");
            headerGrid.Children.Add(titleLabel);

            var postLabel = new Label
            {
                Style = GetResource<Style>("StyleLabelProfileTitleButton"),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(postLabel, 2);
            postLabel.SetBinding(Label.TextProperty, "PagePostButtonTitle");
            var postTap = new TapGestureRecognizer();
            postTap.SetBinding(TapGestureRecognizer.CommandProperty, "PostNewStoryCommand");
            postLabel.GestureRecognizers.Add(postTap);
            headerGrid.Children.Add(postLabel);

            mainStack.Children.Add(headerGrid);
            mainStack.Children.Add(new HorizontalLine { Margin = new Thickness(0) });

            // Body
            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            var bodyGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            var imagesGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                Margin = new Thickness(20, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(imagesGrid, 0);
            imagesGrid.SetBinding(IsVisibleProperty, new Binding("ImageItemsCount",
                converter: GetResource<IValueConverter>("NotEquals"), converterParameter: "0"));

            var imagesView = new CollectionView
            {
                HeightRequest = 110,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 8 },
                ItemTemplate = new DataTemplate(LoadImageItemTemplate)
            };
            imagesView.SetBinding(ItemsView.ItemsSourceProperty, "ImageItems");
            imagesGrid.Children.Add(imagesView);
            bodyGrid.Children.Add(imagesGrid);

            var opportunityGrid = new Grid { Margin = new Thickness(20, 5) };
            Grid.SetRow(opportunityGrid, 1);
            opportunityGrid.SetBinding(IsVisibleProperty, new Binding("Opportunity",
                converter: GetResource<IValueConverter>("HasValue")));
            var opportunityView = new NewStoryOpportunityView();
            opportunityView.SetBinding(NewStoryOpportunityView.OpportunityProperty, "Opportunity");
            opportunityView.SetBinding(NewStoryOpportunityView.IsEditableProperty, "IsNewStory");
            opportunityGrid.Children.Add(opportunityView);
            bodyGrid.Children.Add(opportunityGrid);

            var titleEntry = new SimpleEntry
            {
                Margin = new Thickness(23, 8, 20, 8),
                VerticalOptions = LayoutOptions.Start,
                MaxLength = 200,
                Placeholder = "Story title",
                FontSize = GetResource<double>("FontSizeXL"),
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(titleEntry, 2);
            titleEntry.SetBinding(HeightRequestProperty, new Binding("EntryHeight", source: this));
            titleEntry.SetBinding(Entry.TextProperty, "Title");
            bodyGrid.Children.Add(titleEntry);

            var messageGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 60),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(messageGrid, 3);

            var messageEditor = new SimpleEditor
            {
                Margin = new Thickness(20, 0),
                Placeholder = "Write your story here...",
                FontSize = GetResource<double>("FontSizeL"),
                FontFamily = Vars.SemiBoldFont,
                AutoSize = EditorAutoSizeOption.TextChanges,
                TextColor = GetResource<Color>("Accent12"),
                MaxLength = 4000
            };
            messageEditor.SetBinding(Editor.TextProperty, "Message");
            messageEditor.SetBinding(HeightRequestProperty, new Binding("EditorHeight", source: this));
            messageGrid.Children.Add(messageEditor);
            bodyGrid.Children.Add(messageGrid);

            scrollView.Content = bodyGrid;
            mainStack.Children.Add(scrollView);
            rootGrid.Children.Add(mainStack);

            // Tips button
            var tipsFrame = new Xamarin.Forms.Frame
            {
                HeightRequest = 50,
                Padding = new Thickness(20, 0),
                CornerRadius = 25f,
                Margin = new Thickness(20, 20),
                BackgroundColor = GetResource<Color>("InfoAccent1"),
                BorderColor = GetResource<Color>("InfoAccent2"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(tipsFrame, 0);
            var tipsTap = new TapGestureRecognizer();
            tipsTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowTipsCommand");
            tipsFrame.GestureRecognizers.Add(tipsTap);

            var tipsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            tipsStack.Children.Add(new Image
            {
                Source = "lightbulb_on",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 20,
                WidthRequest = 20,
                Margin = new Thickness(0)
            });
            tipsStack.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = GetResource<double>("FontSizeL"),
                Margin = new Thickness(0),
                TextColor = GetResource<Color>("InfoTextAccent"),
                Text = "Tips"
            });
            tipsFrame.Content = tipsStack;
            rootGrid.Children.Add(tipsFrame);

            // Bottom bar
            var bottomBar = new ContentView2
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = GetResource<Color>("Accent2")
            };
            Grid.SetRow(bottomBar, 1);
            bottomBar.SetBinding(HeightRequestProperty, new Binding("TabBarHeight", source: this));
            bottomBar.SetValue(ContentView2.FixBottomPaddingProperty, true);

            var bottomStack = new StackLayout();
            bottomStack.Children.Add(new HorizontalLine { Margin = new Thickness(0) });

            var actionsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Padding = new Thickness(15),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill
            };

            var picturesStack = new StackLayout();
            Grid.SetColumn(picturesStack, 0);
            var picturesTap = new TapGestureRecognizer();
            picturesTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickImagesCommand");
            picturesStack.GestureRecognizers.Add(picturesTap);
            picturesStack.Children.Add(new Image
            {
                Source = "picture",
                WidthRequest = 22,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            picturesStack.Children.Add(new Label
            {
                FontSize = GetResource<double>("FontSizeM"),
                TextColor = GetResource<Color>("Accent24"),
                Text = "Add pictures",
                HorizontalTextAlignment = TextAlignment.Center
            });
            actionsGrid.Children.Add(picturesStack);

            var opportunityStack = new StackLayout();
            Grid.SetColumn(opportunityStack, 1);
            var opportunityTap = new TapGestureRecognizer();
            opportunityTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowOpportunityPickerCommand");
            opportunityStack.GestureRecognizers.Add(opportunityTap);

            var opportunityImage = new Image
            {
                Source = "trip_lightgrey",
                WidthRequest = 22,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            opportunityImage.Triggers.Add(new DataTrigger(typeof(Image))
            {
                Binding = new Binding("Opportunity", converter: GetResource<IValueConverter>("HasValue")),
                Value = "True",
                Setters =
                {
                    new Setter { Property = Image.SourceProperty, Value = Xamarin.Forms.ImageSource.FromFile("trip_disabled") }
                }
            });
            opportunityStack.Children.Add(opportunityImage);

            var opportunityLabel = new Label
            {
                FontSize = GetResource<double>("FontSizeM"),
                TextColor = GetResource<Color>("Accent24"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Link opportunity"
            };
            opportunityLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Opportunity", converter: GetResource<IValueConverter>("HasValue")),
                Value = "True",
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = GetResource<Color>("Accent23") }
                }
            });
            opportunityStack.Children.Add(opportunityLabel);
            actionsGrid.Children.Add(opportunityStack);

            bottomStack.Children.Add(actionsGrid);
            bottomBar.Content = bottomStack;
            rootGrid.Children.Add(bottomBar);

            // Side bar
            var sideBar = new SideBar
            {
                Side = SideBarSides.Bottom,
                IsFullSize = false,
                ContentSize = new GridLength(7, GridUnitType.Star),
                IsSwipeEnabled = false,
                BackgroundColor = Color.Transparent
            };
            Grid.SetRowSpan(sideBar, 2);

            var sideBarFrame = new Frame2
            {
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("Accent2"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            sideBarFrame.SetValue(Xamarin.Forms.Frame.CornerRadiusProperty, 5f);
            sideBarFrame.SetValue(Frame2.HasShadowProperty, true);

            var tabGroup = new TabGroup
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                IsTabBarVisible = false
            };
            tabGroup.SetBinding(TabGroup.SelectedIndexProperty, "SelectedSidebarIndex");

            var opportunityPicker = new OpportunityPickerView();
            opportunityPicker.SetBinding(OpportunityPickerView.OpportunitiesProperty, "UserOpportunities");
            opportunityPicker.SetBinding(OpportunityPickerView.PickOpportunityCommandProperty, "PickOpportunityCommand");
            tabGroup.Children.Add(opportunityPicker);

            var tipsView = new NewStoryTipsView();
            tipsView.SetBinding(NewStoryTipsView.CloseTipsCommandProperty, "HideSideBarCommand");
            tabGroup.Children.Add(tipsView);

            sideBarFrame.Content = tabGroup;
            sideBar.Body = sideBarFrame;
            rootGrid.Children.Add(sideBar);

            Content = rootGrid;
        }
    }
}
