/*
 * Builds, in code, the item templates that the home tab's lists use: a small opportunity card, a
 * large opportunity card, a story card, and a family group section made of a header plus a
 * horizontal carousel of cards. Each factory returns a DataTemplate whose lambda creates a fresh
 * view tree every time content is made, so items share no views. Each loader calls one factory
 * through its root and makes a single content instance, so root must be set before
 * LoadDataTemplate runs. Styles and padding come from FindResource, which checks this view's
 * resources before the application's.
 */
using AiForms.Renderers;
using AiKit.Components;
using AiKit.Extensions;
using OneAtATime.Common.Enums;
using ObreRo.Models;
using ObreRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class HomeView : TabContentView
    {
        HomeView @this;

        // The template loaders of HomeView.Layout.cs hand each item to the factories below.
        class TemplateLoader { internal object[] parentValues; internal HomeView root; }
        /// <summary>
        /// Each call builds a new DataTemplate and then one content instance from it; a null root
        /// throws before any view is made.
        /// </summary>
        class UpcomingOpportunityTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateOpportunityCardTemplate().CreateContent(); }
        class RecommendationTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateOpportunityLargeCardTemplate().CreateContent(); }
        class RecentStoryTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateStoryCardTemplate().CreateContent(); }
        class FamilyOpportunityTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateGroupTemplate().CreateContent(); }

        DataTemplate CreateOpportunityCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.Children.Add(new OpportunityCardView());
                return grid;
            });
        }

        DataTemplate CreateOpportunityLargeCardTemplate()
        {
            return new DataTemplate(() =>
            {
                // The fixed 350 height gives every large card the same row height whatever its
                // content.
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 350
                };
                grid.Children.Add(new OpportunityLargeCardView());
                // The grid is wrapped in a ContentCell so the view can be handed over as a cell.
                return new ContentCell { View = grid };
            });
        }

        DataTemplate CreateStoryCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var card = new StorySimpleCardView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 150
                };
                return new ContentCell { View = card };
            });
        }

        DataTemplate CreateGroupTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout();

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    Padding = FindResource<Thickness>("PagePaddingH"),
                    Margin = new Thickness(0, 8, 0, 5)
                };

                var avatar = new CircleImageView
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    VerticalOptions = LayoutOptions.Center
                };
                // Avatar and Name, like Items below, resolve against the group item set as this
                // template's BindingContext.
                avatar.SetBinding(CircleImageView.ImageSourceProperty, "Avatar");
                header.Children.Add(avatar);

                var name = new Label
                {
                    Style = FindResource<Style>("StyleLabelSubSectionTitle"),
                    VerticalOptions = LayoutOptions.Center
                };
                name.SetBinding(Label.TextProperty, "Name");
                header.Children.Add(name);

                container.Children.Add(header);

                var carousel = new HCollectionView
                {
                    HeightRequest = 280
                };
                carousel.SetValue(HCollectionView.SpacingProperty, 20d);
                carousel.SetValue(HCollectionView.GroupFirstSpacingProperty, 20d);
                carousel.SetValue(HCollectionView.GroupLastSpacingProperty, 20d);
                // The width comes from this HomeView, not from the group item, so every carousel
                // shares one column width and follows changes to it.
                carousel.SetBinding(HCollectionView.ColumnWidthProperty, new Binding("CarouselItemWidth", source: this));
                carousel.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");
                // The nested card template is created once per group section, and the carousel
                // reuses it for all the cards in that section.
                carousel.ItemTemplate = CreateCarouselItemTemplate();
                container.Children.Add(carousel);

                return container;
            });
        }

        DataTemplate CreateCarouselItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 280
                };
                grid.Children.Add(new OpportunityCardView());
                return new ContentCell { View = grid };
            });
        }

        /// <summary>
        /// Looks in this view's own Resources first and falls back to the application dictionary;
        /// the cast to T throws if the stored type differs.
        /// </summary>
        T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
