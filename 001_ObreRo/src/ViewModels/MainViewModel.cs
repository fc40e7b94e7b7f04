/*
 * Holds the state of the app's main tabbed screen: one child view model per tab, shared filter,
 * sort and selection models, and the tab index that drives navigation. SelectedIndex is the single
 * stored value; Tab and PreviousTab are enum casts of stored ints, so the order of the Tabs
 * members must match the tab order. Each index change records history in a back stack. OnBack
 * unwinds that stack after registered listeners and the Categories tab get first chance at the
 * key. FetchAsync refreshes the visible tab; for a logged-in user it then reloads the profile,
 * stores the content-posting permission and registers for push, and on first load it checks
 * lifeplan progress.
 */
using RalviRix.Interfaces.Enums;
using ObreRo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using RedCorners.Forms;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Diagnostics;
using System.ComponentModel;
using ObreRo.Systems;
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using ObreRo.DataSources;
using RalviRix.Mobile.Models.Account;
using ObreRo.Interfaces;

namespace ObreRo.ViewModels
{
    public class MainViewModel : BindableModel
    {
        /// <summary>
        /// Member order matters because values are cast to and from SelectedIndex, so Home is index
        /// 0, which the back-stack logic treats as the root tab.
        /// </summary>
        public enum Tabs
        {
            Home,
            Serve,
            Categories,
            Stories,
            Profile,
            Lifeplan,
            About,
        }

        public override bool IsModal => false;
		/// <summary>
		/// Hides the tab bar on About and Lifeplan, and on Profile only while its EditProfile
		/// sub-tab is open; every other tab shows it.
		/// </summary>
		public bool IsTabBarVisible => Tab != Tabs.About && Tab != Tabs.Lifeplan && ((Tab == Tabs.Profile && Profile.Tab != ProfileViewModel.Tabs.EditProfile) || !(Tab == Tabs.Profile));
        public bool ShowAbout => !string.IsNullOrWhiteSpace(AppConfig.AboutUrl);
        /// <summary>
        /// Requires both that the Lifeplan tab is enabled in config and that the locally cached
        /// host organization has published member info questions.
        /// </summary>
        public bool ShowLifeplan => AppConfig.EnabledTabs.Contains(AppTab.Lifeplan) && HostOrganizationDataSource.Instance.GetLocal().HasPublishedMemberInfoQuestions;

		public HomeViewModel Home { get; set; } = new HomeViewModel();
		public ServeViewModel Serve { get; set; } = new ServeViewModel();
		public CategoriesViewModel Categories { get; set; } = new CategoriesViewModel();
		public ProfileViewModel Profile { get; set; } = new ProfileViewModel();
		public StoriesViewModel Stories { get; set; } = new StoriesViewModel();
		public LifeplanViewModel Lifeplan { get; set; } = new LifeplanViewModel();

        private OpportunityFilterViewModel _filter = new OpportunityFilterViewModel();
        public OpportunityFilterViewModel Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }
        
        private OpportunitySortViewModel _sort;
        public OpportunitySortViewModel Sort
        {
            get => _sort;
            set => SetProperty(ref _sort, value);
        }

        private OpportunityViewModel _selectedOpportunity = new OpportunityViewModel();
        public OpportunityViewModel SelectedOpportunity
        {
            get => _selectedOpportunity;
            set => SetProperty(ref _selectedOpportunity, value);
        }


        private ProfileFamilyMembersViewModel _familyMembers;
        public ProfileFamilyMembersViewModel FamilyMembers
        {
            get => _familyMembers;
            set => SetProperty(ref _familyMembers, value);
        }
        
        private UserInterestsViewModel _userInterests;
        public UserInterestsViewModel UserInterests
        {
            get => _userInterests;
            set => SetProperty(ref _userInterests, value);
        }
        
        /// <summary>
        /// OnBack asks these handlers in order, and the first one to return true consumes the back
        /// press.
        /// </summary>
        public readonly List<Func<bool>> BackButtonListeners = new List<Func<bool>>();
        /// <summary>
        /// Only the SelectedIndex setter pushes, and only the index of a non-zero tab; the stack is
        /// cleared whenever tab 0 is selected, so every entry is above 0.
        /// </summary>
        private readonly Stack<int> backStack = new Stack<int>();
        private ConfirmationPopupViewModel _confirmationPopupViewModel;
        public ConfirmationPopupViewModel ConfirmationPopupViewModel
        {
	        get => _confirmationPopupViewModel;
	        set => SetProperty(ref _confirmationPopupViewModel, value);
        }

        public MainViewModel()
        {
            Categories.PropertyChanged += Categories_PropertyChanged;
        }

        /// <summary>
        /// Re-raises this model's bound properties when the Categories view model switches its
        /// inner tab.
        /// </summary>
        private void Categories_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Tab")
            {
                UpdateProperties();
            }
        }

        public override async Task RefreshAsync()
		{
			await FetchAsync();
			await base.RefreshAsync();
		}

		/// <summary>
		/// The visible tab reloads first whether or not a user is signed in; profile work runs only
		/// with an authorization, and the lifeplan check runs only when firstLoad is true.
		/// </summary>
		public async Task FetchAsync(bool firstLoad = false)
		{
			RefreshCurrentTab();

			if (IsLoggedIn)
			{
				await RefreshUserProfile();

				if (firstLoad)
					await CheckUserProfileProgress();
			}
		}

		/// <summary>
		/// Profile, Lifeplan and About have no case and fall through to refreshing Home.
		/// </summary>
		private void RefreshCurrentTab()
        {
			switch (Tab)
			{
				case Tabs.Home:
					Home.Refresh();
					break;
				case Tabs.Serve:
					Serve.Refresh();
					break;
				case Tabs.Categories:
					Categories.Refresh();
					break;
				case Tabs.Stories:
					Stories.Refresh();
					break;
				default:
					Home.Refresh();
					break;
			}
		}

		public override bool OnBack()
		{
            // Iterates a copy, so a listener may remove itself from the list while being invoked.
            foreach (var listener in BackButtonListeners.ToArray())
            {
                if (listener.Invoke())
                {
                    return true;
                }
            }
            
            // A hack, but the element doesn't work in HybridWebView
            if (Tab == Tabs.Categories && Categories.OnBack())
			{
				return true;
			}

			// Tab history is unwound first. With no history, a non-home tab returns to Home, and
			// on Home the Android task is sent to the background instead of finishing.
			if (backStack.Count > 0)
			{
				// Go to the last page on the back stack
				SelectedIndex = backStack.Pop();

				// Setting SelectedIndex from one non-zero tab to another pushes the tab being
				// left, so this Pop discards that fresh entry; e.g. stack [1,3] on tab 2 pops 3,
				// the setter pushes 2, and this removes it, leaving [1].
				if (SelectedIndex > 0)
				{
					// Skip the main hub page, because the main hub is
					// just a button and when they go back it will bring them back
					// to this hub, which isn't helpful.  Basically, the main hub
					// should be considered the true "main" page, not these tabs.
					backStack.Pop();
				}

				return true;
			}
			else if (SelectedIndex > 0)
			{
				// Go back to the first tab
				SelectedIndex = 0;
				return true;
			}
			else
			{
				ObreRo.Android.MainActivity.Instance.MoveTaskToBack(true);
				return base.OnBack();
			}
		}

		private int _selectedIndex;
		/// <summary>
		/// Backs PreviousTab and is written only through the SelectedIndex setter.
		/// </summary>
		private int _previousSelectedIndex;
		public int SelectedIndex
		{
			get => _selectedIndex;
			set
			{
				// Selecting Home discards history, so back from Home never returns to older tabs.
				if (value == 0)
				{
					// Reset back stack
					backStack.Clear();
				}

				if (value != _selectedIndex)
				{
					// Only moves between two non-Home tabs are recorded; leaving or entering Home
					// adds nothing.
					if (_selectedIndex > 0 && value > 0)
                    {
						backStack.Push(_selectedIndex);
					}
					// Captures the old tab before the index changes.
					PreviousTab = Tab;
                    _selectedIndex = value;

					// Serve is refreshed on selection only while its IsFirstTime flag is set.
					if (Tab == Tabs.Serve && Serve.IsFirstTime)
					{
						Serve.Refresh();
					}
				}
				// Runs even when the index is unchanged, so reassigning the same tab still
				// re-raises bound properties.
				UpdateProperties();
			}
		}
		public Tabs PreviousTab { get => (Tabs)_previousSelectedIndex; private set => _previousSelectedIndex = (int)value; }
		public Tabs Tab { get => (Tabs)SelectedIndex; set => SelectedIndex = (int)value; }
		public bool IsLoggedIn => Settings.Instance.Authorization != null;

		/// <summary>
		/// A new Command is built on each get. It sends the app-wide main view model back to its
		/// PreviousTab, and the setter then overwrites PreviousTab with the tab being left, so
		/// repeated presses toggle between two tabs.
		/// </summary>
		public Command GoToPreviousTabCommand => new Command(() =>
		{
			App.Instance.ViewModel.Tab = App.Instance.ViewModel.PreviousTab;
			UpdateProperties();
		});

		/// <summary>
		/// The profile fetch must finish before push registration, and a null service from
		/// DependencyService skips registration.
		/// </summary>
		public async Task RefreshUserProfile()
		{
			var profile = await ProfileDataSource.Instance.GetAsync();
			UpdateContentPostingPermission(profile.AllowedContentPosting);

			var pushService = DependencyService.Get<IPushNotificationService>();
			if (pushService != null)
				await pushService.RegisterDevice();
		}

        public async Task CheckUserProfileProgress(bool afterLogin = false)
        {
	        await CheckLifeplanProgress(afterLogin);
        }

        public void OpenUserProfilePlanForEditing()
        {
	        Tab = Tabs.Lifeplan;
	        Lifeplan.EditMemberInfoCommand.Execute(false);
	        Lifeplan.ShowCommand.Execute(null);
        }

		/// <summary>
		/// Does nothing when the organization has no lifeplan. Otherwise it fetches the lifeplan,
		/// and for a loaded but incomplete questionnaire it updates Home's progress view; only
		/// right after login does it also jump to Lifeplan in edit mode.
		/// </summary>
		public async Task CheckLifeplanProgress(bool afterLogin)
		{
			if (Lifeplan.OrganizationHasLifeplan)
			{
				await Lifeplan.FetchAsync(true);
				if (Lifeplan.MemberInfo?.Questionnaire != null && !Lifeplan.IsProfileComplete)
				{
					// make sure top of the profile progress bar gets updated too
					Home.UpdateProfileProgressStatusView();
					
					if (afterLogin)
					{
						Tab = Tabs.Lifeplan;
					
						// hacks:
						// we want to show edit member info view:
						Lifeplan.EditMemberInfoCommand.Execute(true);
					}
				}
			}
		}

		/// <summary>
		/// Persists the value, null included, by writing it to settings and saving straight away.
		/// </summary>
		private void UpdateContentPostingPermission(bool? allowedContentPosting)
		{
			Settings.Instance.AllowedContentPosting = allowedContentPosting;
			SettingsSystem.Instance.Save();
		}
    }
}
