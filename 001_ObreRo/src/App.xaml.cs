/*
 * Application entry for the Xamarin.Forms app. It sets up crash reporting and push notifications,
 * then queues splash-time work that loads settings, builds the API client from them and prepares
 * the main view model before the first page is chosen. The client's login, logout and unauthorized
 * events write the stored authorization back into Settings and rebuild or reset the main page.
 * Push notifications are either held until HandlePendingNotification or routed at once to an
 * opportunity, discussion or story page, sometimes behind a toast. Toasts reach the app through
 * the event aggregator and share one popup view created in OnStart.
 */
using RalviRix.Mobile.Api.Client;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ObreRo.Views;
using ObreRo.ViewModels;
using System.Threading.Tasks;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using RedCorners.Forms;
using System;
using Raygun4Xamarin.Forms;
using ObreRo.Interfaces;
using RedCorners;
using ObreRo.Models;
using AiForms.Layouts;
using ObreRo.Services;
using RalviRix.Interfaces;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Contracts;
using ObreRo.DataSources;
using Rg.Plugins.Popup.Pages;
using ObreRo.Systems;
using ObreRo.Enums;

namespace ObreRo
{
    public partial class App : Application2
    {
        /// <summary>
        /// Set at the start of InitializeSystems; the page helpers below reach the app through it.
        /// </summary>
        public static App Instance { get; private set; }

        public bool FirstAppStart => Settings.Instance.FirstAppStart;

        public ApiClient Client { get; private set; }

        /// <summary>
        /// Filled by NotificationReceived and cleared by HandlePendingNotification; only the latest
        /// held notification is kept, since each new one overwrites it.
        /// </summary>
        PushNotificationModel _pendingNotificationParameters;

        public override Page GetSplashPage()
        {
            return new SplashPage();
        }

        /// <summary>
        /// On the first launch the flag is cleared and saved before the start page is returned, so
        /// that page appears only once. Later launches open MainPage bound to the view model that
        /// the splash tasks prepared.
        /// </summary>
        public override Page GetFirstPage()
        {
            if (FirstAppStart)
            {
                Settings.Instance.FirstAppStart = false;
                SettingsSystem.Instance.Save();
                var viewModel = new AppStartViewModel();
                return new AppStartPage()
                {
                    BindingContext = viewModel,
                };
            }
            else
            {
                return new NavigationPage(new MainPage { BindingContext = ViewModel });
            }
        }

        /// <summary>
        /// Signed in means an authorization result is stored in Settings; logout and unauthorized
        /// handling set it back to null.
        /// </summary>
        public bool IsLoggedIn => Settings.Instance.Authorization != null;

        /// <summary>
        /// Null after a sign-out or a forced sign-out; otherwise whatever true or false value is
        /// stored in Settings.
        /// </summary>
        public bool? AllowedContentPosting => Settings.Instance.AllowedContentPosting;

        public MainViewModel ViewModel { get; private set; }

        ToastContainerPopupView _toastContainerPopupPage;
        /// <summary>
        /// Registers the toast handler and creates the single popup view that ShowToast reuses, so
        /// ShowToast depends on this having run first.
        /// </summary>
        protected override void OnStart()
        {
            EventAggregatorService.Instance.RegisterHandler<ToastEventModel>(ShowToast);
            _toastContainerPopupPage = new ToastContainerPopupView();
            base.OnStart();
        }

        /// <summary>
        /// Undoes the toast registration made in OnStart and the push subscription made in
        /// InitializeSystems.
        /// </summary>
        protected override void CleanUp()
        {
            EventAggregatorService.Instance.UnregisterHandler<ToastEventModel>(ShowToast);
            var pushService = DependencyService.Get<IPushNotificationService>();
            if (pushService != null)
                pushService.NotificationReceived -= NotificationReceived;
            base.CleanUp();
        }

        /// <summary>
        /// Fills the shared popup, shows it for four seconds, then closes every open popup. Errors
        /// are logged so they do not escape this async void method.
        /// </summary>
        async void ShowToast(ToastEventModel model)
        {
            try
            {
                _toastContainerPopupPage.ShowToast(model);
                await NavigationProxy.PushPopupAsync(_toastContainerPopupPage);
                await Task.Delay(4000);
                await NavigationProxy.PopAllPopupAsync();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Order matters: Instance is set before anything can use it, and the push handler is
        /// attached before the splash work runs, so a notification arriving while ViewModel is
        /// still null is kept as pending.
        /// </summary>
        public override void InitializeSystems()
        {
            Instance = this;

            InitializeComponent();

            var pushService = DependencyService.Get<IPushNotificationService>();
            if(pushService != null)
                pushService.NotificationReceived += NotificationReceived;

            // Crash reporting is bound to the Android main activity, reports the current build as
            // its version and carries the app name as a tag.
            Raygun4Xamarin.Forms.Android.RaygunPlatform.Configure(ObreRo.Android.MainActivity.Instance);
            RaygunClient.Init(new RaygunSettings(Vars.RaygunKey)
            {
                ApplicationVersion = VersionTracking.CurrentBuild,
            });
            RaygunClient.Current.Tags = new List<string> { "Unleashed" };
            RaygunClient.Current.EnableCrashReporting();
            RaygunClient.Current.EnableRealUserMonitoring();
            RaygunClient.Current.EnableNetworkPerformanceMonitoring();

            base.InitializeSystems();

            Device.SetFlags(new[] { "Shapes_Experimental" }); 
            LayoutsInit.Init();

            // Holds the splash screen for a fixed two seconds.
            SplashTasks.Add(() => 
            {
              return Task.Delay(2000);                
            });

            // Settings must load first, because CreateClient reads the stored authorization and
            // Vars reads the server flag from Settings. The main view model is created only if it
            // is missing and is then fetched, so GetFirstPage can bind to it.
            SplashTasks.Add(async () =>
            {
                await SettingsSystem.Instance.InitializeAsync();

                CreateClient();
                NavigationSystem.Instance.Initialize();
                LocationSystem.Instance.Initialize();
                MediaSystem.Instance.Initialize();

                await HostOrganizationDataSource.Instance.GetAsync(false);

                if (ViewModel == null)
                    ViewModel = new MainViewModel();
                await ViewModel.FetchAsync(true);
            });

            RedCorners.Forms.Systems.NotchSystem.Instance.ExtraPadding = new Thickness(0, 16, 0, 0);
        }

        /// <summary>
        /// Builds the client from the server chosen in Vars and the stored authorization, then
        /// hooks its session events.
        /// </summary>
        void CreateClient()
        {
            Client = new ApiClient(Vars.ApiUrl, Vars.Organization)
            {
                Authorization = Settings.Instance.Authorization,
            };
            // After sign-in the new token is persisted, and the home data is reloaded if the view
            // model already exists.
            Client.OnLoggedIn += async (s, e) =>
            {
                UpdateBearerToken();
                if (ViewModel != null)
                {
                    await ViewModel.RefreshAsync();
                }
            };

            // Runs before sign-out proceeds and calls RemoveDevice on the push service when one is
            // registered.
            Client.OnBeforeLoggedOut += (s, e) =>
            {
                DependencyService.Get<IPushNotificationService>()?.RemoveDevice();
            };

            // Sign-out copies the client's authorization into Settings, clears the posting
            // permission and the profile data, then replaces the main view model and page and
            // refreshes the home tab.
            Client.OnLoggedOut += (s, e) =>
            {
                UpdateBearerToken();
                Settings.Instance.AllowedContentPosting = null;
                SettingsSystem.Instance.Save();
                ProfileDataSource.Instance.Clear();
                ProfileDataSource.Instance.ClearSaved();
                ViewModel = new MainViewModel { Tab = MainViewModel.Tabs.Home };
                ShowMainPage();
                ViewModel.Tab = MainViewModel.Tabs.Home;
                ViewModel.RefreshCommand.Execute(null);
            };

            // Shared by every unauthorized callback of this client. While one sign-out alert is
            // pending, further failures are ignored, so several rejected requests at once produce
            // a single alert; the flag is reset after the alert closes.
            bool unauthorized = false;
            Client.OnUnauthorized += (s, e) =>
            {
                // Nothing to do when already signed out, which also stops repeats once the token
                // below has been cleared.
                if (Settings.Instance.Authorization == null)
                    return;
                RunOnUI(async () =>
                {
                    if (unauthorized)
                        return;
                    unauthorized = true;
                    // The token is cleared in both Settings and the client and then saved before
                    // the alert, so IsLoggedIn turns false and later callbacks return early at the
                    // check above.
                    Settings.Instance.Authorization = Client.Authorization = null;
                    Settings.Instance.AllowedContentPosting = null;
                    await SettingsSystem.Instance.SaveAsync();
                    await DisplayAlertAsync("Error", "There was an issue accessing your account. You have been signed out, please sign in again.", "OK");
                    unauthorized = false;
                    ShowMainPage();
                    ViewModel.Tab = MainViewModel.Tabs.Home;
                    ViewModel.RefreshCommand.Execute(null);
                });
            };
        }

        /// <summary>
        /// Copies the client's current authorization, which may be null, into Settings and saves
        /// it, so CreateClient on the next launch restores the same session.
        /// </summary>
        void UpdateBearerToken()
        {
            Settings.Instance.Authorization = this.Client.Authorization;
            SettingsSystem.Instance.Save();
        }

        /// <summary>
        /// Opens LoginView modally on a white page; loginSuccessAction is passed through as the
        /// view model's LoginSuccessAction.
        /// </summary>
        public void ShowLoginPage(System.Action loginSuccessAction = null)
        {
            var viewModel = new LoginViewModel
            {
                LoginSuccessAction = loginSuccessAction,
            };

            var page = new ContentPage2
            {
                BackgroundColor = Color.White,
                UIStatusBarStyle = UIStatusBarStyles.DarkContent,
                Content = new LoginView(),
                BindingContext = viewModel,
            };
            ShowModalPage(page);
        }

        /// <summary>
        /// Uses the same LoginView as ShowLoginPage, but with the Register tab preselected and the
        /// top and bottom padding fixes turned on.
        /// </summary>
        public void ShowRegisterPage(System.Action successAction = null)
        {
            var viewModel = new LoginViewModel
            {
                LoginSuccessAction = successAction,
                Tab = LoginViewModel.Tabs.Register,
            };

            var page = new ContentPage2
            {
                BackgroundColor = Color.White,
                UIStatusBarStyle = UIStatusBarStyles.DarkContent,
                Content = new LoginView(),
                BindingContext = viewModel,
                FixTopPadding = true,
                FixBottomPadding = true,
            };
            ShowModalPage(page);
        }

        /// <summary>
        /// Replaces the root page with a new navigation stack, reusing the current view model or
        /// creating one.
        /// </summary>
        public void ShowMainPage()
        {
            if (ViewModel == null)
                ViewModel = new MainViewModel();
            Current.MainPage = new NavigationPage(new MainPage { BindingContext = ViewModel });
        }

        /// <summary>
        /// After confirmation, flips the server flag and saves it. Throwing from this async void
        /// method is how the app exits. The new server applies on the next launch because
        /// CreateClient reads it through Vars.
        /// </summary>
        public async void SwitchServer()
        {
            bool newState = !Vars.UseProductionServer;
            string name = newState ? "Production" : "QA";
            var result = await DisplayAlertAsync("Server Change", "Do you want to switch to the " + name + " server?", "Yes", "No");
            if (result)
            {
                Settings.Instance.UseProductionServer = newState;
                await SettingsSystem.Instance.SaveAsync();

                await DisplayAlertAsync("Server Change", "The app will now exit. The next time you launch the app, it will be in " + name + " mode.", "OK");

                throw new Exception("Server switch to " + name);
            }
        }

        private void NotificationReceived(object sender, PushNotificationModel parameters)
        {
            // A notification that arrives before the main view model exists, while signed in or
            // before the settings have loaded (the launch intent), is held until
            // HandlePendingNotification. Otherwise it is handled at once.
            if (ViewModel == null && (Settings.Instance == null || IsLoggedIn))
            {
                _pendingNotificationParameters = parameters;
            }
            else
            {
                HandleNotification(parameters);
            }
        }

        /// <summary>
        /// The page is shown first, and Refresh is then called on its view model.
        /// </summary>
        private void ShowOpportunityDetailsPage(int opportunityId)
        {
            var viewModel = new OpportunityViewModel(opportunityId);
            var page = new ContentPage2
            {
                Content = new OpportunityDetailsView
                {
                    BindingContext = viewModel,
                },
            };
            Instance.ShowModalPage(page);
            viewModel.Refresh();
        }

        /// <summary>
        /// Pushes no page itself; it refreshes a new view model and runs that model's discussion
        /// command.
        /// </summary>
        private void ShowOpportunityDiscussionPage(int opportunityId)
        {
            var viewModel = new OpportunityViewModel(opportunityId);
            viewModel.Refresh();
            viewModel.OpportunityDiscussionViewModel.OpenDiscussionCommand.Execute(null);
        }

        private void ShowStoryDetailsPage(int storyId)
        {
            var viewModel = new StoryViewModel(storyId);
            var page = new ContentPage2
            {
                Content = new StoryDetailsView
                {
                    BindingContext = viewModel,
                },
            };
            Instance.ShowModalPage(page);
            viewModel.Refresh();
        }

        /// <summary>
        /// The count is read once before popping because the modal stack shrinks with each pop.
        /// With three modals the loop pops exactly three times, without animation.
        /// </summary>
        public async Task PopAllModals()
        {
            var modalStackCount = Current.MainPage.Navigation.ModalStack.Count;
            for (var currModal = 0; currModal < modalStackCount; currModal++)
            {
                await Current.MainPage.Navigation.PopModalAsync(false);
            }
        }

        /// <summary>
        /// HandleNotification ignores null, so this does nothing when nothing is pending. Clearing
        /// the field afterwards stops the same notification from being handled twice.
        /// </summary>
        public void HandlePendingNotification()
        {
            HandleNotification(_pendingNotificationParameters);
            _pendingNotificationParameters = null;
        }

        /// <summary>
        /// A discussion notification with an opportunity id opens that discussion, and a story
        /// notification with a story id opens the story. Otherwise any opportunity id opens the
        /// opportunity details, and with no matching id nothing opens. For example, a Stories
        /// notification carrying only an opportunity id falls through to the opportunity details.
        /// </summary>
        void HandleNotification(PushNotificationModel notificationParameters)
        {
            if (notificationParameters != null)
            {
                var action = new Action<PushNotificationModel>((parameters) =>
                {
                    if (parameters.PushNotificationType == PushNotificationType.Discussions)
                    {
                        if (parameters.OpportunityId != null)
                        {
                            ShowOpportunityDiscussionPage(parameters.OpportunityId.Value);
                            return;
                        }
                    }

                    if (parameters.PushNotificationType == PushNotificationType.Stories)
                    {
                        if (parameters.StoryId != null)
                        {
                            ShowStoryDetailsPage(parameters.StoryId.Value);
                            return;
                        }
                    }
                    
                    if(parameters.OpportunityId != null)
                    {
                        ShowOpportunityDetailsPage(parameters.OpportunityId.Value);
                    }
                });

                // With ShowToast set, navigation waits for the toast's button; otherwise it runs
                // at once.
                if(notificationParameters.ShowToast)
                {
                    ShowNotificationToast(notificationParameters, action);
                }
                else
                {
                    action(notificationParameters);
                }
            }
        }

        /// <summary>
        /// Only discussion and story types get a toast, whose right button runs the routing action.
        /// Any other type skips the toast and navigates at once.
        /// </summary>
        private void ShowNotificationToast(PushNotificationModel parameters, Action<PushNotificationModel> action)
        {
            if(parameters.PushNotificationType == PushNotificationType.Discussions)
            {
                ShowToast(new ToastEventModel
                {
                    Title = "New discussion message",
                    Description = $"Message added in {parameters.OpportunityName} discussion.",
                    Type = ToastType.Info,
                    Icon = "trip_white.png",
                    RightButtonText = "Go to discussion",
                    RightButtonCommand = new Command(() =>
                    {
                        action(parameters);
                    }),
                });
            }
            else if(parameters.PushNotificationType == PushNotificationType.Stories)
            {
                ShowToast(new ToastEventModel
                {
                    Title = "Story submitted",
                    Description = $"The story was submitted to your organization.",
                    Type = ToastType.Info,
                    Icon = "trip_white.png",
                    RightButtonText = "View story",
                    RightButtonCommand = new Command(() =>
                    {
                        action(parameters);
                    }),
                });
            }
            else
            {
                action?.Invoke(parameters);
            }
        }
    }
}
