/*
 * Backs the profile edit screen by holding an UpdateProfileDTO of pending changes. The parent
 * ProfileViewModel supplies the starting values and receives the saved result. RefreshAsync builds
 * the member-info questionnaire and the interests editor. SaveCommand then sends the profile,
 * member info and interests in that order, and updates the parent only when all three succeed.
 * UploadCommand changes the avatar on screen before the upload finishes and puts the old image
 * back if the upload fails. Status doubles as a busy flag, so a second save cannot start while one
 * is running.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using ObreRo.DataSources;
using ObreRo.Enums;
using ObreRo.Models;
using ObreRo.Services;
using ObreRo.Systems;
using RedCorners;
using RedCorners.Forms;
using RedCorners.Models;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class ProfileEditViewModel : BindableModel
    {
        /// <summary>
        /// Pending edits go into this DTO, not into Parent.Model. The parent's profile is replaced
        /// only by the server result after a successful save.
        /// </summary>
        readonly UpdateProfileDTO model;

        public ProfileViewModel Parent
        {
            get; set;
        }

        public MemberInfoViewModel MemberInfo
        {
            get; set;
        }

        public UserInterestsViewModel UserInterests
        {
            get; set;
        }

		public string FirstName
		{
			get => model.FirstName;
			set
			{
				model.FirstName = value;
                RaisePropertyChanged(nameof(FirstName));
			}
		}

		public string LastName
        {
			get => model.LastName;
			set
			{
				model.LastName = value;
                RaisePropertyChanged(nameof(LastName));
			}
		}

		public string Email
		{
			get => model.Email;
			set
			{
				model.Email = value;
				RaisePropertyChanged(nameof(Email));
			}
		}

		public string PhoneNumber
		{
			get => model.PhoneNumber;
			set
			{
				model.PhoneNumber = value;
                RaisePropertyChanged(nameof(PhoneNumber));
			}
		}

        public DateTime BirthDate
        {
            // When no birth date is stored, the picker shows today minus 18 years, but
            // HasBirthDate stays false and BirthDateString stays empty until the user actually
            // picks a date.
            get => model.BirthDate ?? DateTime.Now.Date.AddYears(-18);
            set
            {
                // SpecifyKind only relabels the picked value as UTC and does not shift the clock
                // time. The date the user chose therefore reaches the DTO unchanged.
                model.BirthDate = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                RaisePropertyChanged(nameof(BirthDate));
                // The two derived properties are raised here too, because they read
                // model.BirthDate and would otherwise show stale text after a pick.
                RaisePropertyChanged(nameof(HasBirthDate));
                RaisePropertyChanged(nameof(BirthDateString));
            }
        }
		/// <summary>
		/// Both bounds are recomputed on every read, so the picker allows from 130 years before now
		/// up to the current moment.
		/// </summary>
		public DateTime MaxDate => DateTime.Now;
		public DateTime MinDate => MaxDate.AddYears(-130);

		public bool HasBirthDate => model.BirthDate.HasValue;

        public string BirthDateString
        {
            get
            {
                if (!HasBirthDate)
                    return string.Empty;
                // The invariant culture keeps the month/day/two-digit-year layout the same on
                // every device locale, with zero-padded months and days.
                return BirthDate.ToString("MM/dd/yy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string CurrentPassword
        {
            get; set;
        }

        public string NewPassword
        {
            get; set;
        }

        public ImageSource Avatar
        {
            get; set;
        }

        /// <summary>
        /// Member info counts only when the MemberInfo tab is enabled in the app config and the
        /// locally cached host organization has published questions.
        /// </summary>
        public bool OrganizationHasMemberQuestions => AppConfig.EnabledTabs.Contains(AppTab.MemberInfo) && HostOrganizationDataSource.Instance.GetLocal().HasPublishedMemberInfoQuestions;

        public ProfileEditViewModel(ProfileViewModel parent)
        {
            Parent = parent;
            // Parent.Model must already be set, because it is used to fill this fresh DTO through
            // Inject.
            model = new();
            Parent.Model.Inject(model);
            Avatar = Parent.Avatar;
            Status = TaskStatuses.Success;
        }

        public override async Task RefreshAsync()
        {
            Status = TaskStatuses.Working;

            await base.RefreshAsync();

            // Member info is only built when a profile is cached locally; otherwise MemberInfo
            // stays null and saving skips it, as it does when the questionnaire did not load.
            if (await ProfileDataSource.Instance.GetLocalAsync() is not null && OrganizationHasMemberQuestions)
            {
                MemberInfo = new();
                await MemberInfo.RefreshAsync();
                // The questionnaire page is switched to edit mode so the loaded answers can be
                // changed in place.
                MemberInfo.Questionnaire?.Page.Edit();
            }

            // A new interests editor is built on each refresh, and it loads the tags the user
            // already has.
            UserInterests = new UserInterestsViewModel
            {
                EditorType = UserInterestsViewModel.EditorTypes.SidebarModal,
                LoadExistingTags = true
            };

            UserInterests.Saved += async (sender, args) =>
            {
                // After interests are saved elsewhere in the editor, the remote profile is fetched
                // again so cached profile data picks up the change.
                await ProfileDataSource.Instance.GetRemoteAsync();
            };

            await UserInterests.FetchAsync();

            Status = TaskStatuses.Success;

            // UpdateProperties runs after Status is reset, so bindings see the new MemberInfo and
            // UserInterests objects together with the finished state.
            UpdateProperties();
        }

        public Command UpdatePasswordCommand
        {
            get
            {
                return new(() =>
                {
                    return;
                });
            }
        }

        public Command SaveCommand
        {
            get
            {
                return new(async () =>
                {
                    // The Working check blocks a second tap while a save is in flight. The finally
                    // block always restores Success, so the guard cannot stay locked.
                    if (Status == TaskStatuses.Working)
                        return;
                    Status = TaskStatuses.Working;

                    try
                    {
                        // The profile is sent first. Member info and interests are still saved
                        // afterwards even if this returns null, but the parent is then left
                        // untouched.
                        UserProfileDTO result = await App.Instance.Client.UpdateProfileAsync(model);

                        var memberInfoUpdateSuccess = true;
                        var memberInterestsUpdateSuccess = true;

                        // The questionnaire check keeps SaveMemberInfo from running when member
                        // info was never built or failed to load.
                        if (OrganizationHasMemberQuestions && MemberInfo?.Questionnaire is not null)
                        {
                            memberInfoUpdateSuccess = await SaveMemberInfo();
                        }

                        if (UserInterests is not null)
                        {
                            memberInterestsUpdateSuccess = await UserInterests.SaveUserInterestsAsync();
                        }

                        // Only a full success replaces the parent's model, switches back to the
                        // Profile tab and refreshes the home screen's profile progress.
                        if (result is not null && memberInfoUpdateSuccess && memberInterestsUpdateSuccess)
                        {
                          Parent.Model = result;
                          Parent.Tab = ProfileViewModel.Tabs.Profile;
                          App.Instance.ViewModel.Home.UpdateProfileProgressStatusView();
                          Parent.UpdateProperties();
                        }
                    }
                    catch (Exception e)
                    {
                        e.Log();
                        // Any exception from the three saves ends in this one generic toast. A
                        // save that simply returns false shows no toast from this method.
                        EventAggregatorService.Instance.SendMessage(new ToastEventModel()
                        {
                            Title = "Profile could not be saved.",
                            Description = "An error occurred. Please try again.",
                            Type = ToastType.Error,
                            Icon = "times.png"
                        });
                    }
                    finally
                    {
                        Status = TaskStatuses.Success;
                        UpdateProperties();
                    }
                });
            }
        }

        public Command UploadCommand
        {
            get
            {
                return new(async () =>
                {
                    // The previous avatar is kept so it can be restored if the picker or the
                    // upload fails.
                    var oldAvatar = Avatar;

                    try
                    {
                        var image = await MediaSystem.Instance.GetImageAsync();

                        if(image is not null)
                        {
                            // The new image is shown on both screens before the upload starts, so
                            // the user sees it at once.
                            Avatar = image;
                            Parent.Avatar = Avatar;

                            UpdateProperties();
                            Parent.UpdateProperties();

                            var response = await App.Instance.Client.UpdateProfilePhotoAsync(
                                new UpdateProfilePhotoDTO
                                {
                                    PhotoFilename = image,
                                    ProfilePhotoBase64 = await MediaSystem.Instance.LoadBase64Async(image)
                                }
                            );

                            if(response is null)
                            {
                                // A null response from the upload is treated as failure, and the
                                // earlier image is shown again.
                                Avatar = oldAvatar;
                            }
                        }
                    }
                    catch
                    {
                        Avatar = oldAvatar;
                    }

                    // This runs whether the upload succeeded, failed or was cancelled, so the
                    // parent always ends with the same avatar as this editor.
                    Parent.Avatar = Avatar;
                    Parent.UpdateProperties();
                    UpdateProperties();
                });
            }
        }

        /// <summary>
        /// The caller must make sure MemberInfo and its Questionnaire are not null. It returns true
        /// only when the answers pass validation and the server reports success.
        /// </summary>
        public async Task<bool> SaveMemberInfo()
        {
            if (!await MemberInfo.Validate())
            {
                // A validation failure returns false without a toast here, leaving any messages to
                // MemberInfo.Validate.
                return false;
            }

            var response = await MemberInfo.Questionnaire.ToResponseAsync();

            var saveResponse = await App.Instance.Client.UpdateMemberInfo(response);
            
            if (saveResponse is not null && saveResponse.IsSuccess)
            {
                // The saved questionnaire object is shared with the Lifeplan view model, so that
                // screen shows the new answers without reloading.
                App.Instance.ViewModel.Lifeplan.MemberInfo = MemberInfo;
                return true;
            }

            EventAggregatorService.Instance.SendMessage(new ToastEventModel()
            {
                Title = "Member info could not be saved.",
                Description = saveResponse?.ErrorMessage ?? "An error occurred. Please try again.",
                Type = ToastType.Error,
                Icon = "times.png"
            });
            return false;
        }
    }
}
