/*
 * Card view deriving from Frame2, whose constructor only loads its build-time compiled XAML
 * layout.
 */
using RedCorners.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ObreRo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OpportunityDiscussionCardView : Frame2
{
	public OpportunityDiscussionCardView()
	{
		// Builds the XAML-declared children; without this call the card shows nothing.
		InitializeComponent();
	}
}
