/*
 * Builds a view that sets item templates for its photos and meetings in code after loading its
 * XAML.
 */
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityDetailsView : ContentView2
    {
        public OpportunityDetailsView()
        {
            // Runs first because it assigns the photos and meetings elements used below.
            InitializeComponent();
            photos.ItemTemplate = CreateFileImageTemplate();
            var meetingLoader = new MeetingTemplateLoader();
            var meetingTemplate = new DataTemplate(meetingLoader.LoadDataTemplate);
            // Filled only after the template exists, because the array holds it; LoadDataTemplate
            // runs later, as items are built.
            meetingLoader.parentValues = new object[] { meetingTemplate, meetings, this };
            BindableLayout.SetItemTemplate(meetings, meetingTemplate);
        }
    }
}
