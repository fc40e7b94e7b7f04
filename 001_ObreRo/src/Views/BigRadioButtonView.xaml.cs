using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BigRadioButtonView : RedCorners.Forms.ContentView2
	{
		/// <summary>
		/// Two-way by default so a bound view model sees taps.
		/// </summary>
		public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(BigRadioButtonView), null, BindingMode.TwoWay);
		public bool IsChecked
		{
			get
			{
				return (bool)GetValue(IsCheckedProperty);
			}
			set
			{
				SetValue(IsCheckedProperty, value);
			}
		}

		public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(LayoutOptions), typeof(BigRadioButtonView), null, BindingMode.OneWay);
		public LayoutOptions HorizontalContentAlignment
		{
			get
			{
				return (LayoutOptions)GetValue(HorizontalContentAlignmentProperty);
			}
			set
			{
				SetValue(HorizontalContentAlignmentProperty, value);
			}
		}

		public static readonly BindableProperty GroupNameProperty = BindableProperty.Create(nameof(GroupName), typeof(string), typeof(BigRadioButtonView), null, BindingMode.OneWay);
		public string GroupName
		{
			get
			{
				return (string)GetValue(GroupNameProperty);
			}
			set
			{
				SetValue(GroupNameProperty, value);
			}
		}

		public BigRadioButtonView()
		{
			InitializeComponent();

			// The child views bind to this control's own properties, so the tile's BindingContext
			// stays free for whatever the page sets.
			button.BindingContext = this;
			stack.BindingContext = this;
			radio.BindingContext = this;

			tap.Tapped += (s, e) =>
			{
				// Checking the hidden RadioButton, not IsChecked directly, lets the platform
				// RadioButton clear the other tiles sharing its GroupName; the two-way binding
				// then carries the change back into IsChecked. A tap never unchecks a tile.
				radio.IsChecked = true;
			};
		}
	}
}
