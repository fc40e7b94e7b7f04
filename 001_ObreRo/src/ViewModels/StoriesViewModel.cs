/*
 * Shows a paged list of stories, optionally filtered by an opportunity, with commands to refresh,
 * clear the filter, return to the opportunity and open the new-story page. Refresh resets the page
 * counter, bumps a refresh counter, and queues FetchMoreStoriesAsync on the UI thread. Scrolling
 * reaches the same fetch through the collection's LoadMoreFunc. Each fetch captures both counters
 * before awaiting the client and drops its result if either has changed by then. Posting goes
 * through login first and then a ban check.
 */
using System;
using RedCorners.Forms;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using ObreRo.Models;
using ObreRo.Services;
using ObreRo.Views;
using RedCorners.Models;

namespace ObreRo.ViewModels
{
    public class StoriesViewModel : BindableModel
    {
        public OpportunityViewModel Opportunity { get; set; }
        public InfiniteScrollingObservableCollection<StoryViewModel> Items { get; set; } = new InfiniteScrollingObservableCollection<StoryViewModel>();
        /// <summary>
        /// Count is 0 when Items is null, so IsEmpty and HasItems still agree.
        /// </summary>
        public int Count => Items?.Count ?? 0;
        public bool IsEmpty => Count == 0;
        public bool HasItems => Count > 0;
        public bool IsEverythingLoaded { get; private set; }
        public bool IsLoggedIn => App.Instance.IsLoggedIn;
        public bool? AllowedContentPosting => App.Instance.AllowedContentPosting;

        /// <summary>
        /// The next page to request, starting at 1; a fetch that sees 1 clears Items and sets
        /// Working status.
        /// </summary>
        private int page = 1;
        /// <summary>
        /// Generation counter: a fetch started when this was 3 discards its result if a refresh has
        /// raised it to 4 before the reply.
        /// </summary>
        private int refreshes;
        public StoriesViewModel()
        {
            Refresh();
        }

        public sealed override void Refresh()
        {
            page = 1;
            refreshes++;
            IsEverythingLoaded = false;

            // Set on every refresh so scrolling always pages through FetchMoreStoriesAsync, on the
            // UI thread that owns Items.
            Items.LoadMoreFunc = () => Device.InvokeOnMainThreadAsync(FetchMoreStoriesAsync);

            // Runs on the UI thread; the constructor calls this too, so the first page starts
            // loading on creation.
            Device.InvokeOnMainThreadAsync(FetchMoreStoriesAsync);
            UpdateProperties();
        }

        private async Task FetchMoreStoriesAsync()
        {
            // After an empty page, further scroll requests report success without calling the
            // client.
            if (IsEverythingLoaded)
            {
                Status = TaskStatuses.Success;
                return;
            }

            try
            {
                var refresh = refreshes;
                var fetchPage = page;
                if (page == 1)
                {
                    Status = TaskStatuses.Working;
                    Items.Clear();
                }

                var result = await App.Instance.Client.StoriesAsync(Opportunity?.OpportunityId, null, page);
                // A fetch overtaken by a later refresh, or by another fetch of the same page, adds
                // nothing.
                if (refresh != refreshes || fetchPage != page)
                    return;
                if (result != null && result.Results != null)
                {
                    Status = TaskStatuses.Success;
                    // A zero total or an empty page marks the end, and page is not advanced.
                    if (result.PageInfo.TotalRecords == 0 ||
                        result.Results.Count == 0)
                    {
                        IsEverythingLoaded = true;
                        return;
                    }

                    // Each story gets Refresh as its callback, so it can reload the whole list
                    // from page 1.
                    var stories = result.Results.Select(storyDto => new StoryViewModel(storyDto)
                    {
                        Parent = this,
                        RefreshParentCallback = Refresh
                    });

                    Items.InsertRange(stories);
                    // page advances only after items are inserted, so a null result or exception
                    // leaves the same page to retry.
                    page++;
                }
                else
                {
                    Status = TaskStatuses.Failed;
                }
            }
            catch (Exception)
            {
                Status = TaskStatuses.Failed;
            }
            finally
            {
                UpdateProperties();
            }

        }

        [ManualUpdate]
        public Command PostNewStoryCommand
        {
            get => new Command(() =>
            {
                // if the user is not logged in, check for that
                if (!IsLoggedIn)
                {
	                // OpenNewStoryView is handed to the login page as the action to continue with.
	                App.Instance.ShowLoginPage(OpenNewStoryView);
	                return;
                }
                OpenNewStoryView();
            });
        }

        private void OpenNewStoryView()
        {
            if (IsLoggedIn)
            {
	            // Only an explicit false blocks posting; null is treated as allowed.
	            if (AllowedContentPosting == false)
	            {
		            // user's account has been banned. do not load the view
		            EventAggregatorService.Instance.SendBannedAccountMessage();
		            return;
	            }
            }

            var newStoryViewModel = new NewStoryViewModel
            {
	            Parent = this,
	            IsModal = false
            };
            var page = new NewStoryPage
            {
	            BindingContext = newStoryViewModel
            };
            // The new view model is refreshed before its page is pushed.
            newStoryViewModel.Refresh();
            
            App.Instance.MainPage.Navigation.PushAsync(page);
        }

        [ManualUpdate]
        public Command RefreshCommand => new Command(Refresh);

        [ManualUpdate]
        public Command ClearOpportunityFilterCommand => new Command(() =>
        {
	        // The fetch sends Opportunity?.OpportunityId, so after this the refresh loads
	        // unfiltered stories.
	        Opportunity = null;
	        UpdateProperties();
	        Refresh();
        });
        
        [ManualUpdate]
        public Command GoBackToOpportunityCommand => new Command(() =>
        {
	        // bring up serve tab
	        App.Instance.ViewModel.Tab = MainViewModel.Tabs.Serve;
	        // Opportunity must be set here; it is selected before being cleared below, because
	        // clearing first would lose the reference.
	        Opportunity.SelectCommand.Execute(null);

	        // clear the filter
	        Opportunity = null;
	        
	        UpdateProperties();
	        Refresh();
        });
        /// <summary>
        /// Showing the view reuses RefreshCommand, so it reloads from page 1.
        /// </summary>
        public Command ShowCommand => RefreshCommand;
    }
}
