/*
 * Turns one opportunity record, either a full detail DTO or a search result, into display
 * properties such as dates, frequency text, location, photos, contact details, requirement lists
 * and tags, and exposes the commands its pages bind to. Every path runs through the Model setter
 * into LoadModel. The DTO constructor reaches it directly. The id-only constructor reaches it only
 * after Refresh, whose FetchAsync loads the opportunity, profile and optional stories in parallel
 * and assigns Model on the UI thread. For detail records LoadModel also creates a registrations
 * view model, and that model's finished-loading event recomputes the registration flags and
 * CanRegister on the UI thread. OnStart subscribes to the client's login event so that a login
 * triggers Refresh, and OnStop removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using ObreRo.DataSources;
using ObreRo.Interfaces;
using ObreRo.Systems;
using ObreRo.Views;
using RedCorners;
using RedCorners.Forms;
using RedCorners.Models;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Organizations;
using RalviRix.Mobile.Models.Stories;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace ObreRo.ViewModels
{
    public class OpportunityViewModel : BindableModel
    {
        OpportunityTagViewModel[] opportunityTags;
        int _selectedPhotoIndex;
        UserProfileDTO _userProfile;
        OpportunityDTOBase _model;
        /// <summary>
        /// Set only by the constructors, so the parameterless constructor leaves it 0; FetchAsync
        /// uses it as the opportunity to request.
        /// </summary>
        readonly int id;
        /// <summary>
        /// Ids whose tags GetOpportunityTagViewModels sorts to the end of the tag list.
        /// </summary>
        readonly int[] _customCategoryIds;
        /// <summary>
        /// Cap on how many tags are shown: 3 by default, lifted to int.MaxValue by the id-only
        /// constructor that DetailsCommand uses for the full page.
        /// </summary>
        int _maxTags = 3;

        /// <summary>
        /// Passed on to the details view model by DetailsCommand and overwritten with the profile's
        /// user id before posting a story.
        /// </summary>
        public int? UserId { get; set; }

        public int OpportunityId => id;

        /// <summary>
        /// Raises a change only when a different array reference is assigned, so rebuilding tags in
        /// LoadModel always notifies.
        /// </summary>
        public OpportunityTagViewModel[] OpportunityTags
        {
            get => opportunityTags;
            set
            {
                if (opportunityTags != value)
                {
                    opportunityTags = value;
                    RaisePropertyChanged(nameof(OpportunityTags));
                }
            }
        }

        public string CoverUrl { get; set; }
        public bool IsRange { get; set; }
        public DateTime Date { get; set; }
        public DateTime DateEnd { get; set; }
        public string Place { get; set; }
        public string Address { get; set; }
        public string LongDateText => Date.ToString("ddd, MMM d, yyyy");
        public string TimePeriodText { get; set; }
        public string DatePeriodText { get; set; }
        public string DatePeriodLongText { get; set; }
        public string FrequencyText { get; set; }
        public string TimeZoneAbbr { get; set; }
        public bool ShowDates { get; set; }
        public ProjectType Type { get; set; }

        /// <summary>
        /// The returned strings convert implicitly to image sources, so each name must match an
        /// image resource. Trip and Fixed share one icon, and any other type yields an empty
        /// source. This reads Model.Type rather than Type, so Model must be set before a binding
        /// asks for it.
        /// </summary>
        public ImageSource FrequencyIcon
        {
            get
            {
                switch (Model.Type)
                {
                    case ProjectType.Trip:
                    case ProjectType.Fixed:
                        return "fixed";
                    case ProjectType.OpenEnrollment:
                        return "openenrollment";
                    case ProjectType.Repeating:
                        return "repeating";
                    case ProjectType.LongTerm:
                        return "longterm";
                    default:
                        return "";
                }
            }
        }

        public string About { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string ContactPhone { get; set; }
        public string WebsiteUrl { get; set; }
        public string Email { get; set; }
        public bool HasLocation { get; set; }
        public bool HasDate { get; set; }
        public bool IsRegistered { get; set; }
        public bool IsApproved { get; set; }
        public string ExternalRegistrationUrl { get; set; }
        public OpportunityRegistrationsViewModel MyRegistrations { get; set; }
        public OpportunityCheckinViewModel CheckInViewModel { get; set; }

        /// <summary>
        /// SetProperty raises the change notification only when the index actually changes.
        /// </summary>
        public int SelectedPhotoIndex
        {
            get => _selectedPhotoIndex;
            set => SetProperty(ref _selectedPhotoIndex, value, nameof(SelectedPhotoIndex));
        }

        /// <summary>
        /// The getter returns null when the index is past the end, for example index 3 with three
        /// photos. The setter maps a photo that is not in the list, where IndexOf gives -1, to
        /// index 0.
        /// </summary>
        public OpportunityPhotoDTO SelectedPhoto
        {
            get
            {
                if (Photos == null || Photos.Count <= SelectedPhotoIndex)
                    return null;
                return Photos[SelectedPhotoIndex];
            }
            set => SelectedPhotoIndex = Math.Max(0, Photos.IndexOf(value));
        }

        public int PhotosCount => Photos.Count;

        /// <summary>
        /// After LoadModel, Photos always holds at least the placeholder, so dots appear only when
        /// two or more real photos exist.
        /// </summary>
        public bool HasDots => PhotosCount > 1;

        public bool CanRegister { get; set; }
        public string RegistrationClosedReason { get; set; }

        /// <summary>
        /// The box is considered only once loading has finished and either nobody is logged in or
        /// the user's registrations have finished loading. Because &amp;&amp; binds tighter than
        /// ||, it then shows when registration is possible, or when there is a closed reason and
        /// not every family registration is active. For example, CanRegister false with a closed
        /// reason and one cancelled entry still shows the box.
        /// </summary>
        public bool HasRegistrationStickyBox
        {
            get
            {
                if (IsFinished && (!App.Instance.IsLoggedIn || (MyRegistrations?.IsFinished ?? false)))
                    return CanRegister || RegistrationClosedReason.HasValue() && !EveryoneInFamilyHasRegistred;
                return false;
            }
        }

        public bool HasRequirements { get; set; }
        public bool IsRepeating { get; set; }
        public string UpcomingText { get; set; }
        public string VirtualInstructions { get; set; }
        public string VirtualLink { get; set; }
        public bool Virtual { get; set; }
        public bool IsFeaturedPartner { get; set; }
        public bool IsPostponed { get; set; }
        public bool HasContactBox { get; set; }
        public string PostponedMessage { get; set; }
        public bool AllowDiscussions { get; set; }

        /// <summary>
        /// Both flags live on the discussion view model, which FetchAsync fills. Users who cannot
        /// manage the discussion see the card only after their own registration is approved.
        /// </summary>
        public bool IsDiscussionCardVisible =>
            OpportunityDiscussionViewModel.AllowDiscussions && (OpportunityDiscussionViewModel.CanManage || IsApproved);

        /// <summary>
        /// Every assignment reloads the whole view model, even with the same reference. LoadModel
        /// raises the change notifications at its end through UpdateProperties.
        /// </summary>
        public OpportunityDTOBase Model
        {
            get => _model;
            set => LoadModel(value);
        }

        public bool HasMoreOpportunityStories { get; set; }

        /// <summary>
        /// Read live from the app on each access, not cached.
        /// </summary>
        public bool IsLoggedIn => App.Instance.IsLoggedIn;

        public bool? AllowedContentPosting => App.Instance.AllowedContentPosting;

        public Command RefreshParentCommand { get; set; }

        public string Title { get; set; } = "Undefined Opportunity";

        public List<OpportunityPhotoDTO> Photos { get; set; } = new List<OpportunityPhotoDTO>();

        public string DateTimePeriodText { get; set; } = "Nil, Mar 0, 0000  0:00 AM - 0:00 PM";

        public OrderedTextViewModelList PreparationList { get; set; } = new OrderedTextViewModelList("Preparation");
        public OrderedTextViewModelList PrerequisiteList { get; set; } = new OrderedTextViewModelList("Prerequisites");
        public OrderedTextViewModelList ResponsibilitiesList { get; set; } = new OrderedTextViewModelList("Responsibilities");
        public OrderedTextViewModelList RestrictionsList { get; set; } = new OrderedTextViewModelList("Restrictions");

        public ObservableCollection<OpportunityMeetingViewModel> Meetings { get; set; } = new ObservableCollection<OpportunityMeetingViewModel>();

        public OpportunityDiscussionViewModel OpportunityDiscussionViewModel { get; set; } = new OpportunityDiscussionViewModel();

        /// <summary>
        /// Evaluated once when the view model is created, from the configured tab set.
        /// </summary>
        public bool AreStoriesEnabled { get; set; } = AppConfig.EnabledTabs.Contains(AppTab.Stories);

        public List<StoryViewModel> OpportunityStories { get; set; } = new List<StoryViewModel>();

        public OpportunityViewModel()
        {
        }

        /// <summary>
        /// Creates an empty shell that only knows its id, so Refresh must be called to fetch and
        /// load the full details. Tags are uncapped here.
        /// </summary>
        public OpportunityViewModel(int id)
        {
            this.id = id;
            OpportunityDiscussionViewModel.OpportunityId = id;
            _maxTags = int.MaxValue;
        }

        /// <summary>
        /// _userProfile and _customCategoryIds must be assigned before Model, because LoadModel
        /// reads both to build the tag list.
        /// </summary>
        public OpportunityViewModel(OpportunityDTOBase dto, UserProfileDTO userProfile, int[] customCategoryIds = null)
        {
            id = dto.OpportunityId;
            OpportunityDiscussionViewModel.OpportunityId = dto.OpportunityId;
            OpportunityDiscussionViewModel.OpportunityName = dto.Name;
            _userProfile = userProfile;
            _customCategoryIds = customCategoryIds;
            Model = dto;
        }

        /// <summary>
        /// Paired with OnStop so that the app-wide client event does not keep a stopped view model
        /// alive or refreshing.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            App.Instance.Client.OnLoggedIn += Client_OnLoggedIn;
        }

        public override void OnStop()
        {
            App.Instance.Client.OnLoggedIn -= Client_OnLoggedIn;
            base.OnStop();
        }

        /// <summary>
        /// A login changes which registrations and permissions apply, so the opportunity is fetched
        /// again.
        /// </summary>
        void Client_OnLoggedIn(object sender, EventArgs e)
        {
            Refresh();
        }

        void LoadModel(OpportunityDTOBase model)
        {
            _model = model;
            IsPostponed = model.IsPostponed;
            Virtual = model.Virtual;
            // Reset first so a reload does not keep the flag from an earlier model. It is set
            // again only when the locally cached organization list marks this organization as
            // featured.
            IsFeaturedPartner = false;

            List<OrganizationDTO> organizations = OrganizationsDataSource.Instance.GetLocal();
            if (organizations != null)
            {
                var organization = organizations.FirstOrDefault(x => x.OrganizationId == model.OrganizationId);
                if (organization != null && organization.IsFeaturedPartner)
                    IsFeaturedPartner = true;
            }

            Title = model.Name;
            // Missing start or end dates become default DateTime values, so HasDate below is the
            // real signal for whether a date exists.
            Date = model.GetLocalStartDate().GetValueOrDefault();
            DateEnd = model.GetLocalEndDate().GetValueOrDefault();
            TimeZoneAbbr = model.GetTimeZoneAbbreviation();
            DateTimePeriodText = model.GetLocalStartDate().GetLongDisplayDate(model.GetLocalEndDate());
            DatePeriodText = model.GetLocalStartDate().GetDisplayDateRange(model.GetLocalEndDate());
            DatePeriodLongText = model.GetLocalStartDate().GetLongDisplayDateRange(model.GetLocalEndDate());
            TimePeriodText = model.GetLocalStartDate().GetDisplayTimeRange(model.GetLocalEndDate());
            HasDate = model.GetLocalStartDate().HasValue || model.GetLocalEndDate().HasValue;
            IsRepeating = model.Type == ProjectType.Repeating;
            Type = model.Type;
            // Dates are hidden only for long-term opportunities that have neither a start nor an
            // end date.
            ShowDates = Type != ProjectType.LongTerm || model.StartDate.HasValue || model.EndDate.HasValue;

            // Open enrollment never shows a date, whatever the model carries.
            if (model.Type == ProjectType.OpenEnrollment)
            {
                HasDate = false;
                FrequencyText = "Open Enrollment";
            }
            else if (model.Type == ProjectType.Repeating)
            {
                // The first schedule's description is shown with a count of the rest. For example,
                // three schedules give the first description plus " | +2 More Schedules", and two
                // schedules give the singular " | +1 More Schedule".
                var schedules = model.Schedules?.ToList() ?? new List<OpportunityScheduleDTO>();
                if (schedules.Count > 0)
                {
                    FrequencyText = schedules[0].ShortDescription;
                    if (schedules.Count > 1)
                    {
                        int more = schedules.Count - 1;
                        if (more == 1)
                            FrequencyText += string.Format(" | +{0} More Schedule", more);
                        else
                            FrequencyText += string.Format(" | +{0} More Schedules", more);
                    }
                }

                HasDate = false;
                // The displayed span runs from the earliest schedule start to the latest schedule
                // end. .DateTime keeps each offset's clock time without converting it.
                DateTimeOffset? start = schedules.Min(x => x.StartDate);
                DateTimeOffset? end = schedules.Max(x => x.EndDate);
                Date = start.GetValueOrDefault().DateTime;
                DateEnd = end.GetValueOrDefault().DateTime;
                HasDate = start.HasValue || end.HasValue;
            }
            else if (model.Type == ProjectType.LongTerm)
            {
                FrequencyText = "Long-Term";
            }
            else
            {
                FrequencyText = "Once";
            }

            // Compares calendar days only, so a start and end on the same day is not a range,
            // whatever the hours.
            IsRange = DateEnd.Date > Date.Date;

            // Virtual opportunities never get a map location. A physical one needs both
            // coordinates present and nonzero, so an address geocoded to 0,0 counts as having no
            // location.
            if (model.Address != null && !Virtual)
            {
                Place = model.Address.Name;
                Latitude = model.Address.Latitude.GetValueOrDefault();
                Longitude = model.Address.Longitude.GetValueOrDefault();
                HasLocation = model.Address.Latitude.HasValue && model.Address.Longitude.HasValue && Latitude != 0d && Longitude != 0d;
            }
            else
            {
                HasLocation = false;
            }

            // When there is no address name, including every virtual case, the organization name
            // is shown as the place.
            if (!Place.HasValue())
                Place = model.OrganizationName;

            // Only full detail records carry contact details, photos, requirement lists, meetings
            // and registration data.
            if (model is OpportunityDTO details)
            {
                PostponedMessage = details.PostponedMessage;
                VirtualInstructions = details.VirtualInstructions;
                VirtualLink = details.VirtualLink;
                ExternalRegistrationUrl = details.ExternalRegistrationUrl;
                About = details.Description;
                ContactPhone = details.ContactPhone;
                WebsiteUrl = details.WebsiteUrl;
                Email = details.ContactEmail;
                HasContactBox = ContactPhone.HasValue() || WebsiteUrl.HasValue() || Email.HasValue();
                // Replaces any earlier photo list and moves the carousel back to the first photo.
                Photos = details.Photos.ToList();
                SelectedPhotoIndex = 0;
                PreparationList.AddRange(details.PreparationList);
                PrerequisiteList.AddRange(details.PrerequisiteList);
                ResponsibilitiesList.AddRange(details.ResponsibilitiesList);
                RestrictionsList.AddRange(details.RestrictionsList);
                // Requirements are shown when at least one of the four lists has an entry.
                HasRequirements = details.PreparationList.Any() || details.PrerequisiteList.Any() || details.ResponsibilitiesList.Any() || details.RestrictionsList.Any();

                // The handler is attached before Refresh so that a fast completion is not missed.
                // UpdateCanRegister runs right away, so a logged-in user sees CanRegister false
                // until the registrations arrive.
                MyRegistrations = new OpportunityRegistrationsViewModel(this);
                MyRegistrations.OnFinishedLoading += MyRegistrations_OnFinishedLoading;
                MyRegistrations.Refresh();
                UpdateCanRegister();
                RegistrationClosedReason = details.RegistrationClosedReason;

                // Meetings are replaced only when the detail record has them; otherwise the
                // existing collection stays.
                if (details.Meetings != null)
                    Meetings = new ObservableCollection<OpportunityMeetingViewModel>(details.Meetings.Select(x => new OpportunityMeetingViewModel(details, x)));
            }
            else if (model is OpportunitySearchResultDTO searchResult)
            {
                // Search results carry the user's status directly. Pending and Approved both count
                // as registered, but only Approved counts as approved.
                IsRegistered = IsRegisteredStatus(searchResult.RegistrationStatus);
                IsApproved = searchResult.RegistrationStatus == RegistrationStatus.Approved;

                // The search thumbnail becomes the only photo entry.
                if (searchResult.PictureThumbUrl.HasValue())
                    Photos.Add(new OpportunityPhotoDTO { FileUrl = searchResult.PictureThumbUrl?.Replace("https://localhost:7111/", "http://203.0.113.10:3001/") });

                if (searchResult.RegisterdForUpcomingTimeSlots != null)
                {
                    // The first upcoming slot is the one shown, so the count excludes it. Three
                    // slots give "+2 Upcoming", and a single slot gives no text.
                    int upcoming = searchResult.RegisterdForUpcomingTimeSlots.Count() - 1;
                    if (upcoming > 0)
                        UpcomingText = string.Format("+{0} Upcoming", upcoming);

                    // For repeating opportunities the card shows the user's next registered slot
                    // as a single date with its time span, instead of the schedule range.
                    if (model.Type == ProjectType.Repeating && searchResult.RegisterdForUpcomingTimeSlots.Any())
                    {
                        var slot = searchResult.RegisterdForUpcomingTimeSlots.First();
                        IsRange = false;
                        Date = slot.TimeSlot;
                        HasDate = true;
                        TimePeriodText = slot.StartTime.ToString("h:mm tt") + " - " + slot.EndTime.ToString("h:mm tt");
                    }
                }
            }

            // A placeholder keeps Photos non-empty, so CoverUrl, SelectedPhoto and the Photos[0]
            // read when posting a story have an entry.
            if (Photos.Count == 0)
                Photos.Add(new OpportunityPhotoDTO { Filename = "nocover", FileUrl = "nocover" });

            CoverUrl = Photos.FirstOrDefault()?.FileUrl;
            OpportunityTags = GetOpportunityTagViewModels(this, _userProfile, Model?.Tags, _customCategoryIds, _maxTags);
            // A new check-in view model is created on every load, and its change is raised
            // explicitly so bindings pick up the new instance.
            CheckInViewModel = new OpportunityCheckinViewModel(this);
            RaisePropertyChanged(nameof(CheckInViewModel));
            UpdateProperties(false);
        }

        /// <summary>
        /// A null status compares unequal to both values and yields false.
        /// </summary>
        static bool IsRegisteredStatus(RegistrationStatus? status) => status == RegistrationStatus.Approved || status == RegistrationStatus.Pending;

        /// <summary>
        /// Returns an empty array when there are no tags. Otherwise, null tags are dropped, and the
        /// rest are ranked: tags the user follows first, then other tags, then tags whose ids
        /// appear in customCategoryIds last, even when the user follows them. Within a rank, tags
        /// are ordered by TagId and then cut to maxTake. For example, tags 5, 9 and 12, where the
        /// user follows 12 and 5 is custom, come out as 12, 9, 5.
        /// </summary>
        static OpportunityTagViewModel[] GetOpportunityTagViewModels(OpportunityViewModel opportunity, UserProfileDTO profile, IEnumerable<OpportunityTagDTO> tags, int[] customCategoryIds, int maxTake = int.MaxValue)
        {
            if (tags == null || !tags.Any())
                return new OpportunityTagViewModel[0];

            var userTagIds = new HashSet<int>();
            IEnumerable<BasicTagDTO> profileTags = profile?.Tags;
            if (profileTags != null)
            {
                foreach (var tag in profileTags)
                {
                    if (tag != null)
                        userTagIds.Add(tag.TagId);
                }
            }

            var lowestPriorityTags = new HashSet<int>();
            if (customCategoryIds != null)
            {
                foreach (var categoryId in customCategoryIds)
                    lowestPriorityTags.Add(categoryId);
            }

            return tags
                .Where(t => t != null)
                .OrderBy(t => lowestPriorityTags.Contains(t.TagId) ? 2 : userTagIds.Contains(t.TagId) ? 0 : 1)
                .ThenBy(t => t.TagId)
                .Take(maxTake)
                .Select(t => new OpportunityTagViewModel(opportunity, t, userTagIds.Contains(t.TagId)))
                .ToArray();
        }

        // Registrations load on a pool thread; this runs on the UI thread, after LoadModel has made
        // CheckInViewModel, so the check-in card sees them.
        void MyRegistrations_OnFinishedLoading(object sender, EventArgs e) => App.Instance.RunOnUI(() =>
        {
            // Registrations are now loaded, so the logged-in checks in UpdateCanRegister can pass.
            UpdateCanRegister();
            // Only entries owned by the current user count here; family members' registrations do
            // not set these flags.
            IsRegistered = MyRegistrations.Registrations.Any(r => r.IsOwnerMe && IsRegisteredStatus(r.Model.RegistrationStatus));
            IsApproved = MyRegistrations.Registrations.Any(r => r.IsOwnerMe && r.Model.RegistrationStatus == RegistrationStatus.Approved);
            Console.WriteLine(string.Format("Debug-- MyRegistrations_OnFinishedLoading {0} ", IsApproved));
            CheckInViewModel?.Update();
            UpdateProperties(false);
        });

        /// <summary>
        /// Fire-and-forget: the fetch runs on a pool thread, and callers learn the outcome through
        /// Status and the property updates.
        /// </summary>
        public override void Refresh()
        {
            Task.Run(FetchAsync);
        }

        async Task FetchAsync()
        {
            try
            {
                // All three requests start at once. The stories request is waited on and read only
                // when stories are enabled.
                var opportunityTask = App.Instance.Client.GetOpportunityAsync(OpportunityId);
                var profileTask = ProfileDataSource.Instance.GetAsync(false);
                var opportunityStoriesTask = App.Instance.Client.StoriesAsync(OpportunityId, 4, null);

                var tasks = new List<Task> { opportunityTask, profileTask };
                if (AreStoriesEnabled)
                    tasks.Add(opportunityStoriesTask);

                await Task.WhenAll(tasks);

                // Both tasks have already completed, so these awaits only unwrap their results.
                OpportunityDTO result = await opportunityTask;
                _userProfile = await profileTask;

                if (result != null)
                {
                    if (AreStoriesEnabled)
                    {
                        // Four stories are requested so the code can tell whether more than the
                        // three shown exist. Four results give HasMoreOpportunityStories true with
                        // three shown.
                        PagedListResult<StoryDTO> stories = await opportunityStoriesTask;
                        HasMoreOpportunityStories = stories.Results.Count > 3;
                        OpportunityStories = stories.Results.Take(3).Select(CreateStoryViewModel).ToList();
                    }

                    // LoadModel raises property changes and builds child view models, so it runs
                    // on the UI thread, while the discussion fetch below continues on this thread.
                    App.Instance.RunOnUI(() => Model = result);

                    if (result.AllowDiscussions)
                    {
                        AllowDiscussions = true;
                        OpportunityDiscussionViewModel.AllowDiscussions = true;
                        // Users on this view are never treated as discussion managers, so card
                        // visibility then depends on IsApproved.
                        OpportunityDiscussionViewModel.CanManage = false;
                        OpportunityDiscussionViewModel.OpportunityId = result.OpportunityId;
                        OpportunityDiscussionViewModel.OpportunityName = result.Name;
                        OpportunityDiscussionViewModel.OpportunityParticipantsCount = result.PeopleRegistered;
                        await OpportunityDiscussionViewModel.FetchDiscussionDetailsAsync();
                        UpdateProperties(false);
                    }

                    Status = TaskStatuses.Success;
                }
                else
                {
                    Status = TaskStatuses.Failure;
                }
            }
            catch (Exception)
            {
                Status = TaskStatuses.Failure;
            }
            finally
            {
                UpdateProperties(false);
            }
        }

        [ManualUpdate]
        public Command EmailPartnerCommand => new Command(async () =>
        {
            await Launcher.OpenAsync("mailto:" + Email);
        });

        [ManualUpdate]
        public Command CallCommand => new Command(() =>
        {
            try
            {
                PhoneDialer.Open(ContactPhone);
            }
            catch (FeatureNotSupportedException)
            {
            }
        });

        [ManualUpdate]
        public Command WebCommand => new Command(async () =>
        {
            await Launcher.OpenAsync(WebsiteUrl);
        });

        [ManualUpdate]
        public Command ShowRegistrationCommand => new Command(ShowRegistration);

        /// <summary>
        /// An external registration link takes precedence over everything else. Otherwise a
        /// logged-out user is sent to login with this method as the continuation, so registration
        /// resumes after a successful login.
        /// </summary>
        async void ShowRegistration()
        {
            if (ExternalRegistrationUrl.HasValue())
            {
                await Launcher.OpenAsync(ExternalRegistrationUrl);
                return;
            }

            if (App.Instance.IsLoggedIn)
                OpenRegistrationPage(null);
            else
                App.Instance.ShowLoginPage(ShowRegistration);
        }

        [ManualUpdate]
        public Command SelectCommand => DetailsCommand;

        [ManualUpdate]
        public Command DetailsCommand => new Command(() =>
        {
            var vm = new OpportunityViewModel(Model.OpportunityId)
            {
                UserId = UserId,
                RefreshParentCommand = RefreshParentCommand
            };
            var page = new ContentPage2
            {
                Content = new OpportunityDetailsView { BindingContext = vm }
            };
            App.Instance.ShowModalPage(page);
            vm.Refresh();
        });

        [ManualUpdate]
        public Command MoreCommand => DetailsCommand;

        [ManualUpdate]
        public Command BookmarkCommand => new Command(() =>
        {
            App.Instance.DisplayAlert("BookmarkCommand", "BookmarkCommand", "OK");
        });

        [ManualUpdate]
        public Command ShareCommand => new Command(async () =>
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await DependencyService.Get<IShareService>().ShowShareSheet(Title, Model.Url, null);
                    return;
                }

                await Share.RequestAsync(new ShareTextRequest
                {
                    Title = Title,
                    Text = Model.Url
                });
            }
            catch (Exception)
            {
                await Share.RequestAsync(Model.Url ?? Title, Title);
            }
        });

        [ManualUpdate]
        public Command GetDirectionsCommand => new Command(async () =>
        {
            await NavigationSystem.Instance.NavigateAsync(Latitude, Longitude);
        });

        [ManualUpdate]
        public Command CopyAddressCommand => new Command(async () =>
        {
            await Clipboard.SetTextAsync(Place);
            App.Instance.DisplayAlert("Copy Address", "The Address has been copied into the memory.", "OK");
        });

        [ManualUpdate]
        public Command ShowContextMenuCommand => new Command(() =>
        {
            App.Instance.ViewModel.SelectedOpportunity = this;
            IsSideBarOpen = true;
        });

        [ManualUpdate]
        public Command DismissContextMenuCommand => HideSideBarCommand;

        [ManualUpdate]
        public Command CancelRegistrationCommand => new Command(() =>
        {
            HideSideBarCommand.Execute(null);
            MyRegistrations?.Registrations?.FirstOrDefault(r => r.IsOwnerMe)?.CancelAllCommand.Execute(null);
        });

        /// <summary>
        /// A logged-in user can register only when registrations have loaded, are not busy, are
        /// non-empty, and not every entry is already active. In that case, and for logged-out
        /// users, the detail's RegistrationOpen decides. Search-result models leave CanRegister
        /// unchanged in that last step.
        /// </summary>
        void UpdateCanRegister()
        {
            if (App.Instance.IsLoggedIn)
            {
                if (MyRegistrations?.Registrations == null || MyRegistrations.IsBusy || MyRegistrations.Registrations.Count == 0 || EveryoneInFamilyHasRegistred)
                {
                    CanRegister = false;
                    return;
                }
            }

            if (Model is OpportunityDTO details)
                CanRegister = details.RegistrationOpen;
        }

        /// <summary>
        /// True only for a non-empty list in which every entry has a status other than Cancelled or
        /// Declined. An entry with no status counts as not registered, so one such entry makes the
        /// result false.
        /// </summary>
        bool EveryoneInFamilyHasRegistred
        {
            get
            {
                if (MyRegistrations?.Registrations != null && MyRegistrations.Registrations.Any())
                {
                    return MyRegistrations.Registrations.All(x =>
                        x.Model.RegistrationStatus.HasValue
                        && x.Model.RegistrationStatus != RegistrationStatus.Cancelled
                        && x.Model.RegistrationStatus != RegistrationStatus.Declined);
                }
                return false;
            }
        }

        /// <summary>
        /// Works only for detail models. A null argument starts a new registration; otherwise the
        /// page updates that existing repeating registration.
        /// </summary>
        public void OpenRegistrationPage(OpportunityRegistrationViewModel userRegistration)
        {
            if (Model is OpportunityDTO details)
            {
                var page = new OpportunityRegisterPage
                {
                    BindingContext = new OpportunityRegisterViewModel(this, details)
                    {
                        RepeatingOpportunityRegistrationToUpdate = userRegistration
                    }
                };
                App.Instance.ShowModalPage(page);
            }
        }

        [ManualUpdate]
        public Command JoinVirtualCommand => new Command(async () =>
        {
            await Launcher.OpenAsync(VirtualLink);
        });

        [ManualUpdate]
        public Command ShowAllOpportunityStoriesCommand => new Command(async () =>
        {
            App.Instance.ViewModel.Stories.Opportunity = this;
            App.Instance.ViewModel.Tab = MainViewModel.Tabs.Stories;
            await App.Instance.PopAllModals();
            App.Instance.ViewModel.Stories.Refresh();
        });

        [ManualUpdate]
        public Command PostNewStoryForOpportunityCommand => new Command(async () =>
        {
            App.Instance.ViewModel.Stories.Opportunity = this;
            App.Instance.ViewModel.Tab = MainViewModel.Tabs.Stories;
            UserId = _userProfile.UserId;
            CoverUrl = Photos?[0].FileUrl;
            var vm = new NewStoryViewModel
            {
                Parent = App.Instance.ViewModel.Stories,
                Opportunity = this,
                IsModal = false
            };
            await App.Instance.PopAllModals();
            var page = new NewStoryPage { BindingContext = vm };
            // Both the new-story view model and the stories list are refreshed before the page is
            // pushed onto the main navigation stack.
            vm.Refresh();
            vm.Parent.Refresh();
            await App.Instance.MainPage.Navigation.PushAsync(page);
        });

        [ManualUpdate]
        public Command PostNewStoryCommand => new Command(() =>
        {
            if (IsLoggedIn)
            {
                PostNewStoryForOpportunityCommand.Execute(null);
                return;
            }
            App.Instance.ShowLoginPage(() => PostNewStoryForOpportunityCommand.Execute(null));
        });

        /// <summary>
        /// Closing this page runs the parent's refresh command first, so the parent list reloads.
        /// </summary>
        public override bool OnBack()
        {
            RefreshParentCommand?.Execute(null);
            return base.OnBack();
        }

        /// <summary>
        /// A change made in a story view calls back into Refresh, so the opportunity and its
        /// stories are fetched again.
        /// </summary>
        StoryViewModel CreateStoryViewModel(StoryDTO storyDto)
        {
            return new StoryViewModel(storyDto) { RefreshParentCallback = Refresh };
        }
    }
}
