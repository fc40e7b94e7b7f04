/*
 * A card view whose XAML layout is compiled and loaded at construction.
 */
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpportunityCardView : RedCorners.Forms.ContentView2
	{
		/// <summary>
		/// InitializeComponent builds the controls declared in the paired XAML.
		/// </summary>
		public OpportunityCardView() => InitializeComponent();
	}
}
