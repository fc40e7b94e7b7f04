/*
 * An about tab whose two commands return to the previous tab, reloading its web view, or open the
 * configured organization URL externally.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using OneAtATime.Common;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : TabContentView
    {
        public AboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public Command CloseAboutScreen => new Command(() =>
        {
            // reload about webview to stop video if we go through app intro
            App.Instance.ViewModel.GoToPreviousTabCommand.Execute(null);
            AboutVideoWebview.Reload();
            
        });

        public Command OpenOrganizationUrl => new Command(() =>
        {
            // The launch task is discarded, so the command returns without waiting for it.
            _ = Launcher.OpenAsync(new System.Uri(AppConfig.AboutUrl));
        });
    }
}
