/*
 * Declares a page whose layout comes from XAML compiled at build time and loaded on construction.
 */
namespace ObreRo.Views;

[Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class OpportunityRegisterPage : global::RedCorners.Forms.ContentPage2 {
	
	public OpportunityRegisterPage() {
		// Must run before any XAML-defined element on the page is used.
		this.InitializeComponent();
	}
}
