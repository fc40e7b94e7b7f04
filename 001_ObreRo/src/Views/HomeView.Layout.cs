/*
 * Builds the Home tab's whole view tree in code: a scroll view holding a stack of sections for a
 * life-plan prompt, upcoming opportunities, recommendations, recent stories and family
 * opportunities. Each section binds to names on the inherited BindingContext, such as IsLoggedIn,
 * IsBusy and the opportunity lists, so the view model decides what shows. Each list gets an empty
 * DataTemplate whose LoadTemplate comes from a loader object that is handed the chain of parent
 * elements and this view as root. Styles, colors, sizes and converters are looked up by key as the
 * tree is built, so those keys must already be in the application resources.
 */
using OneAtATime.Common.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ObreRo.Views {
	public partial class HomeView : global::ObreRo.Views.TabContentView {
		/// <summary>
		/// Searches only the application-level dictionary, not this view's or a page's resources. A
		/// key that is missing, or that holds a value of another type, makes the lookup or the cast
		/// fail and stops the whole build.
		/// </summary>
		static T GetResource<T> (string key)
		{
			return (T)Application.Current.Resources[key];
		}

		private void InitializeComponent ()
		{
			this.@this = this;

			// The title binds to the fixed value AppTab.Home, passed through EnumToString, instead
			// of to the BindingContext, so it never changes with the view model.
			SetBinding (global::RedCorners.Forms.ContentView2.TitleProperty,
				new Binding (".", converter: GetResource<IValueConverter> ("EnumToString"), source: AppTab.Home));

			var contentView = new global::Xamarin.Forms.ContentView ();
			var scrollView = new ScrollView ();
			// mainStack takes the PagePaddingV thickness, while sections and headers add
			// PagePaddingH themselves. The carousels get no horizontal padding of their own.
			var mainStack = new StackLayout {
				Spacing = 30,
				Padding = GetResource<Thickness> ("PagePaddingV"),
			};

			// Page title
			var titleLabel = new Label {
				Style = GetResource<Style> ("StyleLabelTitle"),
				Padding = GetResource<Thickness> ("PagePaddingH"),
				Text = "Home",
			};
			// The heading text is fixed here and does not depend on the bound Title above.
			mainStack.Children.Add (titleLabel);

			// Life plan prompt
			var lifeplanSection = new StackLayout {
				Padding = GetResource<Thickness> ("PagePaddingH"),
			};
			// Shown only while ShowLifeplanPrompt is true. The LifeplanStatusView inside it
			// inherits the same BindingContext.
			lifeplanSection.SetBinding (VisualElement.IsVisibleProperty, new Binding ("ShowLifeplanPrompt"));
			lifeplanSection.Children.Add (new LifeplanStatusView ());
			mainStack.Children.Add (lifeplanSection);

			// Upcoming opportunities
			var upcomingSection = new StackLayout {
				Padding = GetResource<Thickness> ("PagePaddingH"),
			};

			// SpaceBetween puts the section title at the start of the row and the "See all" link
			// at the end.
			var upcomingHeader = new FlexLayout {
				Direction = FlexDirection.Row,
				AlignItems = FlexAlignItems.Center,
				JustifyContent = FlexJustify.SpaceBetween,
				Margin = new Thickness (0, 0, 0, 10),
			};
			upcomingHeader.Children.Add (new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				Text = "Upcoming opportunities",
			});
			var upcomingSeeAll = new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				TextColor = GetResource<Color> ("Accent1"),
				Text = "See all",
			};
			// The link is shown only when UpcomingOpportunities passes the HasItems converter, so
			// it is hidden when there is nothing to open.
			upcomingSeeAll.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("UpcomingOpportunities", converter: GetResource<IValueConverter> ("HasItems")));
			// A Label has no Command, so a tap recognizer bound to OpenUpcomingOpportunities makes
			// it act as a link.
			var upcomingSeeAllTap = new TapGestureRecognizer ();
			upcomingSeeAllTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("OpenUpcomingOpportunities"));
			upcomingSeeAll.GestureRecognizers.Add (upcomingSeeAllTap);
			upcomingHeader.Children.Add (upcomingSeeAll);
			upcomingSection.Children.Add (upcomingHeader);

			var guestPrompt = new StackLayout {
				Spacing = 20,
				Margin = new Thickness (0, 20),
			};
			// The And resource combines two inputs: IsLoggedIn through Not, and IsFinished. If it
			// is AndConverter with Any left false, the prompt shows only for a guest once
			// IsFinished is true; a guest with IsFinished still false sees nothing here yet.
			guestPrompt.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding {
				Converter = GetResource<IMultiValueConverter> ("And"),
				Bindings = {
					new Binding ("IsLoggedIn", converter: GetResource<IValueConverter> ("Not")),
					new Binding ("IsFinished"),
				},
			});
			guestPrompt.Children.Add (new Label {
				Text = "Log in to see upcoming opportunities",
				FontSize = GetResource<double> ("FontSizeXXL"),
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = GetResource<Color> ("Accent4"),
				Margin = new Thickness (30, 0),
			});
			// The button text is set once, but Command is bound, so only the action follows the
			// view model.
			var loginButton = new BigButtonView ();
			loginButton.SetValue (BigButtonView.TextProperty, "Log In or Create Account");
			loginButton.SetBinding (BigButtonView.CommandProperty, new Binding ("LoginCommand"));
			guestPrompt.Children.Add (loginButton);
			upcomingSection.Children.Add (guestPrompt);

			var upcomingList = new StackLayout {
				Spacing = 16,
			};
			// The list, together with the empty view attached to it, shows only when logged in.
			// Guests get the prompt above instead.
			upcomingList.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsLoggedIn"));
			upcomingList.SetBinding (BindableLayout.ItemsSourceProperty, new Binding ("UpcomingOpportunities"));
			var upcomingTemplate = new DataTemplate ();
			// The loader gets the template and every ancestor from the list out to this view,
			// innermost first, plus this view as root. The three other loaders below are wired the
			// same way.
			var upcomingTemplateLoader = new UpcomingOpportunityTemplateLoader {
				parentValues = new object[] { upcomingTemplate, upcomingList, upcomingSection, mainStack, scrollView, contentView, this },
				root = this,
			};
			((IDataTemplate)upcomingTemplate).LoadTemplate = upcomingTemplateLoader.LoadDataTemplate;
			upcomingList.SetValue (BindableLayout.ItemTemplateProperty, upcomingTemplate);

			var upcomingEmpty = new StackLayout {
				Spacing = 20,
				Margin = new Thickness (0, 30),
			};
			// Hidden until IsFinished is true, so the "no upcoming opportunities" message does not
			// show while IsFinished is still false.
			upcomingEmpty.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsFinished"));
			upcomingEmpty.Children.Add (new Label {
				Text = "You have no upcoming opportunities.",
				FontSize = GetResource<double> ("FontSizeXXL"),
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = GetResource<Color> ("Accent4"),
				Margin = new Thickness (30, 0),
			});
			var findOpportunityButton = new BigButtonView ();
			findOpportunityButton.SetValue (BigButtonView.TextProperty, "Find an Opportunity");
			findOpportunityButton.SetBinding (BigButtonView.CommandProperty, new Binding ("FindOpportunityCommand"));
			upcomingEmpty.Children.Add (findOpportunityButton);
			// BindableLayout shows this view in place of items when the source is empty. Because
			// it lives inside upcomingList, it also depends on IsLoggedIn.
			upcomingList.SetValue (BindableLayout.EmptyViewProperty, upcomingEmpty);
			upcomingSection.Children.Add (upcomingList);
			var upcomingBusy = new ActivityIndicator ();
			// All three spinners on the page bind to the same IsBusy, so they start and stop
			// together.
			upcomingBusy.SetBinding (ActivityIndicator.IsRunningProperty, new Binding ("IsBusy"));
			upcomingSection.Children.Add (upcomingBusy);
			mainStack.Children.Add (upcomingSection);

			// Recommended for you
			var recommendationsSection = new StackLayout ();
			// The whole recommendations section, header included, is hidden for guests.
			recommendationsSection.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsLoggedIn"));

			var recommendationsHeader = new FlexLayout {
				Direction = FlexDirection.Row,
				AlignItems = FlexAlignItems.Center,
				JustifyContent = FlexJustify.SpaceBetween,
				Margin = new Thickness (0, 0, 0, 10),
				Padding = GetResource<Thickness> ("PagePaddingH"),
			};
			recommendationsHeader.Children.Add (new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				Text = "Recommended For You",
			});
			var recommendationsSeeAll = new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				TextColor = GetResource<Color> ("Accent1"),
				Text = "See all",
			};
			recommendationsSeeAll.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("RecommendedForYouOpportunities", converter: GetResource<IValueConverter> ("HasItems")));
			var recommendationsSeeAllTap = new TapGestureRecognizer ();
			recommendationsSeeAllTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("OpenRecommendedOpportunities"));
			recommendationsSeeAll.GestureRecognizers.Add (recommendationsSeeAllTap);
			recommendationsHeader.Children.Add (recommendationsSeeAll);
			recommendationsSection.Children.Add (recommendationsHeader);

			var recommendationsCarousel = new global::AiForms.Renderers.HCollectionView ();
			recommendationsCarousel.SetValue (global::AiForms.Renderers.HCollectionView.SpacingProperty, 20d);
			recommendationsCarousel.SetValue (global::AiForms.Renderers.CollectionView.GroupFirstSpacingProperty, 20d);
			recommendationsCarousel.SetValue (global::AiForms.Renderers.CollectionView.GroupLastSpacingProperty, 20d);
			// ColumnWidth binds to this view's own CarouselItemWidth (source: this), not to the
			// view model, so card width is set by the view.
			recommendationsCarousel.SetBinding (global::AiForms.Renderers.HCollectionView.ColumnWidthProperty,
				new Binding ("CarouselItemWidth", source: this));
			// A fixed 350 height for recommendation cards, compared with 150 for the story
			// carousel below.
			recommendationsCarousel.HeightRequest = 350;
			// Hidden when RecommendedForYouOpportunities has no items, while the header title and
			// spinner remain.
			recommendationsCarousel.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("RecommendedForYouOpportunities", converter: GetResource<IValueConverter> ("HasItems")));
			recommendationsCarousel.SetBinding (ItemsView<Cell>.ItemsSourceProperty, new Binding ("RecommendedForYouOpportunities"));
			var recommendationTemplate = new DataTemplate ();
			var recommendationTemplateLoader = new RecommendationTemplateLoader {
				parentValues = new object[] { recommendationTemplate, recommendationsCarousel, recommendationsSection, mainStack, scrollView, contentView, this },
				root = this,
			};
			((IDataTemplate)recommendationTemplate).LoadTemplate = recommendationTemplateLoader.LoadDataTemplate;
			recommendationsCarousel.SetValue (ItemsView<Cell>.ItemTemplateProperty, recommendationTemplate);
			recommendationsSection.Children.Add (recommendationsCarousel);
			var recommendationsBusy = new ActivityIndicator ();
			recommendationsBusy.SetBinding (ActivityIndicator.IsRunningProperty, new Binding ("IsBusy"));
			recommendationsSection.Children.Add (recommendationsBusy);
			mainStack.Children.Add (recommendationsSection);

			// Recent stories
			var recentStoriesSection = new StackLayout {
				VerticalOptions = LayoutOptions.Start,
			};
			// Depends only on AreStoriesEnabled, not on login state, unlike the recommendations
			// section above.
			recentStoriesSection.SetBinding (VisualElement.IsVisibleProperty, new Binding ("AreStoriesEnabled"));

			var recentStoriesHeader = new FlexLayout {
				Direction = FlexDirection.Row,
				AlignItems = FlexAlignItems.Center,
				JustifyContent = FlexJustify.SpaceBetween,
				Margin = new Thickness (0, 0, 0, 10),
				Padding = GetResource<Thickness> ("PagePaddingH"),
			};
			recentStoriesHeader.Children.Add (new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				Text = "Recent stories",
			});
			var recentStoriesSeeAll = new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				TextColor = GetResource<Color> ("Accent1"),
				Text = "See all",
			};
			recentStoriesSeeAll.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("RecentStories", converter: GetResource<IValueConverter> ("HasItems")));
			var recentStoriesSeeAllTap = new TapGestureRecognizer ();
			recentStoriesSeeAllTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("OpenStories"));
			recentStoriesSeeAll.GestureRecognizers.Add (recentStoriesSeeAllTap);
			recentStoriesHeader.Children.Add (recentStoriesSeeAll);
			recentStoriesSection.Children.Add (recentStoriesHeader);

			var recentStoriesCarousel = new global::AiForms.Renderers.HCollectionView ();
			recentStoriesCarousel.SetValue (global::AiForms.Renderers.HCollectionView.SpacingProperty, 20d);
			recentStoriesCarousel.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("RecentStories", converter: GetResource<IValueConverter> ("HasItems")));
			recentStoriesCarousel.SetBinding (global::AiForms.Renderers.HCollectionView.ColumnWidthProperty,
				new Binding ("CarouselItemWidth", source: this));
			// Story cards get a 150 height; the spacing values match the recommendations carousel.
			recentStoriesCarousel.HeightRequest = 150;
			recentStoriesCarousel.SetValue (global::AiForms.Renderers.CollectionView.GroupFirstSpacingProperty, 20d);
			recentStoriesCarousel.SetValue (global::AiForms.Renderers.CollectionView.GroupLastSpacingProperty, 20d);
			recentStoriesCarousel.SetBinding (ItemsView<Cell>.ItemsSourceProperty, new Binding ("RecentStories"));
			var recentStoryTemplate = new DataTemplate ();
			var recentStoryTemplateLoader = new RecentStoryTemplateLoader {
				parentValues = new object[] { recentStoryTemplate, recentStoriesCarousel, recentStoriesSection, mainStack, scrollView, contentView, this },
				root = this,
			};
			((IDataTemplate)recentStoryTemplate).LoadTemplate = recentStoryTemplateLoader.LoadDataTemplate;
			recentStoriesCarousel.SetValue (ItemsView<Cell>.ItemTemplateProperty, recentStoryTemplate);
			recentStoriesSection.Children.Add (recentStoriesCarousel);
			var recentStoriesBusy = new ActivityIndicator ();
			recentStoriesBusy.SetBinding (ActivityIndicator.IsRunningProperty, new Binding ("IsBusy"));
			recentStoriesSection.Children.Add (recentStoriesBusy);
			mainStack.Children.Add (recentStoriesSection);

			// Family opportunities
			var familySection = new StackLayout ();

			var familyHeader = new FlexLayout {
				Direction = FlexDirection.Row,
				AlignItems = FlexAlignItems.Center,
				JustifyContent = FlexJustify.SpaceBetween,
				Margin = new Thickness (0, 0, 0, 10),
				Padding = GetResource<Thickness> ("PagePaddingH"),
			};
			// The family section has no visibility binding of its own. Only this header hides when
			// FamilyOpportunities has no items, and the empty list then renders nothing because it
			// has no EmptyView or spinner.
			familyHeader.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("FamilyOpportunities", converter: GetResource<IValueConverter> ("HasItems")));
			familyHeader.Children.Add (new Label {
				Style = GetResource<Style> ("StyleLabelSectionTitle"),
				Text = "My Family's Opportunities",
			});
			familySection.Children.Add (familyHeader);

			var familyList = new StackLayout {
				Spacing = 16,
			};
			familyList.SetBinding (BindableLayout.ItemsSourceProperty, new Binding ("FamilyOpportunities"));
			var familyTemplate = new DataTemplate ();
			var familyTemplateLoader = new FamilyOpportunityTemplateLoader {
				parentValues = new object[] { familyTemplate, familyList, familySection, mainStack, scrollView, contentView, this },
				root = this,
			};
			((IDataTemplate)familyTemplate).LoadTemplate = familyTemplateLoader.LoadDataTemplate;
			familyList.SetValue (BindableLayout.ItemTemplateProperty, familyTemplate);
			familySection.Children.Add (familyList);
			mainStack.Children.Add (familySection);

			// The finished stack is attached last, from the inside out: the stack goes into the
			// scroll view, the scroll view into the content view, and the content view becomes
			// this view's Content.
			scrollView.Content = mainStack;
			contentView.Content = scrollView;
			Content = contentView;
		}
	}
}
