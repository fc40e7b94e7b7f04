/*
 * Code-behind for a login view whose constructor only loads its XAML-defined layout.
 */
using RedCorners.Common;
using RedCorners.Forms;
using Xamarin.Forms;
using RedCorners.Components.ObjectStorage;
using RalviRix.Mobile.Api.Client;
using RestSharp;

namespace ObreRo.Views
{
	public partial class LoginView : ContentView2
	{
		public LoginView()
		{
			// Loads the paired XAML markup; elements named there stay null until this runs.
			InitializeComponent();
		}
	}
}
