/*
 * Code-behind that builds this frame-based view from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DiscussionReplyView : RedCorners.Forms.Frame2
	{
		public DiscussionReplyView()
		{
			// Creates the XAML-defined children; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
