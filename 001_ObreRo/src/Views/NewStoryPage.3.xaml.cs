using ObreRo.Models.Methods;
using ObreRo.Models.Classes;
using ObreRo.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using ObreRo.ViewModels.Views;
using RedCorners.Forms;
using OneAtATime.Controls;
using OneAtATime.Utilities;
using RalviRix.AppServices;
using ObreRo.Models.iOrg;
using ObreRo.Models.ScreenTemplates;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewStoryPage : ContentPage2
    {
    }
}
