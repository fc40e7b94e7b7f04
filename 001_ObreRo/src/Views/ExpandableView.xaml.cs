/*
 * A content view that holds its XAML child in InnerView, toggles IsExpanded on each tap of tap,
 * and hands its binding context on to viewContent.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[ContentProperty (nameof(InnerView))]
	public partial class ExpandableView : ContentView2
	{
		/// <summary>
		/// Starts false and binds two-way by default, so a tap that flips IsExpanded also writes
		/// back to a bound source.
		/// </summary>
		public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
			propertyName: nameof(IsExpanded),
			returnType: typeof(bool),
			declaringType: typeof(ExpandableView),
			defaultValue: false,
			defaultBindingMode: BindingMode.TwoWay);
		public bool IsExpanded {
			get => (bool)GetValue(IsExpandedProperty);
			set => SetValue(IsExpandedProperty, value);
		}

		public static readonly BindableProperty InnerViewProperty = BindableProperty.Create(
			propertyName: nameof(InnerView),
			returnType: typeof(View),
			declaringType: typeof(ExpandableView),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay);
		public View InnerView {
			get => (View)GetValue(InnerViewProperty);
			set => SetValue(InnerViewProperty, value);
		}

		public ExpandableView()
		{
			InitializeComponent();

			tap.Tapped += (s, e) =>
			{
				IsExpanded = !IsExpanded;
			};
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged(); 
			// Copies the context after the base call, so viewContent follows this view's context
			// whenever it changes.
			viewContent.BindingContext = BindingContext;
		}
	}
}
