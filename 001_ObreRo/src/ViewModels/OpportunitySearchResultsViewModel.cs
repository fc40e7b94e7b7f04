/*
 * Lists opportunity search results page by page, or shows one account's opportunities loaded all
 * at once. Refresh resets paging and hooks FetchMoreOpportunitiesAsync into the infinite-scrolling
 * Items collection. Each fetch sends the current Filters, with a sort string, to the client and
 * then adds the returned page on the UI thread. The filter and sort commands open side-bar view
 * models on App.Instance.ViewModel. Filter changes come back through OnFilterUpdate, which clears
 * the list and starts again from page one.
 */
using System;
using RalviRix.Mobile.Models.Opportunities;
using Xamarin.Forms;
using System.Linq;
using RedCorners.Forms;
using System.Threading.Tasks;
using RedCorners.Models;
using ObreRo.DataSources;
using ObreRo.Models;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;

namespace ObreRo.ViewModels
{
    public class OpportunitySearchResultsViewModel : BindableModel
    {
        /// <summary>
        /// Next page to request, starting at 1; it moves on only after a page has been added to
        /// Items.
        /// </summary>
        int opportunitiesPage = 1;
        /// <summary>
        /// Presets set by the factory methods; they reach only the filter view model built in
        /// CreateFilterViewModel and never change Filters directly.
        /// </summary>
        int? selectedCategoryId, selectedTagId, selectedOrganizationId;
        double? selectedDistance;
        string selectedZipCode;
        RalviRix.Interfaces.Enums.OpportunityMeetingType? selectedMeetingType;
        SortOpportunitiesBy? sortBy;

        public string Name { get; set; }
        public ImageSource Avatar { get; set; }
        public InfiniteScrollingObservableCollection<OpportunityViewModel> Items { get; set; } = new InfiniteScrollingObservableCollection<OpportunityViewModel>();
        /// <summary>
        /// Uses LINQ Count over the collection, and a null Items gives 0.
        /// </summary>
        public int Count => Items?.Count() ?? 0;
        readonly AccountOpportunityDTO account;
        public bool IsEmpty => Count == 0;
        public bool HasItems => Count > 0;
        /// <summary>
        /// While true, a fetch ends at once as Complete without calling the client; Refresh and
        /// OnFilterUpdate clear it.
        /// </summary>
        public bool IsEverythingLoaded { get; private set; }

        /// <summary>
        /// If this is for a user, save their user ID.
        /// This is used to save which events they signed up for in the UI.
        /// </summary>
        public int? UserId { get; set; }

        /// <summary>
        /// Reads and writes Filters.keyword, so assigning a new Filters object also changes this
        /// value.
        /// </summary>
        public string Keyword
        {
            get => Filters.keyword;
            set
            {
                Filters.keyword = value;
                RaisePropertyChanged(nameof(Keyword));
            }
        }

        bool canClearSearchResults;
        public bool CanClearSearchResults
        {
            get => canClearSearchResults;
            set
            {
                if (canClearSearchResults != value)
                {
                    canClearSearchResults = value;
                    RaisePropertyChanged(nameof(CanClearSearchResults));
                }
            }
        }

        /// <summary>
        /// Needs both a custom filter set and at least one counted filter.
        /// </summary>
        public bool HasCustomFilters => OpportunityFilterViewModel.IsCustom(Filters) && FilterCount > 0;
        public int FilterCount => OpportunityFilterViewModel.FilterCount(Filters);
        public OpportunityFilterViewModel FilterViewModel { get; private set; }
        public OpportunitySortViewModel SortViewModel { get; private set; }
        public RalviRix.Mobile.Models.Opportunities.OpportunitiesSearchFilters Filters { get; set; } = OpportunityFilterViewModel.CreateDefaultSearchFilters();
        /// <summary>
        /// A change only updates bindings; the new order is sent on the next fetch, not fetched
        /// here.
        /// </summary>
        public SortOpportunitiesBy? SortBy
        {
            get => sortBy;
            set
            {
                if (sortBy != value)
                {
                    sortBy = value;
                    UpdateProperties();
                    RaisePropertyChanged(nameof(SortByName));
                }
            }
        }
        public SortOpportunitiesBy SortByWithDefault
        {
            get
            {
                // With no chosen order, a logged-in user gets Recommended and anyone else gets
                // Newest, which is sent as "newest".
                if (SortBy == null)
                {
                    if (App.Instance.IsLoggedIn)
                        return SortOpportunitiesBy.Recommended;
                    else
                        return SortOpportunitiesBy.Newest;
                }
                else
                    return SortBy.Value;
            }
        }
        public string SortByName => SortByWithDefault.ToString();

        public OpportunitySearchResultsViewModel()
        {
            // do nothing
            // leave Filters as OpportunityFilterViewModel.CreateDefaultSearchFilters()
        }

        /// <summary>
        /// The object initializer can set the private preset fields because it runs inside the
        /// class; Filters keeps its defaults.
        /// </summary>
        public static OpportunitySearchResultsViewModel FromCategoryAndTagIds(int selectedCategoryId, int selectedTagId)
        {
            return new OpportunitySearchResultsViewModel
            {
                selectedCategoryId = selectedCategoryId,
                selectedTagId = selectedTagId,
            };
        }

        public static OpportunitySearchResultsViewModel FromOrganizationId(int selectedOrganizationId)
        {
            return new OpportunitySearchResultsViewModel
            {
                selectedOrganizationId = selectedOrganizationId,
            };
        }

        public static OpportunitySearchResultsViewModel FromPlace(RalviRix.Interfaces.Enums.OpportunityMeetingType meetingType, string zipCode, double? distance)
        {
            return new OpportunitySearchResultsViewModel
            {
                selectedMeetingType = meetingType,
                selectedZipCode = zipCode,
                selectedDistance = distance,
            };
        }

        /// <summary>
        /// Builds a fixed list from the account, skipping null entries and tagging each item with
        /// the account's UserId; no category ids are passed.
        /// </summary>
        public OpportunitySearchResultsViewModel(AccountOpportunityDTO account, UserProfileDTO userProfile)
        {
            this.account = account;

            // Convert the opportunities into a list of Opportunity ViewModels
            UserId = account.UserId;
            foreach (var opportunity in account.Opportunities)
            {
                if (opportunity is null)
                    continue;
                Items.Add(new OpportunityViewModel(opportunity, userProfile, null)
                {
                    UserId = UserId
                });
            }

            // Set properties
            Name = account.FirstName + " " + account.LastName;
            Avatar = account.PhotoUrl;
            // Marks the list complete so scrolling makes no search call; calling Refresh would
            // clear this and search with the default Filters.
            IsEverythingLoaded = true;
        }

        public override void Refresh()
        {
            // Items is not cleared here; the first fetched page replaces the list instead.
            opportunitiesPage = 1;
            IsEverythingLoaded = false;
            Items.LoadMoreFunc = FetchMoreOpportunitiesAsync;
            // Fire-and-forget on the thread pool, so Refresh returns before any results arrive.
            Task.Run(FetchMoreOpportunitiesAsync);
        }

        async Task FetchMoreOpportunitiesAsync()
        {
            if (IsEverythingLoaded)
            {
                Status = TaskStatuses.Complete;
                return;
            }

            try
            {
                Status = TaskStatuses.Waiting;
                // The sort is rewritten on every fetch, so a changed SortBy applies to the next
                // page requested.
                if (!(Filters is null))
                    Filters.sort = GetSortString(SortByWithDefault);
                else
                    Filters.sort = null;
                // The page is captured before the awaits so the UI callback records the page that
                // was actually requested.
                var page = opportunitiesPage;
                var results = await App.Instance.Client.SearchOpportunitiesAsync(Filters, null, page);
                // On a missing response the page number stays put, so the next load retries the
                // same page.
                if (results is null || results.Results is null)
                {
                    Status = TaskStatuses.Error;
                    UpdateCanClearSearchResults();
                    return;
                }
                Status = TaskStatuses.Complete;
                // Loading stops only at an empty page or a zero total; a partial page does not end
                // it.
                if (results.PageInfo.TotalRecords == 0 || results.Results.Count == 0)
                {
                    IsEverythingLoaded = true;
                    UpdateCanClearSearchResults();
                    return;
                }
                var profile = await ProfileDataSource.Instance.GetAsync(false);
                App.Instance.RunOnUI(() =>
                {
                    UpdateCanClearSearchResults();
                    // The first page replaces the list; later pages are added below it.
                    if (page == 1)
                        Items.Clear();
                    // One snapshot of the custom category ids is shared by every item built from
                    // this page.
                    var categoryIds = Filters?.CustomCategoryIds?.ToArray();
                    foreach (var item in results.Results)
                    {
                        if (item == null)
                            continue;
                        // Skips an opportunity already in the list by its OpportunityId, scanning
                        // all items for each result.
                        if (Items.Any(x => x.Model.OpportunityId == item.OpportunityId))
                            continue;
                        Items.Add(new OpportunityViewModel(item, profile, categoryIds)
                        {
                            UserId = UserId
                        });
                    }
                    // The page number moves on only after a page has been added on the UI thread,
                    // so the next load asks for the following page; two loads of one page (two
                    // refreshes at once) move it on once.
                    opportunitiesPage = page + 1;
                });
            }
            catch { Status = TaskStatuses.Error; }
            finally
            {
                // Runs on every path, including the early returns and the catch.
                UpdateProperties();
            }
        }

        void UpdateCanClearSearchResults() 
        {
            // Clearing is offered when there are custom filters or a non-empty keyword.
            CanClearSearchResults = HasCustomFilters || !string.IsNullOrEmpty(Keyword);
        }

        /// <summary>
        /// Each read builds a new Command, and each execution replaces the shared filter view
        /// model.
        /// </summary>
        public Command FilterCommand
        {
            get
            {
                return new Command(() =>
                {
                    CreateFilterViewModel();
                    App.Instance.ViewModel.Filter.IsSideBarOpen = true;
                });
            }
        }
        
        public Command SortCommand 
        { 
            get
            {
                return new Command(() => 
                {
                    // A new sort view model is created each time and shares it with the app's root
                    // view model.
                    App.Instance.ViewModel.Sort = SortViewModel = new OpportunitySortViewModel(this);
                    RaisePropertyChanged(nameof(SortViewModel));
                    App.Instance.ViewModel.Sort.IsSideBarOpen = true;
                });
            } 
        }
        
        public Command SearchCommand 
        { 
            // Re-applies the current Filters, which clears the list and fetches page one again.
            get => new Command(() => { OnFilterUpdate(Filters); }); 
        }

        public void CreateFilterViewModel()
        {
            // OnFilterUpdate is handed over as the callback the filter side bar uses to return the
            // filters chosen there.
            App.Instance.ViewModel.Filter = FilterViewModel = new OpportunityFilterViewModel(Filters, OnFilterUpdate, selectedCategoryId, selectedTagId, selectedOrganizationId, selectedDistance, selectedZipCode, selectedMeetingType);
            // Fetches the organizations and categories it offers, then shows the current Filters.
            FilterViewModel.Refresh();
            RaisePropertyChanged(nameof(FilterViewModel));
        }

        public void OnFilterUpdate(RalviRix.Mobile.Models.Opportunities.OpportunitiesSearchFilters filters)
        {
            // The reset and reload run through RunOnUI, so Items is cleared from the UI thread.
            App.Instance.RunOnUI(() =>
            {
                Filters = filters;
                IsEverythingLoaded = false;
                opportunitiesPage = 1;
                Items.Clear();
                Refresh();
            });
            // These updates sit outside the RunOnUI callback, so they do not wait for the reload
            // to start.
            FilterViewModel?.UpdateProperties(false);
            UpdateProperties();
        }

        static string GetSortString(SortOpportunitiesBy sortBy)
        {
            // Example: Upcoming is sent as "date"; any value not listed gives null.
            switch (sortBy)
            {
                case SortOpportunitiesBy.Recommended:
                    return "relevant";
                case SortOpportunitiesBy.Newest:
                    return "newest";
                case SortOpportunitiesBy.Popular:
                    return "popular";
                case SortOpportunitiesBy.Upcoming:
                    return "date";
                case SortOpportunitiesBy.Random:
                    return "random";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The keyword is emptied first, so a reset or re-run search goes out without it.
        /// </summary>
        public void ClearSearchResults()
        {
            CanClearSearchResults = false;
            Keyword = "";
            // A filter view model, if one was created, resets through its own command; otherwise
            // the current Filters are searched again without the keyword.
            if (FilterViewModel != null)
                FilterViewModel.ResetCommand?.Execute(null);
            else
                SearchCommand?.Execute(null);
        }
    }
}
