/*
 * Builds the main tabbed page: it hides the navigation bar and hides any tab whose title names an
 * AppTab missing from AppConfig.EnabledTabs. Each time the page appears, it handles a pending
 * notification.
 */
using System;
using System.Linq;
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MainPage : ContentPage2
  {
    public MainPage()
    {
      InitializeComponent();

      NavigationPage.SetHasNavigationBar(this, false);

      foreach (var tab in TabGroup.Children)
      {
        // A tab whose title doesn't parse as an AppTab stays visible.
        if (Enum.TryParse<AppTab>(tab.Title, out var appTab))
        {
          if (!AppConfig.EnabledTabs.Contains(appTab))
            tab.IsVisibleAsTab = false;
        }
      }
    }

    protected override void OnAppearing()
    {
      App.Instance.HandlePendingNotification();
      base.OnAppearing();
    }
  }
}
