/*
 * Bindable model with no state or behaviour beyond its base.
 */
using RedCorners.Forms;

namespace ObreRo.ViewModels
{
	public class ToastViewModel : BindableModel
	{
		public ToastViewModel()
		{
		}
	}
}
