/*
 * Offers three start-screen commands. Register and login each open their page with a callback that
 * shows the main page, and skip goes straight to the main page.
 */
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class AppStartViewModel : BindableModel
    {
        public AppStartViewModel()
        {
        }
        
        public Command ShowRegisterCommand =>new Command(() =>
        {
            App.Instance.ShowRegisterPage(()=>
            {
                App.Instance.ShowMainPage();
            });
        });

        public Command ShowLoginCommand => new Command(() =>
        {
            App.Instance.ShowLoginPage(()=>
            {
                App.Instance.ShowMainPage();
            });
        });

        public Command SkipForNowCommand => new Command(() =>
        {
            App.Instance.ShowMainPage();
        });
    }
}
