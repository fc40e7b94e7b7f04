using RedCorners.Forms;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Opportunities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    /// <summary>
    /// Check-in screen for one opportunity: lists the signed-in user and family members who can
    /// check in now, and sends their chosen check-in state in one call.
    /// </summary>
    public class OpportunityCheckinUsersViewModel : BindableModel
    {
        public OpportunityViewModel Parent { get; private set; }

        public string Title
        {
            get { return Parent?.Title; }
        }

        public List<OpportunityCheckinUserViewModel> Users { get; private set; } = new List<OpportunityCheckinUserViewModel>();

        /// <summary>
        /// View model for listing family members
        /// </summary>
        public ProfileFamilyMembersViewModel FamilyMembers { get; private set; }

        /// <summary>
        /// Was the check-in successful
        /// </summary>
        public bool ShowSuccessMessage { get; private set; }

        /// <summary>
        /// A success message
        /// </summary>
        public string SuccessMessage { get; private set; }

        public OpportunityCheckinUsersViewModel(OpportunityViewModel parent)
        {
            this.Parent = parent;

            // List family members
            FamilyMembers = new ProfileFamilyMembersViewModel();
            // When the family list changes, the check-in list is rebuilt so newly added members
            // show up.
            FamilyMembers.UpdateTask = async () =>
            {
                Status = RedCorners.Models.TaskStatuses.Inited;
                await PopulateUsersAsync();
            };

            Refresh();
        }

        private int? currentUserId;
        /// <summary>
        /// Filled only for recurring opportunities; a user with no entry is sent with a null
        /// schedule id on check-in.
        /// </summary>
        private Dictionary<int, int> userIdToRegistrationScheduleId = new Dictionary<int, int>();
        /// <summary>
        /// Rebuilds Users from the profile and the opportunity's registrations. Users is always
        /// replaced in the finally block, so on a failure it ends up empty rather than stale; a
        /// missing profile leaves Status Failed.
        /// </summary>
        private async Task PopulateUsersAsync()
        {
            var userList = new List<OpportunityCheckinUserViewModel>();

            // Reset before any await so a failed load cannot leave schedule ids from an earlier
            // opportunity or run.
            userIdToRegistrationScheduleId = new Dictionary<int, int>();
            try
            {
                Status = RedCorners.Models.TaskStatuses.Inited;

                currentUserId = null;
                var profile = await DataSources.ProfileDataSource.Instance.GetAsync(false);
                // A null profile means no user to check in; the method returns and the finally
                // block publishes an empty list but keeps the Failed status.
                if (profile == null)
                {
                    Status = RedCorners.Models.TaskStatuses.Failed;
                    ErrorText = "Error loading.";
                    return;
                }
                currentUserId = profile.UserId;

                // Get a list of family member ids
                List<int> userIds = new List<int> { profile.UserId };
                Dictionary<int, FamilyMemberDTO> userFamilyLookup = new Dictionary<int, FamilyMemberDTO>();
                if (profile?.FamilyMembers != null)
                {
                    // Union removes duplicates, so the user appears once even if also listed as a
                    // family member. When FamilyMembers is null, userIds holds only the user.
                    userIds = new int[] { profile.UserId }.Union(profile.FamilyMembers.Select(x => x.UserId)).ToList();
                    foreach (var member in profile.FamilyMembers)
                    {
                        userFamilyLookup[member.UserId] = member;
                    }
                }

                // Get a list of signups
                var signups = await App.Instance.Client.GetOpportunityRegistrationsAsync(Parent.Model.OpportunityId, userIds);

                // Registrations are only matched when there are user ids to place; otherwise the
                // screen shows no one.
                if (userIds != null && userIds.Count > 0 && signups != null)
                {
                    // Get list of userIds in signups for specific opp
                    var registeredUserIds = new HashSet<int>();
                    var checkedInUserIds = new HashSet<int>();

                    // Loop through registrations
                    foreach (var registration in signups)
                    {
                        if (registration == null)
                            continue;

                        // Recurring
                        if (Parent.Model.Type == RalviRix.Interfaces.Enums.ProjectType.Recurring)
                        {
                            // Loop through registrations and get upcoming
                            if (registration.RegisterdForUpcomingTimeSlots != null)
                            {
                                // If several upcoming timeslots are open for check-in, the last
                                // one in the list wins the schedule id mapping.
                                foreach (var timeslot in registration.RegisterdForUpcomingTimeSlots)
                                {
                                    // Pick the one that's check-in available
                                    if (timeslot.CheckInAvailable(DateTime.UtcNow))
                                    {
                                        // Map userId to registration timeslot id
                                        userIdToRegistrationScheduleId[registration.UserId] = timeslot.RegistrationScheduleId;
                                        // A user counts as registered only while a timeslot is
                                        // within its check-in window at the current UTC time.
                                        registeredUserIds.Add(registration.UserId);
                                    }

                                    // Track the checked-in one too
                                    if (timeslot.CheckedIn)
                                    {
                                        checkedInUserIds.Add(registration.UserId);
                                    }
                                }
                            }
                        }
                        else // Non-recurring
                        {
                            // Non-recurring registrations have no timeslot, so the registration's
                            // own check-in window decides.
                            if (registration.CheckInAvailable(DateTime.UtcNow))
                            {
                                registeredUserIds.Add(registration.UserId);
                            }

                            // Track the checked-in one too
                            if (registration.CheckedIn)
                            {
                                checkedInUserIds.Add(registration.UserId);
                            }
                        }
                    }
                    
                    // Check if current user is registered and not checked-in
                    if (registeredUserIds.Contains(profile.UserId) && 
                        checkedInUserIds.Contains(profile.UserId) == false)
                    {
                        // Add to checked in list
                        checkedInUserIds.Add(profile.UserId);
                    }

                    // Loop
                    foreach (var userId in userIds)
                    {
                        // Create users
                        OpportunityCheckinUserViewModel user = null;

                        // Order follows userIds: the current user first, then family members in
                        // profile order.
                        if (registeredUserIds.Contains(userId))
                        {
                            if (userId == profile.UserId)
                            {
                                user = new OpportunityCheckinUserViewModel(profile.UserId, profile.FirstName, profile.LastName);
                            }
                            else if (userFamilyLookup.ContainsKey(userId))
                            {
                                user = new OpportunityCheckinUserViewModel(userId, userFamilyLookup[userId].FirstName, userFamilyLookup[userId].LastName);
                            }

                            if (checkedInUserIds.Contains(userId))
                            {
                                user.IsSelected = true;
                            }

                            // A registered user who is neither the current user nor in the family
                            // lookup gets no row.
                            if (user != null)
                                userList.Add(user);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown but not rethrown, so the finally block still publishes whatever
                // list was built.
                App.Instance.DisplayAlert("Error", ex.ToString(), "OK");
            }
            finally
            {
                if (Status != RedCorners.Models.TaskStatuses.Failed)
                    Status = RedCorners.Models.TaskStatuses.Success;
                Users = userList;
                RaisePropertyChanged(nameof(Users));
                UpdateProperties();
            }
        }

        public override async void Refresh()
        {
            await PopulateUsersAsync();
        }

        // Sets the checkin status of each member of the currently displayed family
        [ManualUpdate]
        public Command ConfirmCheckInCommand => new Command(async () =>
        {
            try
            {
                Status = RedCorners.Models.TaskStatuses.Inited;
                ShowSuccessMessage = false;

                var usersToCheckin = new List<OpportunityCheckInUserDTO>();
                foreach (var user in Users)
                {
                    // There may be a schedule, if recurring project
                    usersToCheckin.Add(new OpportunityCheckInUserDTO
                    {
                        UserId = user.UserId,
                        RegistrationScheduleId = userIdToRegistrationScheduleId.ContainsKey(user.UserId) ? (int?)userIdToRegistrationScheduleId[user.UserId] : null,
                        CheckedIn = user.IsSelected,
                    });
                }

                var checkin = new OpportunityCheckInDTO
                {
                    Users = usersToCheckin,
                };

                // Worked out before the call because it controls which confirmation text is shown.
                var checkedMySelfIn = usersToCheckin.Any(u => u.UserId == currentUserId && u.CheckedIn);

                var result = await App.Instance.Client.CheckInAsync(Parent.Model.OpportunityId, checkin);

                // A null result counts as a failure; the server message is used when one is given.
                if (result == null || !result.IsSuccess)
                {
                    throw new Exception(result?.ErrorMessage ?? "Failed to Check In");
                }

                // Refresh list and this form
                App.Instance.ViewModel.Home.Refresh();
                Parent.Refresh();

                if (checkedMySelfIn)
                {
                    SuccessMessage = "You are checked in for this opportunity.";
                }
                else if (usersToCheckin.Any(u => u.CheckedIn))
                {
                    SuccessMessage = "You are not checked in for this opportunity, but other people are.";
                }
                else
                {
                    SuccessMessage = "You are not checked in for this opportunity.";
                }
                ShowSuccessMessage = true;
                UpdateProperties();

                // The confirmation stays visible for 3 seconds before the screen closes itself.
                await Task.Delay(3000);

                OnBack();
            }
            catch (Exception error)
            {
                App.Instance.DisplayAlert("Error", error.Message, "OK");
            }
            finally
            {
                // Reached on success and on error, so the busy state is always cleared.
                Status = RedCorners.Models.TaskStatuses.Success;
                UpdateProperties();
            }
        });
    }
}
