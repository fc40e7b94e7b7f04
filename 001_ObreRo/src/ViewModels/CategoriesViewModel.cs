/*
 * Holds the state of the categories area: the fetched category and organization lists, the
 * selected category, tag and organization, and which sub-view is shown. The sub-view is stored as
 * an int index and read as the Tabs enum. The constructor starts a background fetch of both lists
 * unless categories are already loaded. Child view models receive the Show overloads as callbacks,
 * so taps come back here. Show, Dismiss and ShowRoot move between tabs, and OnBack maps the
 * current tab to one step back. The location command checks the filters, builds a search filter
 * and wires a new results view model to the filter view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObreRo.DataSources;
using RedCorners;
using RedCorners.Forms;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Categories;
using RalviRix.Mobile.Models.Opportunities;
using Xamarin.Forms;
using System.Linq;

namespace ObreRo.ViewModels
{
    public class CategoriesViewModel : BindableModel
    {
        /// <summary>
        /// Resolves through App.Instance.ViewModel.Categories, so it only works once the app's main
        /// view model exists and has created this instance.
        /// </summary>
        public static CategoriesViewModel Instance => App.Instance.ViewModel.Categories;

        public CategoryViewModel SelectedCategory { get; set; }
        public CategoryTagViewModel SelectedTag { get; set; }
        public OrganizationDetailsViewModel SelectedOrganization { get; set; }
        public List<CategoryViewModel> Categories { get; set; } = new();
        public List<OrganizationViewModel> Organizations { get; set; } = new();

        /// <summary>
        /// Starts from the default search filters with the in-person meeting type and IsFake set.
        /// The seven nulls are passed through as they are.
        /// </summary>
        public OpportunityFilterViewModel LocationFilters { get; set; } = new(
            OpportunityFilterViewModel.CreateDefaultSearchFilters(),
            null,
            null,
            null,
            null,
            null,
            null,
            null)
        {
            OpportunityMeetingType = OpportunityMeetingType.InPerson,
            IsFake = true,
        };

        public OpportunitySearchResultsViewModel LocationOpportunities { get; set; } = new();

        private int _selectedIndex;

        /// <summary>
        /// Every assignment calls UpdateProperties. Tab changes go through this setter, so each tab
        /// switch also refreshes bindings.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                UpdateProperties();
            }
        }

        /// <summary>
        /// Converts by enum position: 0 is Root and 5 is LocationSearch. An index outside 0 to 5
        /// gives an unnamed Tabs value, which OnBack does not handle and so returns false.
        /// </summary>
        public Tabs Tab
        {
            get => (Tabs)SelectedIndex;
            set => SelectedIndex = (int)value;
        }

        [ManualUpdate]
        public Command ShowCommand => new(ShowRoot);

        /// <summary>
        /// Tab converts to and from SelectedIndex by position, so reordering these members changes
        /// which view an index selects.
        /// </summary>
        public enum Tabs
        {
            Root,
            SelectedCategory,
            SelectedTag,
            Organizations,
            SelectedOrganization,
            LocationSearch
        }

        public CategoriesViewModel()
        {
            Refresh();
        }

        /// <summary>
        /// Fetches only while Categories is empty. The fetch runs on a thread-pool task that is not
        /// awaited, so Refresh returns before any data arrives. If no categories were loaded, each
        /// later Refresh tries again.
        /// </summary>
        public override void Refresh()
        {
            if (Categories.Count > 0) return;
            Task.Run(FetchAsync);
        }

        /// <summary>
        /// Marked volatile so fetch tasks running on different threads read the current value of
        /// the flag.
        /// </summary>
        private volatile bool _isFetching;

        private async Task FetchAsync()
        {
            // A second concurrent fetch returns early, before the try, so it leaves the flag and
            // status of the running fetch alone.
            if (_isFetching) return;
            _isFetching = true;

            try
            {
                Status = RedCorners.Models.TaskStatuses.Fetching;
                UpdateProperties();

                // Both lists load concurrently. If either fetch throws, the finally block still
                // clears the flag and marks the status Fetched. The exception then ends up in the
                // task started by Refresh, which nothing awaits.
                await Task.WhenAll(FetchCategoriesAsync(), FetchOrganizationsAsync());
            }
            finally
            {
                _isFetching = false;
                Status = RedCorners.Models.TaskStatuses.Fetched;
                UpdateProperties();
            }
        }

        private async Task FetchCategoriesAsync()
        {
            var categories = await CategoriesDataSource.Instance.GetAsync(true);
            // A null result leaves the current Categories list as it is. Each category gets Show
            // as both its category and tag callback, so a tap reaches the matching Show overload.
            if (categories != null)
            {
                Categories = categories.Select(x =>
                    new CategoryViewModel(x)
                    {
                        ShowAction = Show,
                        ShowTagAction = Show,
                    }).ToList();
            }
        }

        private async Task FetchOrganizationsAsync()
        {
            var orgs = await OrganizationsDataSource.Instance.GetAsync(true);
            var organizations = orgs.Select(x =>
                new OrganizationViewModel(x)
                {
                    SelectAction = Show,
                }).ToList();
            
            // The new list is assigned on the UI thread through RunOnUI.
            App.Instance.RunOnUI(() =>
            {
                Organizations = organizations;
            });
        }

        /// <summary>
        /// Clears any selected tag and switches the main view to the Categories tab before
        /// selecting the category view.
        /// </summary>
        public void Show(CategoryViewModel categoryViewModel)
        {
            SelectedTag = null;
            App.Instance.ViewModel.Tab = MainViewModel.Tabs.Categories;
            SelectedCategory = categoryViewModel;
            Tab = Tabs.SelectedCategory;
        }

        public void Show(CategoryTagViewModel tagViewModel)
        {
            App.Instance.ViewModel.Tab = MainViewModel.Tabs.Categories;
            // The tag is refreshed before the view switches, so its opportunity results start
            // loading. SelectedCategory is not changed here.
            SelectedTag = tagViewModel;
            SelectedTag.Refresh();
            Tab = Tabs.SelectedTag;
        }

        public void Show(OrganizationViewModel organizationViewModel)
        {
            // A new details view model is built from the organization's Model on every call, so
            // details state does not carry over between visits.
            SelectedOrganization = new OrganizationDetailsViewModel(organizationViewModel.Model);
            SelectedOrganization.Refresh();
            Tab = Tabs.SelectedOrganization;
        }

        public void Dismiss(CategoryViewModel category)
        {
            ShowRoot();
        }

        public void Dismiss(OrganizationDetailsViewModel organization)
        {
            SelectedOrganization = null;
            Tab = Tabs.Organizations;
        }

        public void Dismiss(CategoryTagViewModel tag)
        {
            // Goes back to the parent category through Show(CategoryViewModel), which also clears
            // SelectedTag.
            Show(tag.Parent);
        }

        public void ShowRoot()
        {
            Tab = Tabs.Root;
            SelectedCategory = null;
            SelectedTag = null;
            SelectedOrganization = null;
        }

        /// <summary>
        /// Returns true when it handles the step back. Tag goes to its category, category to root,
        /// organization details to the organizations list, and both the organizations list and
        /// location search go to root. On Root, or any unnamed index, it returns false so the
        /// caller can handle back itself.
        /// </summary>
        public override bool OnBack()
        {
            switch (Tab)
            {
                case Tabs.SelectedTag:
                    Dismiss(SelectedTag);
                    return true;
                case Tabs.SelectedCategory:
                    Dismiss(SelectedCategory);
                    return true;
                case Tabs.Organizations:
                    ShowRoot();
                    return true;
                case Tabs.SelectedOrganization:
                    Dismiss(SelectedOrganization);
                    return true;
                case Tabs.LocationSearch:
                    ShowRoot();
                    return true;
            }
            return false;
        }

        [ManualUpdate]
        public Command SeeOrganizationsCommand => new Command(() =>
        {
            Tab = Tabs.Organizations;
        });

        [ManualUpdate]
        public Command BrowseLocationOpportunitiesCommand => new Command(async () =>
        {
            // For in-person or hybrid meetings, a zip code and a radius must both be set.
            // Otherwise an alert is shown and the command stops before any lookup. Other meeting
            // types skip this check and the coordinate check below.
            switch (LocationFilters.OpportunityMeetingType)
            {
                case OpportunityMeetingType.InPerson:
                case OpportunityMeetingType.Hybrid:
                    if (!LocationFilters.ZipCode.HasValue())
                    {
                        App.Instance.DisplayAlert("Error", "Please enter a zip code.", "OK");
                        return;
                    }

                    if (!LocationFilters.SelectedDistanceFilter.HasValue)
                    {
                        App.Instance.DisplayAlert("Error", "Please choose a search radius.", "OK");
                        return;
                    }
                    break;
            }
            
            var filter = await LocationFilters.ToFilterAsync();

            switch (LocationFilters.OpportunityMeetingType)
            {
                case OpportunityMeetingType.InPerson:
                case OpportunityMeetingType.Hybrid:
                    // A filter built without latitude or longitude means the location lookup
                    // failed, so the search stops with an alert.
                    if (!filter.latitude.HasValue || !filter.longitude.HasValue)
                    {
                        App.Instance.DisplayAlert("Error", "Location could not be found.", "OK");
                        return;
                    }
                    break;
            }
            
            // The tab switches first. The results are then created from meeting type, zip and
            // radius (the default value if no radius was chosen). Filter edits are routed to the
            // results' OnFilterUpdate so later changes rerun the search. The first search runs
            // before both properties raise change notifications.
            Tab = Tabs.LocationSearch;

            LocationOpportunities = OpportunitySearchResultsViewModel.FromPlace(LocationFilters.OpportunityMeetingType, LocationFilters.ZipCode, LocationFilters.SelectedDistanceFilter.GetValueOrDefault());
            LocationFilters.ChangeAction = LocationOpportunities.OnFilterUpdate;
            LocationFilters.UpdateProperties();
            LocationOpportunities.CreateFilterViewModel();
            LocationOpportunities.Filters = filter;
            LocationOpportunities.OnFilterUpdate(filter);
            RaisePropertyChanged(nameof(LocationOpportunities));
            RaisePropertyChanged(nameof(LocationFilters));
        });
    }
}
