/*
 * Code-behind for a profile edit view whose only logic moves focus to the birth date control when
 * its tap target is tapped.
 */
using System;
using RedCorners.Components;
using RedCorners.Forms;
using RalviRix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileEditView : ContentView2
	{
		public ProfileEditView ()
		{
			InitializeComponent ();
			// Must follow InitializeComponent, which creates the XAML-named tapBirthDate; before
			// that call the field is null.
			tapBirthDate.Tapped += TapBirthDate_Tapped;
		}
			
		void TapBirthDate_Tapped(object sender, System.EventArgs e)
		{
			dateBirthDate.Focus();
		}
	}
}
