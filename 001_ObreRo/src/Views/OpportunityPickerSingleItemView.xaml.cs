/*
 * A view whose layout comes from compiled XAML and which exposes one bindable command that a
 * parent can bind to.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpportunityPickerSingleItemView : RedCorners.Forms.ContentView2
	{
		/// <summary>
		/// No default value is given, so the command stays null until a binding or setter supplies
		/// one.
		/// </summary>
		public static readonly BindableProperty SelectCommandProperty = BindableProperty.Create(
			nameof(SelectCommand),
			typeof(ICommand),
			typeof(OpportunityPickerSingleItemView));

		public ICommand SelectCommand
		{
			get { return (ICommand)GetValue(SelectCommandProperty); }
			set { SetValue(SelectCommandProperty, value); }
		}

		public OpportunityPickerSingleItemView()
		{
			// Builds the XAML-defined child elements; they do not exist until this call runs.
			InitializeComponent();
		}
	}
}
