/*
 * Code-behind for a compiled-XAML tab view that exposes a carousel item width.
 */
using RalviRix.Branding.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeView : TabContentView
	{
		/// <summary>
		/// Set once per instance at construction, e.g. a ScreenWidth of 400 gives 320.
		/// </summary>
		public double CarouselItemWidth { get; set; } = CurrentDeviceInfo.ScreenWidth * 0.8;

		public HomeView()
		{
			InitializeComponent();
		}
	}
}
