/*
 * Runs a step-by-step registration wizard for one opportunity. The current step is held in
 * SelectedIndex, and button labels, colours and visibility are computed from it. While on Loading,
 * PopulateUsersAsync builds one entry for the profile and one for each family member, then picks
 * the first step. PrevPageCommand and NextPageCommand then walk through user selection, date slots
 * and the questionnaire for each selected user, using SelectedUserIndex as an index into
 * SelectedUsers. The Summary step hands off to RegisterAsync, which ends on Finish. When
 * RepeatingOpportunityRegistrationToUpdate is set, the wizard shrinks to one user's date slots and
 * calls UpdateRegistrationAsync instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using RedCorners.Forms;
using ObreRo.DataSources;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Account;
using RalviRix.Interfaces.Enums;

namespace ObreRo.ViewModels
{
	public class OpportunityRegisterViewModel : BindableModel
	{
		/// <summary>
		/// Declaration order matters: Tab is cast to and from SelectedIndex, and NextPageCommand's
		/// fallback Tab++ moves to the next declared value.
		/// </summary>
		public enum Tabs
		{
			Loading,
			UserSelection,
			DateSelection,
			Questionnaire,
			Summary,
			Registering,
			Finish
		}

		public OpportunityViewModel Parent { get; private set; }
		public OpportunityDTO Model { get; private set; }

		public OpportunityRegistrationViewModel RepeatingOpportunityRegistrationToUpdate { get; set; }

		public bool IsEditDateMode { get; set; }

		/// <summary>
		/// Starts at 0, which is Loading, the only tab on which Refresh begins populating users.
		/// </summary>
		public int SelectedIndex { get; set; } = 0;
		/// <summary>
		/// Setting Tab calls UpdateProperties, so bound views reread every computed property below.
		/// </summary>
		public Tabs Tab {
			get { return (Tabs)SelectedIndex; }
			set {
				SelectedIndex = (int)value;
				UpdateProperties();
			}
		}

		/// <summary>
		/// On Finish the bar colour depends on whether any user's registration failed.
		/// </summary>
		public Color TitleBarColor {
			get {
				if (Tab == Tabs.Finish)
				{
					return HasRegistrationError ? GetColour("Accent31") : GetColour("Accent28");
				}
				return GetColour("Accent17");
			}
		}

		public Color ContentBackgroundColor {
			get {
				if (Tab == Tabs.Finish)
				{
					return GetColour("Accent6");
				}
				return GetColour("Accent2");
			}
		}

		/// <summary>
		/// In update mode the label stays Confirm on every tab, because only the date step is
		/// shown.
		/// </summary>
		public string NextTitle {
			get {
				if (RepeatingOpportunityRegistrationToUpdate != null)
				{
					return "Confirm";
				}

				if (Tab == Tabs.Summary)
				{
					return "Submit";
				}
				return "Next";
			}
		}

		public string PrevTitle {
			get {
				if (RepeatingOpportunityRegistrationToUpdate != null)
				{
					return "Cancel";
				}
				return "Back";
			}
		}

		/// <summary>
		/// UserSelection has no back button, so backing out of the wizard from that step is left to
		/// the page.
		/// </summary>
		public bool HasPrevButton {
			get {
				return Tab == Tabs.Questionnaire || Tab == Tabs.DateSelection || Tab == Tabs.Summary;
			}
		}

		public bool HasNextButton {
			get {				
				return Tab != Tabs.Loading
					&& Tab != Tabs.Registering
					&& Tab != Tabs.Finish;
			}
		}

		public bool HasAttendeeBar {
			get {
				// The attendee bar only appears when more than one person goes through the
				// per-user steps.
				return (Tab == Tabs.Questionnaire || Tab == Tabs.DateSelection) && SelectedUsersCount > 1;
			}
		}

		public bool HasDateSelection { get; set; }
		public bool HasQuestionnaire { get; set; }

		public int SelectedUsersCount { get { return SelectedUsers == null ? 0 : SelectedUsers.Count; } }

		public bool HasRegistrationError { get { return Users.Any(x => x.HasError); } }

		/// <summary>
		/// Builds a new list on each read, filtered in Users order, so an index into it shifts when
		/// selection changes.
		/// </summary>
		public List<OpportunityRegisterUserViewModel> SelectedUsers {
			get {
				return Users.Where(x => x.IsSelected).ToList();
			}
		}



        public bool IsSingleUser { get; set; }
		public int SelectedUserIndex { get; set; } = 0;

		public bool IsSelectedUserBarVisible {
			get {
				return Tab == Tabs.Questionnaire;
			}
		}

		/// <summary>
		/// Returns null when the index is past the end, for example index 2 with only two selected
		/// users.
		/// </summary>
		public OpportunityRegisterUserViewModel SelectedUser {
			get {
				var users = SelectedUsers;
				if (users.Count <= SelectedUserIndex)
				{
					return null;
				}
				return users[SelectedUserIndex];
			}
		}

		public string AttendeeText {
			get {
				// Shown 1-based: index 0 of three selected users reads "ATTENDEE 1 OF 3".
				return string.Format("ATTENDEE {0} OF {1}", SelectedUserIndex + 1, SelectedUsers.Count);
			}
		}

		public QuestionnaireViewModel Questionnaire {
			get {
				return SelectedUser?.Questionnaire;
			}
		}

		public ProfileFamilyMembersViewModel FamilyMembers { get; private set; }
		public Command ShowAddMemberCommand {
			get {
				return new Command(() => {
					FamilyMembers.IsSideBarOpen = true;
				});
			}
		}

		public List<OpportunityRegisterUserViewModel> Users { get; private set; } = new List<OpportunityRegisterUserViewModel>();
		public List<OpportunityRegisterUserViewModel> SuccessfullyRegisteredUsers { get; set; } = new List<OpportunityRegisterUserViewModel>();
		public List<OpportunityRegisterUserViewModel> FailedUsers { get; set; } = new List<OpportunityRegisterUserViewModel>();

		public OpportunityRegisterViewModel()
		{
		}

		public OpportunityRegisterViewModel(OpportunityViewModel parent, OpportunityDTO model)
		{
			Parent = parent;
			Model = model;

			FamilyMembers = new ProfileFamilyMembersViewModel();
			// After a family member is added or changed, the wizard goes back to Loading and
			// rebuilds Users, so the list includes the new person.
			FamilyMembers.UpdateTask = async () =>
			{
				Tab = Tabs.Loading;
				Status = RedCorners.Models.TaskStatuses.Loading;
				await PopulateUsersAsync();
			};
			// Tab is still Loading here, so this starts PopulateUsersAsync in the background.
			Refresh();
		}


		/// <summary>
		/// When a questionnaire enters edit mode (e is true), the wizard jumps to that user's
		/// questionnaire by locating the user in SelectedUsers.
		/// </summary>
		void Questionnaire_OnEditModeChange(object sender, bool e)
		{
			if (e)
			{
				var questionnaire = sender as QuestionnaireViewModel;
				var user = SelectedUsers.FirstOrDefault(x => x.Questionnaire == questionnaire);
				SelectedUserIndex = SelectedUsers.IndexOf(user);
				Tab = Tabs.Questionnaire;
			}
		}


		/// <summary>
		/// Different users can have different questionnaires and slots, so these flags are
		/// recomputed for whoever SelectedUser is; if there is none, the old values are kept.
		/// </summary>
		void UpdateHasQuestionnaireAndDateSelection()
		{
			if (SelectedUser == null)
			{
				return;
			}

			HasQuestionnaire = (SelectedUser.Questionnaire?.Questions.Count ?? 0) > 0;
			HasDateSelection = SelectedUser.Slots.HasOptions;
		}

		/// <summary>
		/// Reports whether it moved to an earlier selected user.
		/// </summary>
		bool PrevUser()
		{
			if (SelectedUserIndex > 0)
			{
				SelectedUserIndex--;
				UpdateHasQuestionnaireAndDateSelection();
				return true;
			}
			return false;
		}

		bool NextUser()
		{
			var users = SelectedUsers;
			// Returns false on the last selected user, for example index 2 of three.
			if (SelectedUserIndex >= users.Count - 1)
			{
				return false;
			}
			SelectedUserIndex++;
			UpdateHasQuestionnaireAndDateSelection();
			return true;
		}

		public Command PrevPageCommand {
			get {
				return new Command(() => {

					// The flags must match the current user before deciding which step comes
					// before this one.
					UpdateHasQuestionnaireAndDateSelection();

					try
					{

						if (Tab == Tabs.Summary)
						{

							// From Summary, Back returns to the last kind of step the user passed
							// through: questionnaire first, then dates, then user selection.
							if (HasQuestionnaire)
							{
								Tab = Tabs.Questionnaire;
							}
							else if (HasDateSelection)
							{
								Tab = Tabs.DateSelection;
							}
							else
							{
								Tab = Tabs.UserSelection;
							}

						}
						else if (Tab == Tabs.Questionnaire)
						{
							// Edit mode is entered from the summary, so Back returns there instead
							// of paging.
							if (Questionnaire.IsEditMode)
							{
								Tab = Tabs.Summary;
							}
							else
							{
								// PrevPage returning false means the questionnaire was already on
								// its first page.
								var goBackPage = Questionnaire.PrevPage();
								if (goBackPage == false)
								{
									if (HasDateSelection)
									{
										Tab = Tabs.DateSelection;
									}
									else
									{
										var userDecrement = PrevUser();
										if (userDecrement == false)
										{
											Tab = Tabs.UserSelection;
										}
									}
								}

							}
						}
						// Selecting event date slots
						else if (Tab == Tabs.DateSelection)
						{
							if (IsEditDateMode)
							{
								IsEditDateMode = false;
								Tab = Tabs.Summary;
							}
							else
							{
								// Moving to the previous user opens that user's questionnaire if
								// there is one; otherwise the tab stays on DateSelection showing
								// that user's slots.
								var userDecrement = PrevUser();

								// decremented
								if (userDecrement == true)
								{
									if (HasQuestionnaire)
									{
										Tab = Tabs.Questionnaire;
									}								
								}
								// at the start
								else
								{
									Tab = Tabs.UserSelection;
								}
							}
						}
						// A separate check, not an else branch, so it also catches UserSelection
						// set just above. With a single user there is nothing to choose, so the
						// page is left.
						if (Tab == Tabs.UserSelection)
						{
							if (IsSingleUser)
							{
								GoBackCommand.Execute(null);
							}
						}
					}
					finally
					{
						
						UpdateProperties();
					}

				});
			}
		}

		public Command NextPageCommand {
			get {
				return new Command(async () => {
					UpdateHasQuestionnaireAndDateSelection();

					// In update mode only Confirm on DateSelection does anything; other tabs
					// ignore Next.
					if (RepeatingOpportunityRegistrationToUpdate != null)
					{
						if (Tab == Tabs.DateSelection)
						{
							// Not awaited; the Registering tab is shown at once so a second tap
							// finds no Confirm, and RegisterAsync reports its own errors.
							Tab = Tabs.Registering;
							Task.Run(RegisterAsync);
						}
						return;
					}

					try { 
						if (Tab == Tabs.UserSelection)
						{
							var selectedUsers = SelectedUsers;
							if (selectedUsers.Count == 0)
							{
								App.Instance.DisplayAlert("Error", "Please select at least one person to continue.", "OK");
								return;
							}
							// A lone selected person cannot be removed, which keeps at least one
							// participant.
							if (selectedUsers.Count == 1)
							{					
								selectedUsers[0].IsRemovable = false;
							}
							else
							{
								foreach (var user in selectedUsers)
								{
									user.IsRemovable = true;
								}
							}
							// The next step uses the flags refreshed at the top of the command for
							// SelectedUser.
							Tab = HasDateSelection ? Tabs.DateSelection : HasQuestionnaire ? Tabs.Questionnaire : Tabs.Summary;
						}
						// Selecting event date slots
						else if (Tab == Tabs.DateSelection)
						{
							if (IsEditDateMode)
							{
								IsEditDateMode = false;
								Tab = Tabs.Summary;
							}
							else
							{
								// Within one user the order is dates then questionnaire. Without a
								// questionnaire, the next user's dates follow on the same tab.
								if (HasQuestionnaire)
								{
									Tab = Tabs.Questionnaire;
								}
								else
								{
									var userIncrement = NextUser();

									if (userIncrement == false)
									{
										Tab = Tabs.Summary;
									}
								}
							}
						}
						else if (Tab == Tabs.Questionnaire)
						{
							// Whatever message validation returns, the alert shows the same
							// generic text.
							var error = await Questionnaire.ValidateAsync();
							if (error != null)
							{
								error = "Please fill out the required fields.";
								App.Instance.DisplayAlert("Error", error, "OK");
								return;
							}

							if (Questionnaire.IsEditMode)
							{
								Tab = Tabs.Summary;
							}
							else
							{
								// NextPageAsync returning false means the last page is done. The
								// next user then starts at their date step, or stays on
								// Questionnaire if they have no slots.
								var goAhead = await Questionnaire.NextPageAsync();
								if (goAhead == false)
								{

									var userIncrement = NextUser();

									if (userIncrement == false)
									{
										Tab = Tabs.Summary;
									}
									else if (HasDateSelection)
									{
										Tab = Tabs.DateSelection;
									}
								}
							}
						}
						else if (Tab == Tabs.Summary)
						{
							// Shown at once, so a second tap finds no Submit before the
							// background task runs.
							Tab = Tabs.Registering;
							Task.Run(RegisterAsync);
						}
						else
						{							
							Tab++;
						}

					}
					finally
					{
						
						UpdateProperties();
					}
				});
			}
		}

		/// <summary>
		/// If update mode is set, this only builds the single update entry.
		/// </summary>
		async Task PopulateUsersAsync()
		{
			if (RepeatingOpportunityRegistrationToUpdate != null)
			{
				InitializeUpdateRegistration();
				return;
			}

			try
			{
				var profile = await ProfileDataSource.Instance.GetAsync();
				if (profile == null)
				{
					this.Status = RedCorners.Models.TaskStatuses.Error;
					ErrorText = "Error loading this page.";
					return;
				}

				// Profile first, then family members. Union drops entries that compare equal.
				Users = new UserDTOBase[] { profile }
					.Union(profile?.FamilyMembers?.Cast<UserDTOBase>() ?? new UserDTOBase[] { })
					.Select(x =>
					{
						var item = new OpportunityRegisterUserViewModel(
							userId: x.UserId,
							firstName: x.FirstName,
							lastName: x.LastName,
							masterQuestionnaire: Model.MasterApplication,
							oppQuestionnaire: Model.OpportunityApplication,
							timeSlots: Model.TimeSlots,
							allSlots: null,
							selectedSlots: null);
						item.RemoveAction = RemoveUser;
						item.EditSlotsAction = EditSlots;
						item.IsRemovable = true;
						// A person is enabled only when the parent has no registration for them,
						// or their registration is Canceled. A missing registration yields a null
						// status, which matches the null in the array.
						item.IsEnabled = new RegistrationStatus?[] { null, RegistrationStatus.Canceled }.Contains(Parent.MyRegistrations.Registrations.FirstOrDefault(y => y.Model.UserId == x.UserId)?.Model?.RegistrationStatus);
						return item;
					})
					.ToList();

				// Only the first enabled person is preselected; the rest start unselected.
				var hasAtLeastOneEnabled = false;
				foreach (var user in Users)
				{
					if (user.IsEnabled && !hasAtLeastOneEnabled)
					{
						user.IsSelected = true;
						hasAtLeastOneEnabled = true;
					}
					if (user.Questionnaire != null)
					{
						user.Questionnaire.OnEditModeChange += Questionnaire_OnEditModeChange;
					}
				}

				IsSingleUser = Users.Count == 1;

				UpdateHasQuestionnaireAndDateSelection();

				// More than one person opens the chooser. A single person skips straight to their
				// first relevant step and cannot be removed.
				if (Users.Count > 1)
				{
					Tab = Tabs.UserSelection;
				}
				else if (IsSingleUser)
				{
					Users[0].IsRemovable = false;
					if (HasDateSelection)
					{
						Tab = Tabs.DateSelection;
					}
					else if (HasQuestionnaire)
					{
						Tab = Tabs.Questionnaire;
					}
					else
					{
						Tab = Tabs.Summary;
					}
				}
				else
				{
					App.Instance.DisplayAlert("Error", "Cannot have 0 users!", "OK");
				}
			}
			catch (Exception ex)
			{
				this.Status = RedCorners.Models.TaskStatuses.Error;
				ErrorText = "Error loading this page.";
				App.Instance.DisplayAlert("Error", ex.ToString(), "OK");
			}
			finally
			{
				
				UpdateProperties();
			}
		}

		/// <summary>
		/// Builds one entry from the existing registration with no questionnaires and its current
		/// slot choices, then opens DateSelection directly.
		/// </summary>
		void InitializeUpdateRegistration()
		{
			var registration = new OpportunityRegisterUserViewModel(
				userId: RepeatingOpportunityRegistrationToUpdate.Model.UserId,
				firstName: RepeatingOpportunityRegistrationToUpdate.Model.FirstName,
				lastName: RepeatingOpportunityRegistrationToUpdate.Model.LastName,
				masterQuestionnaire: null,
				oppQuestionnaire: null,
				timeSlots: Model.TimeSlots,
				allSlots: RepeatingOpportunityRegistrationToUpdate.Model.RegisteredForAllTimeSlots,
				selectedSlots: RepeatingOpportunityRegistrationToUpdate.Model.RegisterdForUpcomingTimeSlots);
			Users = new List<OpportunityRegisterUserViewModel> { registration };
			registration.IsSelected = true;
			SelectedUserIndex = 0;
			IsSingleUser = true;
			UpdateHasQuestionnaireAndDateSelection();
			Tab = Tabs.DateSelection;
			UpdateProperties();
		}

		/// <summary>
		/// Does nothing after Loading, so a later refresh does not restart the wizard.
		/// </summary>
		public override void Refresh()
		{
			if (Tab == Tabs.Loading)
			{
				Task.Run(PopulateUsersAsync);
			}
		}

		void RemoveUser(OpportunityRegisterUserViewModel user)
		{
			// If no selected users remain, the removed person is reselected and an alert is shown
			// instead.
			var selectedUserCount = SelectedUsers.Count;
			if (selectedUserCount == 0)
			{
				user.IsSelected = true;
				App.Instance.DisplayAlert("Error", "At least one user must participate.", "OK");
				return;
			}
			if (selectedUserCount == 1)
			{
				SelectedUsers[0].IsRemovable = false;
			}
			// Moves to the last remaining selected user, for example index 2 when three remain.
			SelectedUserIndex = selectedUserCount - 1;
			UpdateProperties();
		}

		public void EditSlots(OpportunityRegisterUserViewModel user)
		{
			// Edit mode makes both Next and Back on the date step return to Summary.
			IsEditDateMode = true;

            // Index into SelectedUsers, which SelectedUser reads; Users also holds people who are
            // not selected.
            SelectedUserIndex = SelectedUsers.IndexOf(user);
            Tab = Tabs.DateSelection;

        }

		/// <summary>
		/// Posts one request per selected user, one after another. A failed user records an error
		/// and the loop continues with the rest.
		/// </summary>
		public async Task RegisterAsync()
		{
			if (RepeatingOpportunityRegistrationToUpdate != null)
			{
				await UpdateRegistrationAsync();
				return;
			}

			try
			{
				
				Tab = Tabs.Registering;

				// Copied so later selection changes cannot alter the loop.
				var users = SelectedUsers.ToList();

				var successfulUsers = new List<OpportunityRegisterUserViewModel>();



				foreach (var user in users)
				{
					var dto = new OpportunityRegisterDTO();
					if (user.Slots.HasOptions)
					{
						dto.AllTimeSlots = user.Slots.IsAllSelected;
						dto.SelectedTimeSlots = user.Slots.SelectedOptions.Select(x => x.Model.SlotCode).ToList();
					}

					dto.MasterApplicationAnswers = new RalviRix.Mobile.Models.Questionnaires.QuestionnaireResponseDTO();
					if (user.MasterQuestionnaire != null)
					{
						dto.MasterApplicationAnswers = await user.MasterQuestionnaire.ToResponseAsync();
					}

					dto.OpportunityApplicationAnswers = new RalviRix.Mobile.Models.Questionnaires.QuestionnaireResponseDTO();
					if (user.OpportunityQuestionnaire != null)
					{
						dto.OpportunityApplicationAnswers = await user.OpportunityQuestionnaire.ToResponseAsync();
					}

					// Cleared first so an error from an earlier attempt does not remain after a
					// retry.
					user.Error = null;
					OpportunityRegisterResultDTO result = await App.Instance.Client.RegisterForOpportunityAsync(Model.OpportunityId, dto, user.UserId);
					if(result != null)
					{
						if (result.IsSuccess == true)
						{
							successfulUsers.Add(user);
						}
						else
						{
							user.Error = result.ErrorMessage;
						}
					}
					else
					{
						user.Error = "Server Error";
					}

				}

				// Every selected user without a successful result counts as failed, including
				// those with a null result.
				FailedUsers = users.Except(successfulUsers).ToList();
				SuccessfullyRegisteredUsers = successfulUsers;
				Tab = Tabs.Finish;
				App.Instance.ViewModel.Home.Refresh();
				Parent.Refresh();
			}
			catch (Exception ex)
			{
				App.Instance.DisplayAlert("Error", ex.ToString(), "OK");
			}
			finally
			{
				// An exception leaves the tab on Registering, so it is returned to Summary for
				// another try.
				if (Tab == Tabs.Registering)
				{
					Tab = Tabs.Summary;
				}
				UpdateProperties();
			}
		}

		/// <summary>
		/// Success refreshes the data and navigates back. A rejected result shows Finish with the
		/// server's message. A null result or an exception returns to DateSelection so the user can
		/// retry.
		/// </summary>
		public async Task UpdateRegistrationAsync()
		{
			try
			{
				Tab = Tabs.Registering;

				var dto = new OpportunityUpdateTimeSlotsDTO();
				if (SelectedUser.Slots.HasOptions)
				{
					dto.AllTimeSlots = SelectedUser.Slots.IsAllSelected;
					dto.SelectedTimeSlots = SelectedUser.Slots.SelectedOptions.Select(x => x.Model.SlotCode).ToList();
				}

				OpportunityRegisterResultDTO result = await App.Instance.Client.UpdateUpcomingTimeSlotsAsync(Model.OpportunityId, SelectedUser.UserId, dto);
				if (result != null)
				{
					Tab = Tabs.Finish;				
					if (result.IsSuccess == true)
					{
						SuccessfullyRegisteredUsers = Users.ToList();
						App.Instance.ViewModel.Home.Refresh();
						Parent.Refresh();
						GoBackCommand?.Execute(null);
					}
					else
					{
						FailedUsers = Users.ToList();
						SelectedUser.Error = result.ErrorMessage;
						
						Parent.Refresh();
					}
				}
				else
				{
					App.Instance.DisplayAlert("Error", "The server did not respond. Please try again.", "OK");
					Tab = Tabs.DateSelection;
				}


			}
			catch (Exception ex)
			{
				App.Instance.DisplayAlert("Error", ex.ToString(), "OK");
				Tab = Tabs.DateSelection;
			}
			finally
			{
				UpdateProperties();
			}
		}

		/// <summary>
		/// Looks up a named application resource, falling back to black when it is missing or is
		/// not a Color.
		/// </summary>
		static Color GetColour(string name)
		{
			object color = null;
			if (Xamarin.Forms.Application.Current.Resources.TryGetValue(name, out color))
			{
				if (color is Color)
				{
					return (Color)color;
				}
			}
			return Color.Black;
		}
	}
}
