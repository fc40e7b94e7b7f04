/*
 * A stack-layout footer that exposes three bindable properties (an empty flag, text for the empty
 * case, and an all-loaded flag) and builds its child views from compiled XAML in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InfiniteScrollingListViewFooterView : StackLayout
	{
		public static readonly BindableProperty IsEmptyProperty =
			BindableProperty.Create(
				nameof(IsEmpty),
				typeof(bool),
				typeof(InfiniteScrollingListViewFooterView),
				default(bool));

        /// <summary>
        /// With OneTime as the default mode, a binding sets this value when its context is applied
        /// and ignores later change notifications from the source.
        /// </summary>
        public static readonly BindableProperty EmptyTextProperty =
			BindableProperty.Create(
				nameof(EmptyText),
				typeof(string),
				typeof(InfiniteScrollingListViewFooterView),
				null,
				BindingMode.OneTime);

        public static readonly BindableProperty IsEverythingLoadedProperty =
			BindableProperty.Create(
				nameof(IsEverythingLoaded),
				typeof(bool),
				typeof(InfiniteScrollingListViewFooterView),
				default(bool));

        public bool IsEmpty
		{
			// Both accessors go through the bindable-property store, so bindings, styles and
			// direct assignments all share one value.
			get { return (bool)GetValue(IsEmptyProperty); }
			set { SetValue(IsEmptyProperty, value); }
		}

        public string EmptyText
		{
			get { return (string)GetValue(EmptyTextProperty); }
			set { SetValue(EmptyTextProperty, value); }
		}

        public bool IsEverythingLoaded
        {
			get { return (bool)GetValue(IsEverythingLoadedProperty); }
			set { SetValue(IsEverythingLoadedProperty, value); }
		}

        public InfiniteScrollingListViewFooterView()
		{
			// Builds the child views from the compiled XAML; without this call the layout stays
			// empty.
			InitializeComponent();
		}
	}
}
