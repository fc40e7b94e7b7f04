/*
 * Builds the home screen's data: a logged-in user's upcoming, family and recommended
 * opportunities, recent stories, and a prompt to finish the lifeplan profile. Refresh starts
 * FetchAsync in the background. Network calls fill local lists off the UI thread. The bound
 * observable collections are then cleared and refilled on the main thread, and UpdateProperties
 * follows. Once the lists are in place, discussion details for approved upcoming items are
 * fetched. The commands mostly set the shared main view model's tab, refreshing its Serve or
 * Stories section first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using ObreRo.DataSources;
using RedCorners.Models;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Organizations;
using RalviRix.Mobile.Models.Stories;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class HomeViewModel : RedCorners.Forms.BindableModel
    {
        /// <summary>
        /// Null-conditional chain: yields null until the app, its main view model and the profile
        /// section all exist.
        /// </summary>
        public Command LoginCommand => App.Instance?.ViewModel?.Profile?.ShowCommand;

        /// <summary>
        /// Read live from the app on every access, not stored here.
        /// </summary>
        public bool IsLoggedIn => App.Instance.IsLoggedIn;

        public ObservableCollection<OpportunityViewModel> UpcomingOpportunities { get; set; } = new ObservableCollection<OpportunityViewModel>();
        public ObservableCollection<OpportunitySearchResultsViewModel> FamilyOpportunities { get; set; } = new ObservableCollection<OpportunitySearchResultsViewModel>();
        public ObservableCollection<OpportunityViewModel> RecommendedForYouOpportunities { get; set; } = new ObservableCollection<OpportunityViewModel>();

        /// <summary>
        /// Evaluated once when the instance is created, so later config changes do not affect it.
        /// </summary>
        public bool AreStoriesEnabled { get; set; } = AppConfig.EnabledTabs.Contains(AppTab.Stories);
        public ObservableCollection<StoryViewModel> RecentStories { get; set; } = new ObservableCollection<StoryViewModel>();

        public bool ShowLifeplanPrompt { get; set; } = false;
        /// <summary>
        /// Filled only by UpdateProfileProgressStatusView, from ProfileCompletedRatio.
        /// </summary>
        public string ProfileCompletedPercentage { get; set; }

        public double ProfileCompletedRatio { get; set; }

        /// <summary>
        /// Set only by IgnoreProfilePlanPromptCommand. Once true, RefreshUserProfileProgressStatus
        /// skips the lifeplan fetch and keeps the prompt hidden on later refreshes.
        /// </summary>
        public bool IgnoreProfileProgressPromptForUser { get; set; }

        // Has value of True, False or NULL. Value will be true, if organization has lifeplan, false if it has no lifeplan. Have null if value not set.
        public bool? ShowProfileProgressBar => App.Instance?.ViewModel?.Lifeplan?.OrganizationHasLifeplan;

        public HomeViewModel()
        {
        }

        public override void Refresh()
        {
            // The returned task is not awaited, so FetchAsync catches its own exceptions and
            // resets Status itself.
            Task.Run(FetchAsync);
        }

        async Task FetchAsync()
        {
            try
            {
                // Marked busy before any await so bindings can show loading right away.
                Status = TaskStatuses.Busy;
                UpdateProperties();

                if (App.Instance.IsLoggedIn)
                {
                    var profile = await ProfileDataSource.Instance.GetAsync();

                    // A null profile skips all three opportunity lists, but the progress status
                    // below is still refreshed.
                    if (profile != null)
                    {
                        List<OpportunityViewModel> upcomingOpportunities = new List<OpportunityViewModel>();
                        List<OpportunitySearchResultsViewModel> familyOpportunities = new List<OpportunitySearchResultsViewModel>();
                        List<OpportunityViewModel> recommendedOpportunities = new List<OpportunityViewModel>();

                        await Task.Run(async () =>
                        {
                            var organizationsTask = OrganizationsDataSource.Instance.GetAsync(true);
                            var accountOpportunitiesTask = App.Instance.Client.GetAccountOpportunitiesAsync();
                            var recommendedTask = App.Instance.Client.RecommendedOpportunitiesAsync();
                            // The three requests run in parallel. If any of them fails, the await
                            // throws into the catch before any bound collection is touched.
                            await Task.WhenAll(organizationsTask, accountOpportunitiesTask, recommendedTask);

                            // The organizations result is not used here; it is awaited only so
                            // that load finishes.
                            await organizationsTask;
                            List<AccountOpportunityDTO> accountOpportunitiesResult = await accountOpportunitiesTask;
                            var recommendedResult = await recommendedTask;
                            if (accountOpportunitiesResult != null)
                            {
                                // Only the current user's entries become upcoming items. For
                                // example, with entries for users 7 and 9 and profile user 7, user
                                // 7's opportunities are flattened into this list, and user 9
                                // becomes one family group below.
                                upcomingOpportunities = accountOpportunitiesResult.Where(x => x.UserId == profile.UserId && x.Opportunities != null)
                                    .SelectMany(x => x.Opportunities)
                                    .Where(x => x != null)
                                    .Select(x => new OpportunityViewModel(x, profile) { UserId = profile.UserId, RefreshParentCommand = RefreshCommand })
                                    .ToList();

                                await Task.Run(() =>
                                {
                                    // Each other user with at least one opportunity becomes one
                                    // grouped view model carrying that user's id. Users with an
                                    // empty or null list are dropped.
                                    familyOpportunities = accountOpportunitiesResult.Where(x => x.UserId != profile.UserId)
                                        .Where(x => x.Opportunities != null && x.Opportunities.Any())
                                        .Select(x => new OpportunitySearchResultsViewModel(x, profile) { UserId = x.UserId })
                                        .ToList();
                                });
                            }

                            // A null response or null Results gives an empty list, so the
                            // recommended collection is cleared, not left stale.
                            recommendedOpportunities = recommendedResult?.Results?.Select(r => new OpportunityViewModel(r, profile) { UserId = profile.UserId })?.ToList() ?? new List<OpportunityViewModel>();
                        });

                        // Collections bound to the UI are changed only on the main thread.
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            UpcomingOpportunities.Clear();
                            foreach (var upcomingOpportunity in upcomingOpportunities)
                            {
                                UpcomingOpportunities.Add(upcomingOpportunity);
                            }

                            RecommendedForYouOpportunities.Clear();
                            foreach (var recommendedOpportunity in recommendedOpportunities)
                            {
                                RecommendedForYouOpportunities.Add(recommendedOpportunity);
                            }

                            UpdateProperties();

                            FamilyOpportunities.Clear();
                            foreach (var familyOpportunity in familyOpportunities)
                            {
                                FamilyOpportunities.Add(familyOpportunity);
                            }

                            UpdateProperties();
                        });

                    }

                    // Runs whenever the user is logged in, even if the profile came back null.
                    await RefreshUserProfileProgressStatus();
                }

                // Stories load whether or not anyone is logged in.
                if (AreStoriesEnabled)
                {
                    List<StoryViewModel> recentStories = new List<StoryViewModel>();

                    await Task.Run(async () =>
                        {
                            var recentStoriesResult = await App.Instance.Client.StoriesAsync(limit: 5);
                            // Unlike the recommended list, Results is not null-checked here. An
                            // exception lands in the catch, and the discussion step is skipped.
                            recentStories = recentStoriesResult.Results.Select(s => new StoryViewModel(s)).ToList();
                        });

                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        RecentStories.Clear();
                        foreach (var recentStory in recentStories)
                        {
                            RecentStories.Add(recentStory);
                        }
                        UpdateProperties();
                    });
                }

                await Task.Run(
                    async () =>
                    {
                        // Runs after the upcoming collection has been refilled, so discussion
                        // details are fetched only for the current approved items, which are
                        // read on the main thread where the collection changes. They are
                        // fetched one at a time, not in parallel.
                        foreach (var opportunity in await Device.InvokeOnMainThreadAsync(() => UpcomingOpportunities.Where(uo => uo.IsApproved == true).ToList()))
                        {
                            // An exception from any one item ends the loop, and the remaining
                            // items are not fetched.
                            await opportunity.OpportunityDiscussionViewModel.FetchDiscussionDetailsAsync();
                        }
                    }
                );
            }
            catch (Exception ex)
            {
                // Errors are only written to the console. Collections already refilled keep their
                // new contents; the rest keep their previous ones.
                Console.WriteLine(ex.StackTrace);
            }
            finally
            {
                // Runs after success or failure, so the busy state always ends, and it ends on the
                // UI thread.
                App.Instance.RunOnUI(() =>
                {
                    Status = TaskStatuses.Completed;
                    UpdateProperties();
                });
            }
        }

        /// <summary>
        /// Called by FetchAsync after login checks; being public, it can also be run on its own to
        /// recheck the prompt.
        /// </summary>
        public async Task RefreshUserProfileProgressStatus()
        {
            if (IsLoggedIn && !IgnoreProfileProgressPromptForUser)
            {
                // Awaited so IsProfileComplete and ProfileCompletedRatio are current before the
                // view is updated.
                await App.Instance.ViewModel.Lifeplan.FetchAsync(true);
                UpdateProfileProgressStatusView();
            }
            else
            {
                ShowLifeplanPrompt = false;
            }
            UpdateProperties();
        }

        public void UpdateProfileProgressStatusView() 
        {
            // A complete profile hides the prompt and leaves the ratio and percentage text as they
            // were.
            if (App.Instance.ViewModel.Lifeplan.IsProfileComplete)
            {
                ShowLifeplanPrompt = false;
                UpdateProperties();
            }
            else
            {
                ShowLifeplanPrompt = true;

                ProfileCompletedRatio = App.Instance.ViewModel.Lifeplan.ProfileCompletedRatio;
                // The ratio is scaled and rounded to a whole number. For example, 0.456 gives
                // 45.6, shown as "46% completed".
                ProfileCompletedPercentage = $"{ProfileCompletedRatio * 100.0:0}% completed";

                UpdateProperties();
            }
        }

        /// <summary>
        /// Each read builds a new Command, which opens the lifeplan for editing.
        /// </summary>
        public Command CompleteProfileCommand
        {
            get
            {
                return new Command(() =>
                {
                    App.Instance.ViewModel.OpenUserProfilePlanForEditing();
                });
            }
        }

        public Command IgnoreProfilePlanPromptCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Hides the prompt at once, and the flag stops later refreshes from showing it
                    // again.
                    IgnoreProfileProgressPromptForUser = true;
                    ShowLifeplanPrompt = false;
                    UpdateProperties();
                });
            }
        }

        public Command FindOpportunityCommand
        {
            get
            {
                // Only switches to the Serve tab; unlike the Open commands, it does not refresh
                // Serve.
                return new Command(()
                    => App.Instance.ViewModel.Tab = MainViewModel.Tabs.Serve);
            }
        }

        public Command SeeAllCategoriesCommand
        {
            get
            {
                return new Command(()
                    => App.Instance.ViewModel.Tab = MainViewModel.Tabs.Serve);
            }
        }

        /// <summary>
        /// Showing the page reuses the base RefreshCommand, so each display reloads the data.
        /// </summary>
        public Command ShowCommand => RefreshCommand;

        public Command OpenUpcomingOpportunities
        {
            get
            {
                return new Command(() =>
                {
                    // The sort is set before Refresh so the reload uses the upcoming order. Then
                    // the tab is switched.
                    App.Instance.ViewModel.Serve.Opportunities.SortBy = SortOpportunitiesBy.Upcoming;
                    App.Instance.ViewModel.Serve.Refresh();
                    App.Instance.ViewModel.Tab = MainViewModel.Tabs.Serve;
                });
            }
        }

        public Command OpenRecommendedOpportunities
        {
            get
            {
                return new Command(() =>
                {
                    // Same sequence as the upcoming command, but sorted by recommendation.
                    App.Instance.ViewModel.Serve.Opportunities.SortBy = SortOpportunitiesBy.Recommended;
                    App.Instance.ViewModel.Serve.Refresh();
                    App.Instance.ViewModel.Tab = MainViewModel.Tabs.Serve;
                });
            }
        }

        public Command OpenStories
        {
            get
            {
                return new Command(() =>
                {

                    // The stories list is refreshed before its tab becomes visible.
                    App.Instance.ViewModel.Stories.Refresh();
                    App.Instance.ViewModel.Tab = MainViewModel.Tabs.Stories;
                });
            }
        }

        public Command OpenFamilyOpportunities
        {
            get
            {
                return new Command(() =>
                {

                    // The current sort is left unchanged, so Serve reloads with whatever order was
                    // last chosen.
                    App.Instance.ViewModel.Serve.Refresh();
                    App.Instance.ViewModel.Tab = MainViewModel.Tabs.Serve;
                });
            }
        }
    }
}
