/*
 * Code-behind for a compiled XAML view that wires two tap areas so that tapping either one focuses
 * and opens its matching picker.
 */
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RedCorners.Forms;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoriesRootView : ContentView2
	{
		public CategoriesRootView ()
		{
			// This must run first because it creates the named tap gestures and pickers that the
			// handlers below use.
			InitializeComponent ();

			this.tapDistancePicker.Tapped+= (s, e) =>
			{
                pckDistance.Focus();
            };

            this.tapLocationTypePicker.Tapped += (s, e) =>
            {
                pckLocationType.Focus();
            };
        }
	}
}
