/*
 * A multi-line Editor whose background is set transparent when constructed.
 */
using Xamarin.Forms;

namespace ObreRo.Views
{
	public class SimpleEditor : Editor
	{
		public SimpleEditor() : base()
		{
			this.BackgroundColor = Color.Transparent;
		}
	}
}
