/*
 * Scrolls the opportunities list back to its first item when the top area is tapped, and takes
 * focus off the search box when the header is tapped.
 */
using RedCorners.Forms;
using System;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServeView : TabContentView
    {
        public ServeView()
        {
            InitializeComponent();

            // tapTop exists only after InitializeComponent has run.
            tapTop.Tapped += TapTop_Tapped;
        }

        void TapTop_Tapped(object sender, EventArgs e)
        {
            try
            {
                // An empty or null ItemsSource throws here, and the empty catch turns that tap
                // into a no-op.
                lstOpportunities.ScrollTo(((IList)lstOpportunities.ItemsSource)[0], ScrollToPosition.Start, true);
            }
            catch { }
        }

        void HeaderTapped(object sender, EventArgs e)
        {
            txtSearch.Unfocus();
        }
    }
}
