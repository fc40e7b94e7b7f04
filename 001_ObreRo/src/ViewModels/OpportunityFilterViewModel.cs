/*
 * Backs a side bar that edits opportunity search filters: dates, zip code and distance, meeting
 * type, duration, category tags and partner organizations. Refresh starts FetchAsync in the
 * background, which registers a back-button listener, fetches organizations and categories in
 * parallel and then runs Load with the initial filters on the UI thread. The fixed values passed
 * to the constructor pin parts of the filter, so Load, ResetCommand and ToFilterAsync each apply
 * them again over whatever the user picked. Apply and Reset close the panel and pass the result of
 * ToFilterAsync to ChangeAction, while Cancel only restores the initial filters. The static
 * helpers summarize any filter object without needing an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using RedCorners;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Organizations;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Categories;
using ObreRo.DataSources;
using ObreRo.Systems;
using RalviRix.Interfaces.Enums;
using RalviRix.Interfaces.Models;
using RalviRix.Mobile.Models.Questionnaires;

namespace ObreRo.ViewModels
{
    public class OpportunityFilterViewModel : BindableModel
    {
        public static OpportunitiesSearchFilters CreateDefaultSearchFilters()
        {
            return new OpportunitiesSearchFilters();
        }

        /// <summary>
        /// Returns true as soon as any field differs from its empty or default value; a null filter
        /// is never custom. Unlike FilterCount, a keyword alone is enough here.
        /// </summary>
        public static bool IsCustom(OpportunitiesSearchFilters filters)
        {
            if (filters is null)
            {
                return false;
            }
            else if (filters.CustomCategoryIds != null && filters.CustomCategoryIds.Any())
            {
                return true;
            }
            else if (filters.PartnerOrganizationIds != null && filters.PartnerOrganizationIds.Any())
            {
                return true;
            }
            else if (filters.StartDate.HasValue || filters.EndDate.HasValue || filters.latitude.HasValue || filters.longitude.HasValue || filters.distance.HasValue || filters.keyword.HasValue())
            {
                return true;
            }
            else if (filters.OpportunityType != OpportunitySearchType.All)
            {
                return true;
            }
            else if (filters.MeetingType != OpportunityMeetingType.AnyType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each category id and each partner organization id counts as one, while the date range,
        /// the location fields, the meeting type and the opportunity type count as at most one
        /// each. For example, two category ids, only a StartDate and a Virtual meeting type give 2
        /// + 1 + 1 = 4. The keyword is not counted, and a null filter gives 0.
        /// </summary>
        public static int FilterCount(OpportunitiesSearchFilters filters)
        {
            var count = 0;

            if (filters is null)
            {
                return count;
            }

            if (filters.CustomCategoryIds != null && filters.CustomCategoryIds.Any())
            {
                count += filters.CustomCategoryIds.Count();
            }

            if (filters.PartnerOrganizationIds != null && filters.PartnerOrganizationIds.Any())
            {
                count += filters.PartnerOrganizationIds.Count();
            }

            if (filters.StartDate.HasValue || filters.EndDate.HasValue)
            {
                count += 1;
            }
            if (filters.latitude.HasValue || filters.longitude.HasValue || filters.distance.HasValue)
            {
                count += 1;
            }
            if (filters.MeetingType != OpportunityMeetingType.AnyType)
            {
                count += 1;
            }
            if (filters.OpportunityType != OpportunitySearchType.All)
            {
                count += 1;
            }

            return count;
        }

        /// <summary>
        /// Called by ApplyCommand and ResetCommand with the filters built by ToFilterAsync.
        /// CancelCommand never calls it.
        /// </summary>
        public Action<OpportunitiesSearchFilters> ChangeAction;

        /// <summary>
        /// The fixed values below are set only by the parameterized constructor. Each one that has
        /// a value overrides the matching user choice in Load, ResetCommand and ToFilterAsync.
        /// </summary>
        readonly OpportunitiesSearchFilters initialFilters;
        readonly int? selectedCategoryId;
        readonly int? selectedTagId;
        readonly int? selectedOrganizationId;
        readonly double? selectedDistance;
        readonly string selectedZipCode;
        readonly OpportunityMeetingType? selectedMeetingType;

        /// <summary>
        /// Every fixed value stays null, so nothing is pinned, and the initial filters are null,
        /// which makes Load clear the form.
        /// </summary>
        public OpportunityFilterViewModel() { }

        public OpportunityFilterViewModel(OpportunitiesSearchFilters initialFilters, Action<OpportunitiesSearchFilters> changeAction, int? categoryId, int? tagId, int? organizationId, double? distance, string zipCode, OpportunityMeetingType? meetingType)
        {
            this.initialFilters = initialFilters;
            ChangeAction = changeAction;
            selectedCategoryId = categoryId;
            selectedTagId = tagId;
            selectedOrganizationId = organizationId;
            selectedDistance = distance;
            selectedZipCode = zipCode;
            selectedMeetingType = meetingType;
        }

        /// <summary>
        /// Filled by Load from the filters, by FindLocationCommand from the device location and by
        /// ToFilterAsync from a zip code lookup. FindZipCodeAsync reads them.
        /// </summary>
        double? latitude;
        double? longitude;

        public string AroundText
        {
            get
            {
                // The Virtual meeting type takes priority over any zip code. With no zip code the
                // generic label is used; otherwise "Around " is put before the zip code.
                if (OpportunityMeetingType == OpportunityMeetingType.Virtual)
                {
                    return "Virtual";
                }

                if (ZipCode.HasValue() == false)
                {
                    return "Opportunities";
                }

                return "Around " + ZipCode;
            }
        }

        public string Keyword { get; set; }

        /// <summary>
        /// Set only after both fetches succeed. FetchAsync does nothing once it is set, and until
        /// then the OpportunityMeetingTypeTitle setter ignores input unless IsFake is true.
        /// </summary>
        bool isPopulated;

        public bool IsFake { get; set; }

        public int SelectedIndex { get; set; }

        public enum Tabs
        {
            Home = 0,
            Question = 1,
        }

        /// <summary>
        /// Maps SelectedIndex to a tab, with 0 for Home and 1 for Question.
        /// </summary>
        public Tabs Tab
        {
            get => (Tabs)SelectedIndex;
            set
            {
                SelectedIndex = (int)value;
                UpdateProperties();
            }
        }

        public DateTime MinDate { get; } = DateTime.Now;

        public DateTime MaxDate { get; } = DateTime.Now.AddYears(1);

        /// <summary>
        /// When no start date is set, this shows today. Writing through this property stores a
        /// non-null date, which turns the date range on in ToFilterAsync.
        /// </summary>
        public DateTime StartDate
        {
            get => _startDateNullable ?? DateTime.Now.Date;
            set => SetStartDate(value);
        }

        DateTime? _startDateNullable;

        public DateTime? StartDateNullable
        {
            get => _startDateNullable;
            set => SetStartDate(value);
        }

        /// <summary>
        /// When no end date is set, this shows today plus 30 days. Like StartDate, a write stores
        /// the date, while reading the nullable property shows whether one was chosen.
        /// </summary>
        public DateTime EndDate
        {
            get => _endDateNullable ?? DateTime.Now.Date.AddDays(30);
            set => SetEndDate(value);
        }

        DateTime? _endDateNullable;

        public DateTime? EndDateNullable
        {
            get => _endDateNullable;
            set => SetEndDate(value);
        }

        string _zipCode;

        public string ZipCode
        {
            get => _zipCode;
            set => SetProperty(ref _zipCode, value);
        }

        [ManualUpdate]
        public List<string> MeetingTypeTitles => MeetingTypeTitlesMap.Values.ToList();

        /// <summary>
        /// Maps each display title to a distance in miles. "Any" maps to null, so a null distance
        /// selects that title.
        /// </summary>
        readonly Dictionary<string, int?> DistanceFilters = new Dictionary<string, int?>
        {
            { "Any", null },
            { "5 Miles", 5 },
            { "10 Miles", 10 },
            { "20 Miles", 20 },
            { "30 Miles", 30 },
            { "40 Miles", 40 },
            { "50 Miles", 50 },
        };

        /// <summary>
        /// Used in both directions: the getter of OpportunityMeetingTypeTitle looks up the title
        /// for the current type, and its setter searches for the type that has a given title.
        /// </summary>
        readonly Dictionary<OpportunityMeetingType, string> MeetingTypeTitlesMap = new Dictionary<OpportunityMeetingType, string>
        {
            { OpportunityMeetingType.AnyType, "Any" },
            { OpportunityMeetingType.InPerson, "Physical" },
            { OpportunityMeetingType.Virtual, "Virtual" },
        };

        OpportunityMeetingType _opportunityMeetingType;

        public OpportunityMeetingType OpportunityMeetingType
        {
            get => _opportunityMeetingType;
            // Once a fixed meeting type was given, every write is ignored. This includes the
            // InPerson writes in Load and ToFilterAsync, and ToFilterAsync then sends the fixed
            // type.
            set
            {
                if (selectedMeetingType.HasValue)
                {
                    return;
                }

                if (_opportunityMeetingType == value)
                {
                    return;
                }

                _opportunityMeetingType = value;
                UpdateProperties();
            }
        }

        /// <summary>
        /// Stays null until a title found in DistanceFilters is set.
        /// </summary>
        string _selectedDistanceFilterTitle;

        public string OpportunityMeetingTypeTitle
        {
            get => MeetingTypeTitlesMap[OpportunityMeetingType];
            // A title that is not in the map is ignored and the current type stays. Input is also
            // ignored before the fetch has finished, unless IsFake is true.
            set
            {
                if (!isPopulated && !IsFake)
                {
                    return;
                }

                foreach (var pair in MeetingTypeTitlesMap)
                {
                    if (value == pair.Value)
                    {
                        OpportunityMeetingType = pair.Key;
                        return;
                    }
                }
            }
        }

        public bool ShowOrganizations => !selectedOrganizationId.HasValue;

        public bool ShowLocationOptions => !selectedMeetingType.HasValue;

        /// <summary>
        /// Hidden when the meeting type is fixed or when the chosen type is Virtual.
        /// </summary>
        public bool ShowPhysicalOptions => ShowLocationOptions && OpportunityMeetingType != OpportunityMeetingType.Virtual;

        [ManualUpdate]
        public List<string> DistanceFilterItems => DistanceFilters.Keys.ToList();

        public string SelectedDistanceFilterTitle
        {
            get => _selectedDistanceFilterTitle;
            set
            {
                // Only titles that are keys of DistanceFilters are accepted. A null, empty or
                // unknown title is only logged, and the previous title stays.
                if (value.HasValue() && DistanceFilters.ContainsKey(value))
                {
                    SetProperty(ref _selectedDistanceFilterTitle, value);
                    RaisePropertyChanged(nameof(SelectedDistanceFilter));
                    RaisePropertyChanged(nameof(VisibleSelectedDistanceFilterTitle));
                }
                else
                {
                    Console.WriteLine("Using Keys.First");
                }
            }
        }

        public string VisibleSelectedDistanceFilterTitle => SelectedDistanceFilterTitle;

        public int? SelectedDistanceFilter
        {
            // No title chosen yet gives no distance.
            get => DistanceFilters.TryGetValue(SelectedDistanceFilterTitle ?? "", out var result) ? result : null;
            // Picks the first title whose distance equals the value. For example, 20 selects "20
            // Miles" and null selects "Any". A value with no title, such as 15, leaves the title
            // unchanged.
            set
            {
                var matches = DistanceFilters.Where(x => x.Value == value).ToList();
                if (matches.Count > 0)
                {
                    if (matches[0].Key == SelectedDistanceFilterTitle)
                    {
                        // already set
                        return;
                    }
                    SelectedDistanceFilterTitle = matches[0].Key;
                }
            }
        }

        /// <summary>
        /// Both StartDate and StartDateNullable write through here, so a change to either one
        /// refreshes the bound properties.
        /// </summary>
        public void SetStartDate(DateTime? date)
        {
            _startDateNullable = date;
            UpdateProperties();
        }

        public void SetEndDate(DateTime? date)
        {
            _endDateNullable = date;
            UpdateProperties();
        }

        /// <summary>
        /// The items are filled by FetchOrganizationsAsync. Each item's Tag is an
        /// OrganizationViewModel, and Load and ToFilterAsync cast it back to read the organization
        /// id.
        /// </summary>
        public QuestionSelectiveViewModel PartnerOrganization { get; private set; } = new QuestionSelectiveViewModel(new QuestionDTO { Name = "Partner Organization", QuestionType = QuestionType.MultiSelect }, -1);

        /// <summary>
        /// ConvertDurationToOpportunityType turns each option title into a value by removing its
        /// spaces and hyphens, so "One-Time Opportunity" becomes "OneTimeOpportunity".
        /// </summary>
        public QuestionSelectiveViewModel Duration { get; private set; } = new QuestionSelectiveViewModel(new QuestionDTO { Name = "Opportunity Type", QuestionType = QuestionType.MultipleChoice, Value = "All",
            Options = new List<string> { "All", "One-Time Opportunity", "Ongoing Opportunity", "Long-Term Position" } }, -1);

        /// <summary>
        /// Holds one entry per fetched category. Each entry's question items carry a CategoryTagDTO
        /// in their Tag.
        /// </summary>
        public ObservableCollection<FilterCategoryViewModel> Categories { get; private set; } = new ObservableCollection<FilterCategoryViewModel>();

        QuestionSelectiveViewModel _selectedQuestion;

        public QuestionSelectiveViewModel SelectedQuestion
        {
            get => _selectedQuestion;
            set
            {
                _selectedQuestion = value;
                UpdateProperties();
            }
        }

        /// <summary>
        /// While the side bar is open, the press goes to OnBack, which always reports it as
        /// handled. Once the side bar is closed, the listener removes itself and returns false, so
        /// later presses are not taken.
        /// </summary>
        bool BackButtonListener()
        {
            var result = false;

            if (IsSideBarOpen)
            {
                result = OnBack();
            }

            if (!IsSideBarOpen)
            {
                App.Instance.ViewModel.BackButtonListeners.Remove(BackButtonListener);
            }

            return result;
        }

        async Task FetchAsync()
        {
            // Stays active until one fetch succeeds, so a failed attempt is tried again on the
            // next Refresh.
            if (isPopulated)
            {
                return;
            }

            try
            {
                // When the app view model or its listener list is null, the whole condition is
                // false and nothing is added. The Contains check stops the listener from being
                // registered twice.
                if (!App.Instance.ViewModel?.BackButtonListeners?.Contains(BackButtonListener) ?? false)
                {
                    App.Instance.ViewModel?.BackButtonListeners?.Add(BackButtonListener);
                }

                Status = RedCorners.Models.TaskStatuses.Busy;

                // If either fetch throws, isPopulated stays false and the exception is swallowed
                // below.
                await Task.WhenAll(FetchOrganizationsAsync(), FetchCategoriesAsync());

                isPopulated = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even after a failure, so the form still shows the initial filters. Both
                // fetches hand their item fills to RunOnUI before WhenAll completes, so this Load
                // is handed over after them.
                App.Instance.RunOnUI(() => Load(initialFilters));
                Status = RedCorners.Models.TaskStatuses.Done;
                UpdateProperties();
            }
        }

        async Task FetchOrganizationsAsync()
        {
            // A null result keeps the current items. New items start unchecked, and Load later
            // checks the ones that apply.
            var results = await OrganizationsDataSource.Instance.GetAsync(true);
            if (results is null)
            {
                return;
            }

            App.Instance.RunOnUI(() =>
            {
                PartnerOrganization.Items.Clear();

                foreach (var result in results)
                {
                    PartnerOrganization.Items.Add(new QuestionSelectiveItemViewModel(new OrganizationViewModel(result), PartnerOrganization)
                    {
                        IsChecked = false
                    });
                }

                PartnerOrganization.UpdateUI();
            });
        }

        async Task FetchCategoriesAsync()
        {
            var results = await CategoriesDataSource.Instance.GetAsync(true);
            if (results is null)
            {
                return;
            }

            App.Instance.RunOnUI(() =>
            {
                // Cleared before filling, like the organizations, so a repeated fetch adds no
                // duplicates.
                Categories.Clear();

                foreach (var result in results)
                {
                    Categories.Add(new FilterCategoryViewModel(this, result));
                }
            });
        }

        [ManualUpdate]
        public Command CancelCommand => new Command(() =>
        {
            Load(initialFilters);
            OnBack();
        });

        [ManualUpdate]
        public Command ResetCommand => new Command(async () =>
        {
            var filters = CreateDefaultSearchFilters();

            if (selectedTagId.HasValue)
            {
                filters.CustomCategoryIds = new[] { selectedTagId.Value };
            }
            else if (selectedCategoryId.HasValue)
            {
                filters.CustomCategoryIds = new[] { selectedCategoryId.Value };
            }

            if (selectedOrganizationId.HasValue)
            {
                filters.PartnerOrganizationIds = new[] { selectedOrganizationId.Value };
            }

            if (selectedMeetingType.HasValue)
            {
                filters.MeetingType = selectedMeetingType.Value;
            }

            // Makes sure the Duration items show only "All" as checked whenever the default type
            // is not All or the "All" item is unchecked.
            if (filters.OpportunityType != OpportunitySearchType.All || Duration.Items.Any(x => x.Title == "All" && x.IsChecked == false))
            {
                filters.OpportunityType = OpportunitySearchType.All;
                Duration.Items.ForEach(x => x.IsChecked = ConvertDurationToOpportunityType(x) == OpportunitySearchType.All);
            }

            Load(filters);
            OnBack();
            // Copying the delegate into a local means the null check and the call after the await
            // use the same delegate.
            var changeAction = ChangeAction;
            if (changeAction != null)
            {
                var finalFilters = await ToFilterAsync();
                changeAction(finalFilters);
            }
        });

        [ManualUpdate]
        public Command ApplyCommand => new Command(async () =>
        {
            OnBack();
            var changeAction = ChangeAction;
            if (changeAction != null)
            {
                var finalFilters = await ToFilterAsync();
                changeAction(finalFilters);
            }
        });

        public Command ShowDurationCommand => new Command(() => ShowQuestion(Duration));

        /// <summary>
        /// Builds filters from the current form and may also change latitude, longitude, ZipCode
        /// and the meeting type. A pinned tag, or else a pinned category, is combined with every
        /// checked tag without duplicates. For example, pinned category 7 with checked tags 7 and
        /// 12 gives [7, 12]. Empty id lists become null.
        /// </summary>
        public async Task<OpportunitiesSearchFilters> ToFilterAsync()
        {
            var categories = selectedTagId.HasValue
                ? new[] { selectedTagId.Value }
                : selectedCategoryId.HasValue
                    ? new[] { selectedCategoryId.Value }
                    : new int[] { };

            categories = new HashSet<int>(categories.Union(Categories.SelectMany(x => x.Question.SelectedItems).Select(x => x.Tag as CategoryTagDTO).Select(x => x.TagId))).ToArray();
            if (!categories.Any())
            {
                categories = null;
            }

            // A pinned organization replaces the checked partner list entirely instead of being
            // added to it.
            var orgs = !selectedOrganizationId.HasValue
                ? PartnerOrganization.SelectedItems.Select(x => x.Tag as OrganizationViewModel).Select(x => x.Model.OrganizationId).ToArray()
                : new[] { selectedOrganizationId.Value };

            if (!orgs.Any())
            {
                orgs = null;
            }

            // Either date on its own is enough to switch the range from ANY to RANGE.
            var daterange = OpportunityDateRange.ANY;
            if (StartDateNullable != null || EndDateNullable != null)
            {
                daterange = OpportunityDateRange.RANGE;
            }

            if (ZipCode.HasValue())
            {
                // Every call looks the zip code up again, even if it has not changed, and replaces
                // the stored coordinates with the result.
                var newLocation = await LocationSystem.Instance.GetLocationForZipCodeAsync(ZipCode);

                if (newLocation != null)
                {
                    latitude = newLocation.Value.Latitude;
                    longitude = newLocation.Value.Longitude;
                }
                else
                {
                    App.Instance.DisplayAlert("Error", "Could not find a location for zip code: " + ZipCode, "OK");
                    // On a failed lookup the zip code reverts to the fixed one, and the earlier
                    // latitude and longitude are dropped so no other location is sent.
                    ZipCode = selectedZipCode;
                    latitude = null;
                    longitude = null;
                }
            }

            // A fixed zip code means an in-person search, unless a fixed meeting type blocks the
            // write.
            if (selectedZipCode.HasValue())
            {
                OpportunityMeetingType = OpportunityMeetingType.InPerson;
            }

            return new OpportunitiesSearchFilters
            {
                daterange = daterange,
                CustomCategoryIds = categories,
                PartnerOrganizationIds = orgs,
                StartDate = StartDateNullable,
                EndDate = EndDateNullable,
                latitude = latitude,
                longitude = longitude,
                distance = SelectedDistanceFilter < 0 ? null : SelectedDistanceFilter,
                keyword = Keyword,
                MeetingType = selectedMeetingType ?? OpportunityMeetingType,
                OpportunityType = ConvertDurationToOpportunityType(Duration.SelectedItem)
            };
        }

        /// <summary>
        /// Writes the given filters into the form, with null clearing it. Category checks are
        /// cleared first and the pinned values are applied last, so they win over the filters.
        /// </summary>
        private void Load(OpportunitiesSearchFilters filters)
        {
            foreach (var category in Categories)
            {
                foreach (var item in category.Question.Items)
                {
                    item.IsChecked = false;
                }
                // Categories are redrawn here only when there are no category ids; otherwise the
                // loop further down redraws them after re-checking.
                if(filters?.CustomCategoryIds == null)
                    category.Question.UpdateUI();
            }

            Keyword = filters?.keyword;
            StartDateNullable = filters?.StartDate;
            EndDateNullable = filters?.EndDate;
            latitude = filters?.latitude;
            longitude = filters?.longitude;
            // A null distance selects "Any", and a distance with no title leaves the current
            // title.
            SelectedDistanceFilter = filters?.distance;

            // The meeting type from the filters is applied only when selectedZipCode passes IsNW.
            if (filters?.MeetingType != null && selectedZipCode.IsNW())
            {
                OpportunityMeetingType = filters.MeetingType;
            }

            if (filters?.OpportunityType != null)
            {
                Duration.Items.ForEach(x => x.IsChecked = ConvertDurationToOpportunityType(x) == filters.OpportunityType);
            }

            // Without a fixed zip code, the zip code is cleared and looked up from the stored
            // coordinates in the background and without alerts; with no coordinates it stays
            // empty.
            if (selectedZipCode.HasValue() == false)
            {
                ZipCode = null;
                Task.Run(() => FindZipCodeAsync(true));
            }

            // This first pass checks only the pinned organization. With no PartnerOrganizationIds
            // in the filters, that is the final state.
            foreach (var partner in PartnerOrganization.Items)
            {
                var org = (OrganizationViewModel)partner.Tag;
                partner.IsChecked = org.Model.OrganizationId == selectedOrganizationId;
            }

            if (filters?.CustomCategoryIds != null)
            {
                foreach (var category in Categories)
                {
                    foreach (var tag in category.Question.Items)
                    {
                        var categoryTag = (CategoryTagDTO)tag.Tag;
                        tag.IsChecked = filters.CustomCategoryIds.Contains(categoryTag.TagId);
                    }

                    // The category that matches the pinned category id is disabled so it cannot be
                    // edited. This only runs when the filters carry category ids.
                    category.IsEnabled = category.Category.CategoryId != selectedCategoryId;
                    category.Question.UpdateUI();
                }
            }

            if (filters?.PartnerOrganizationIds != null)
            {
                foreach (var partner in PartnerOrganization.Items)
                {
                    var org = (OrganizationViewModel)partner.Tag;
                    partner.IsChecked = filters.PartnerOrganizationIds.Contains(org.Model.OrganizationId);

                    // The pinned organization stays checked even when the filter's list leaves it
                    // out.
                    if (org.Model.OrganizationId == selectedOrganizationId)
                    {
                        partner.IsChecked = true;
                    }
                }
            }

            PartnerOrganization.UpdateUI();

            // A fixed zip code restores the zip code, the fixed distance and the in-person meeting
            // type over anything loaded above.
            if (selectedZipCode.HasValue())
            {
                ZipCode = selectedZipCode;
                SelectedDistanceFilter = (int)selectedDistance;
                OpportunityMeetingType = OpportunityMeetingType.InPerson;
            }
        }

        /// <summary>
        /// Goes back in two levels: a question page returns to Home, and otherwise the side bar is
        /// hidden. The press is always reported as handled.
        /// </summary>
        public override bool OnBack()
        {
            if (Tab == Tabs.Question)
            {
                Tab = Tabs.Home;
            }
            else
            {
                HideSideBarCommand.Execute(null);
            }
            return true;
        }

        /// <summary>
        /// Runs FetchAsync on the thread pool. It does nothing once the data has been populated.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Task.Run(FetchAsync);
        }

        [ManualUpdate]
        public Command ShowPartnerOrganizationCommand => new Command(() => ShowQuestion(PartnerOrganization));

        /// <summary>
        /// Sets the question before switching tabs, so the Question tab shows the new model.
        /// </summary>
        public void ShowQuestion(QuestionSelectiveViewModel model)
        {
            SelectedQuestion = model;
            Tab = Tabs.Question;
        }

        [ManualUpdate]
        public Command FindLocationCommand => new Command(async () =>
        {
            var result = await LocationSystem.Instance.GetLocationAsync();
            if (result != null)
            {
                latitude = result.Value.Latitude;
                longitude = result.Value.Longitude;
            }

            await FindZipCodeAsync(false);
        });

        /// <summary>
        /// When silent is true, both error alerts are skipped. An empty lookup result keeps the
        /// current zip code. AroundText is refreshed unless the method returned early because there
        /// were no coordinates.
        /// </summary>
        async Task FindZipCodeAsync(bool silent)
        {
            Console.WriteLine("Finding Zip Code...");

            if (latitude.HasValue == false || longitude.HasValue == false)
            {
                if (!silent)
                {
                    App.Instance.DisplayAlert("Error", "Could not find your location.", "OK");
                }
                Console.WriteLine("Finding Zip Code Failed: No Location.");
                return;
            }

            Console.WriteLine($"Finding Zip Code For {latitude}, {longitude}...");

            var result = await LocationSystem.Instance.GetZipCodeAsync(latitude.Value, longitude.Value);
            if (result.HasValue())
            {
                ZipCode = result;
            }
            else if (!silent)
            {
                App.Instance.DisplayAlert("Error", "Could not find your zip code from your GPS location.", "OK");
            }

            RaisePropertyChanged(nameof(AroundText));
        }

        /// <summary>
        /// Removes spaces and hyphens from the item title and parses the result as an enum name.
        /// Any title that does not parse gives All.
        /// </summary>
        OpportunitySearchType ConvertDurationToOpportunityType(QuestionSelectiveItemViewModel duration)
        {
            if (Enum.TryParse(duration.Title.Replace(" ", "").Replace("-", ""), out OpportunitySearchType result))
            {
                return result;
            }

            return OpportunitySearchType.All;
        }
    }
}
