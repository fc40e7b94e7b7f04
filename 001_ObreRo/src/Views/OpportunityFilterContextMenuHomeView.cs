/*
 * Builds a filter panel in code whose fields bind by property name to the binding context; the
 * date and list pickers stay hidden and open when their visible field is tapped.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityFilterContextMenuHomeView : RedCorners.Forms.ContentView2
    {
        TapGestureRecognizer tapStartDate, tapEndDate, tapLocationTypePicker, tapDistancePicker;
        DatePicker pckStartDate, pckEndDate;
        Picker pckLocationType, pckDistance;

        public OpportunityFilterContextMenuHomeView()
        {
            // Must run before the handlers below, since it creates the recognizers and pickers
            // they use.
            InitializeComponent();
            // A tap on a field opens its hidden picker.
            tapStartDate.Tapped += (s, e) => pckStartDate.Focus();
            tapEndDate.Tapped += (s, e) => pckEndDate.Focus();
            tapLocationTypePicker.Tapped += (s, e) => pckLocationType.Focus();
            tapDistancePicker.Tapped += (s, e) => pckDistance.Focus();
        }

        /// <summary>
        /// Throws if the app resource key is missing or holds another type.
        /// </summary>
        static T Res<T>(string key) => (T)Application.Current.Resources[key];

        private void InitializeComponent()
        {
            var rootGrid = new Grid
            {
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, *, Auto")
            };

            // Header
            var headerStack = new StackLayout();
            var headerGrid = new Grid { Style = Res<Style>("StyleGridContextMenuItem") };

            headerGrid.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = Res<Style>("StyleLabelContextMenuTitle"),
                Text = "Filter"
            });

            var cancelLabel = new Label
            {
                FontSize = Res<double>("FontSizeM"),
                HorizontalOptions = LayoutOptions.Start,
                Style = Res<Style>("StyleLabelContextMenuTitle"),
                Text = "Cancel",
                TextColor = Res<Color>("LinkAccent1")
            };
            var tapCancel = new TapGestureRecognizer();
            tapCancel.SetBinding(TapGestureRecognizer.CommandProperty, "CancelCommand");
            cancelLabel.GestureRecognizers.Add(tapCancel);
            headerGrid.Children.Add(cancelLabel);

            var resetLabel = new Label
            {
                FontSize = Res<double>("FontSizeM"),
                HorizontalOptions = LayoutOptions.End,
                Style = Res<Style>("StyleLabelContextMenuTitle"),
                Text = "Reset",
                TextColor = Res<Color>("LinkAccent1")
            };
            var tapReset = new TapGestureRecognizer();
            tapReset.SetBinding(TapGestureRecognizer.CommandProperty, "ResetCommand");
            resetLabel.GestureRecognizers.Add(tapReset);
            headerGrid.Children.Add(resetLabel);

            headerStack.Children.Add(headerGrid);
            headerStack.Children.Add(new RedCorners.Forms.HorizontalLine());
            rootGrid.Children.Add(headerStack);

            // Filters
            var lineStyle = new Style(typeof(RedCorners.Forms.HorizontalLine));
            lineStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0) });
            var scrollResources = new ResourceDictionary();
            scrollResources.Add(lineStyle);

            var scroll = new ScrollView { Resources = scrollResources };
            Grid.SetRow(scroll, 1);

            var filterStack = new StackLayout
            {
                Spacing = 0,
                Style = Res<Style>("StyleStackContextMenu")
            };

            filterStack.Children.Add(new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                Style = Res<Style>("StyleLabelFilterItemTitle"),
                Text = "Date Range"
            });

            // Date range
            var dateGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto, *"),
                ColumnSpacing = 15,
                HeightRequest = 60,
                Style = Res<Style>("StyleGridContextMenuItem")
            };

            var startOutline = new OutlineView { Style = Res<Style>("StyleOutlineField") };
            Grid.SetColumn(startOutline, 0);
            dateGrid.Children.Add(startOutline);

            var startLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Res<Color>("Accent12"),
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(startLabel, 0);
            startLabel.SetBinding(Label.TextProperty, new Binding("StartDateNullable", converter: Res<IValueConverter>("DateToString"), converterParameter: "Start Date"));
            tapStartDate = new TapGestureRecognizer();
            startLabel.GestureRecognizers.Add(tapStartDate);
            dateGrid.Children.Add(startLabel);

            var endOutline = new OutlineView { Style = Res<Style>("StyleOutlineField") };
            Grid.SetColumn(endOutline, 2);
            dateGrid.Children.Add(endOutline);

            var endLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Res<Color>("Accent12"),
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(endLabel, 2);
            endLabel.SetBinding(Label.TextProperty, new Binding("EndDateNullable", converter: Res<IValueConverter>("DateToString"), converterParameter: "End Date"));
            tapEndDate = new TapGestureRecognizer();
            endLabel.GestureRecognizers.Add(tapEndDate);
            dateGrid.Children.Add(endLabel);

            pckStartDate = new DatePicker { IsVisible = false };
            pckStartDate.SetBinding(DatePicker.DateProperty, "StartDate");
            pckStartDate.SetBinding(DatePicker.MaximumDateProperty, "MaxDate", BindingMode.OneTime);
            pckStartDate.SetBinding(DatePicker.MinimumDateProperty, "MinDate", BindingMode.OneTime);
            dateGrid.Children.Add(pckStartDate);

            pckEndDate = new DatePicker { IsVisible = false };
            pckEndDate.SetBinding(DatePicker.DateProperty, "EndDate");
            pckEndDate.SetBinding(DatePicker.MaximumDateProperty, "MaxDate", BindingMode.OneTime);
            pckEndDate.SetBinding(DatePicker.MinimumDateProperty, "MinDate", BindingMode.OneTime);
            dateGrid.Children.Add(pckEndDate);

            var arrowImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                Source = "arrowrightb",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            Grid.SetColumn(arrowImage, 1);
            dateGrid.Children.Add(arrowImage);

            filterStack.Children.Add(dateGrid);
            filterStack.Children.Add(new RedCorners.Forms.HorizontalLine());

            // Opportunity type
            var durationGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto"),
                ColumnSpacing = 16,
                Style = Res<Style>("StyleGridFilterCategory"),
                VerticalOptions = LayoutOptions.Start
            };
            var tapDuration = new TapGestureRecognizer();
            tapDuration.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDurationCommand");
            durationGrid.GestureRecognizers.Add(tapDuration);

            var durationStack = new StackLayout
            {
                Spacing = 2,
                Style = Res<Style>("StyleStackFilterCategory"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(durationStack, 0);
            durationStack.Children.Add(new Label
            {
                Style = Res<Style>("StyleLabelFilterItemTitle"),
                Text = "Opportunity Type"
            });
            var durationValue = new Label
            {
                MaxLines = 2,
                Style = Res<Style>("StyleLabelFilterItemValue"),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            durationValue.SetBinding(Label.TextProperty, "Duration.SelectionText");
            durationStack.Children.Add(durationValue);
            durationGrid.Children.Add(durationStack);

            var durationChevron = new Image { Style = Res<Style>("StyleImageFilterChevronRight") };
            Grid.SetColumn(durationChevron, 1);
            durationGrid.Children.Add(durationChevron);

            filterStack.Children.Add(durationGrid);

            var organizationLine = new RedCorners.Forms.HorizontalLine();
            organizationLine.SetBinding(VisualElement.IsVisibleProperty, "ShowOrganizations");
            filterStack.Children.Add(organizationLine);

            // Partner organization
            var organizationGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto"),
                ColumnSpacing = 16,
                Style = Res<Style>("StyleGridFilterCategory"),
                VerticalOptions = LayoutOptions.Start
            };
            organizationGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowOrganizations");
            var tapOrganization = new TapGestureRecognizer();
            tapOrganization.SetBinding(TapGestureRecognizer.CommandProperty, "ShowPartnerOrganizationCommand");
            organizationGrid.GestureRecognizers.Add(tapOrganization);

            var organizationStack = new StackLayout
            {
                Spacing = 2,
                Style = Res<Style>("StyleStackFilterCategory"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(organizationStack, 0);
            organizationStack.Children.Add(new Label
            {
                Style = Res<Style>("StyleLabelFilterItemTitle"),
                Text = "Partner Organization"
            });
            var organizationValue = new Label
            {
                MaxLines = 2,
                Style = Res<Style>("StyleLabelFilterItemValue"),
                TextType = TextType.Html,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            organizationValue.SetBinding(Label.TextProperty, "PartnerOrganization.SelectionText");
            organizationStack.Children.Add(organizationValue);
            organizationGrid.Children.Add(organizationStack);

            var organizationChevron = new Image { Style = Res<Style>("StyleImageFilterChevronRight") };
            Grid.SetColumn(organizationChevron, 1);
            organizationGrid.Children.Add(organizationChevron);

            filterStack.Children.Add(organizationGrid);
            filterStack.Children.Add(new RedCorners.Forms.HorizontalLine());

            // Categories
            var categoriesStack = new StackLayout();
            categoriesStack.SetBinding(BindableLayout.ItemsSourceProperty, "Categories");
            BindableLayout.SetItemTemplate(categoriesStack, new DataTemplate(CreateCategoryTemplate));
            filterStack.Children.Add(categoriesStack);

            // Location
            var locationLabel = new Label
            {
                Margin = new Thickness(20, 10, 0, 0),
                Style = Res<Style>("StyleLabelFilterItemTitle"),
                Text = "Location"
            };
            locationLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowLocationOptions");
            filterStack.Children.Add(locationLabel);

            var locationTypeGrid = new Grid
            {
                Margin = new Thickness(20, 10, 20, 0),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto"),
                ColumnSpacing = 10,
                HeightRequest = 50
            };
            locationTypeGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowLocationOptions");
            tapLocationTypePicker = new TapGestureRecognizer();
            locationTypeGrid.GestureRecognizers.Add(tapLocationTypePicker);

            var locationTypeOutline = new OutlineView
            {
                InputTransparent = true,
                Style = Res<Style>("StyleOutlineField")
            };
            Grid.SetColumnSpan(locationTypeOutline, 2);
            locationTypeGrid.Children.Add(locationTypeOutline);

            pckLocationType = new Picker { Opacity = 0 };
            pckLocationType.SetBinding(Picker.ItemsSourceProperty, "MeetingTypeTitles");
            pckLocationType.SetBinding(Picker.SelectedItemProperty, "OpportunityMeetingTypeTitle");
            locationTypeGrid.Children.Add(pckLocationType);

            var locationTypeLabel = new Label
            {
                Margin = new Thickness(16, 0),
                InputTransparent = true,
                Style = Res<Style>("StyleLabelFilterItemTitle"),
                VerticalOptions = LayoutOptions.Center
            };
            locationTypeLabel.SetBinding(Label.TextProperty, "OpportunityMeetingTypeTitle");
            locationTypeGrid.Children.Add(locationTypeLabel);

            var locationTypeChevron = new Image
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.End,
                InputTransparent = true,
                Source = "chevrondown_list"
            };
            Grid.SetColumn(locationTypeChevron, 1);
            locationTypeGrid.Children.Add(locationTypeChevron);

            filterStack.Children.Add(locationTypeGrid);

            // Zip code
            var zipGrid = new Grid
            {
                Margin = new Thickness(20, 10, 20, 0),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto"),
                ColumnSpacing = 10,
                HeightRequest = 50
            };
            zipGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowPhysicalOptions");

            var zipOutline = new OutlineView { Style = Res<Style>("StyleOutlineField") };
            Grid.SetColumnSpan(zipOutline, 2);
            zipGrid.Children.Add(zipOutline);

            var zipEntry = new SimpleEntry
            {
                Margin = new Thickness(16, 0),
                Placeholder = "Enter Zip Code"
            };
            Grid.SetColumn(zipEntry, 0);
            zipEntry.SetBinding(Entry.TextProperty, "ZipCode");
            zipGrid.Children.Add(zipEntry);

            var locationButton = new RedCorners.Forms.ImageButton2
            {
                Margin = new Thickness(0, 0, 16, 0),
                HeightRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 32
            };
            Grid.SetColumn(locationButton, 1);
            locationButton.SetBinding(RedCorners.Forms.ImageButton2.CommandProperty, "FindLocationCommand");
            locationButton.SetValue(RedCorners.Forms.ImageButton2.ImageMarginProperty, new Thickness(2));
            locationButton.SetValue(RedCorners.Forms.ImageButton2.SourceProperty, (ImageSource)"location_current");
            zipGrid.Children.Add(locationButton);

            filterStack.Children.Add(zipGrid);

            // Distance
            var distanceGrid = new Grid
            {
                Margin = new Thickness(20, 10, 20, 0),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto"),
                ColumnSpacing = 10,
                HeightRequest = 50
            };
            distanceGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowPhysicalOptions");
            tapDistancePicker = new TapGestureRecognizer();
            distanceGrid.GestureRecognizers.Add(tapDistancePicker);

            var distanceOutline = new OutlineView
            {
                InputTransparent = true,
                Style = Res<Style>("StyleOutlineField")
            };
            Grid.SetColumnSpan(distanceOutline, 2);
            distanceGrid.Children.Add(distanceOutline);

            pckDistance = new Picker { Opacity = 0 };
            pckDistance.SetBinding(Picker.ItemsSourceProperty, "DistanceFilterItems");
            pckDistance.SetBinding(Picker.SelectedItemProperty, "SelectedDistanceFilterTitle");
            distanceGrid.Children.Add(pckDistance);

            var distanceLabel = new Label
            {
                Margin = new Thickness(16, 0),
                InputTransparent = true,
                Style = Res<Style>("StyleLabelFilterItemTitle"),
                VerticalOptions = LayoutOptions.Center
            };
            distanceLabel.SetBinding(Label.TextProperty, "VisibleSelectedDistanceFilterTitle");
            distanceGrid.Children.Add(distanceLabel);

            var distanceChevron = new Image
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.End,
                InputTransparent = true,
                Source = "chevrondown_list"
            };
            Grid.SetColumn(distanceChevron, 1);
            distanceGrid.Children.Add(distanceChevron);

            filterStack.Children.Add(distanceGrid);
            filterStack.Children.Add(new Grid { HeightRequest = 10 });

            scroll.Content = filterStack;
            rootGrid.Children.Add(scroll);

            // Apply
            var applyButton = new BigButtonView
            {
                Margin = new Thickness(20, 20, 20, 35),
                AfterImageSource = null,
                BeforeImageSource = null
            };
            Grid.SetRow(applyButton, 2);
            applyButton.SetBinding(BigButtonView.CommandProperty, "ApplyCommand");
            applyButton.SetValue(BigButtonView.TextProperty, "Apply Filters");
            rootGrid.Children.Add(applyButton);

            SetValue(ContentView.ContentProperty, rootGrid);
        }
    }
}
