/*
 * Provides a XAML-compiled StackLayout exposing one bindable flag, IsEdit, which is true until a
 * binding or caller sets it.
 */
using Humanizer;
using Plugin.Media;
using Plugin.Media.Abstractions;
using RedCorners.Forms;
using RestSharp;
using RalviRix.Interfaces;
using RalviRix.Mobile.Api.Client.Interfaces;
using RalviRix.Mobile.Models.Api.Identity;
using RalviRix.Mobile.Models.Api.Notification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInterestsListView : StackLayout
    {
        /// <summary>
        /// With TwoWay as the default mode, bindings that name no mode also push changes made by
        /// the view back to their source.
        /// </summary>
        public static readonly BindableProperty IsEditProperty = BindableProperty.Create(
            nameof(IsEdit),
            typeof(bool),
            typeof(UserInterestsListView),
            true,
            BindingMode.TwoWay);

        public bool IsEdit
        {
            get => (bool) base.GetValue(IsEditProperty);
            set => base.SetValue(IsEditProperty, value);
        }

        public UserInterestsListView()
        {
            // Loads the child controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
