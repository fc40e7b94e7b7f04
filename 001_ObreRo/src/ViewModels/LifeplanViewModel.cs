/*
 * Loads the signed-in user's lifeplan screen: the local profile, a member-info questionnaire (only
 * when the lifeplan tab is enabled and the host organization has published member-info questions)
 * and an interests editor, and reports how complete the profile is. FetchAsync replaces both child
 * view models on every call, so edit mode is read before they are rebuilt and reapplied
 * afterwards. Editing runs in order: EditMemberInfoCommand opens the questionnaire for editing and
 * snapshots interests, then CancelEditCommand reverts both or SaveMemberInfoCommand validates,
 * uploads answers and saves interests. Status plus UpdateProperties tell bindings when work is
 * busy, ready or failed.
 */
using System;
using System.Threading.Tasks;
using OneAtATime.Common;
using ObreRo.Enums;
using ObreRo.Services;
using OneAtATime.Common.Enums;
using ObreRo.Models;
using ObreRo.Views;
using RedCorners.Forms;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using Xamarin.Forms;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Questionnaires;
using RedCorners.Helpers;
using System.Linq;

namespace ObreRo.ViewModels
{
    public class LifeplanViewModel : BindableModel
    {
        public UserProfileDTO Profile => DataSources.ProfileDataSource.Instance.GetLocal();

        public string Title { get; set; }
        public ImageSource Avatar { get; set; }
        public MemberInfoViewModel MemberInfo { get; set; }
        public UserInterestsViewModel UserInterests { get; private set; }
        public bool ShowLogo { get; set; }
        public bool IsEdit { get; set; }

        public bool OrganizationHasLifeplan =>
            AppConfig.EnabledTabs.Contains(AppTab.Lifeplan) && DataSources.HostOrganizationDataSource.Instance.GetLocal().HasPublishedMemberInfoQuestions;

        /// <summary>
        /// Compares with a 0.01 tolerance rather than equality because the ratio is a
        /// floating-point division.
        /// </summary>
        public bool IsProfileComplete => Math.Abs(ProfileCompletedRatio - 1.0) < 0.01;
        /// <summary>
        /// Counts answered answerable questions plus one point for at least three tags, over
        /// answerable questions plus one, capped at 1; e.g. 4 questions, 3 answered, 2 tags gives
        /// 3/5 = 0.6. With no questionnaire only tags count, so the ratio is 0 or 1; a null Profile
        /// scores no tag point.
        /// </summary>
        public double ProfileCompletedRatio =>
            Math.Min(((OrganizationHasLifeplan && MemberInfo.Questionnaire != null ? MemberInfo.Questionnaire.AnswerableQuestions.Count(q => q.HasResponse) : 0) + (Profile?.Tags.Count() >= 3 ? 1 : 0)) / ((OrganizationHasLifeplan && MemberInfo.Questionnaire != null ? MemberInfo.Questionnaire.AnswerableQuestions.Count : 0) + 1d), 1);

        public async override Task RefreshAsync()
        {
            await FetchAsync();
        }

        /// <summary>
        /// isStatModeOnly only reaches MemberInfo.FetchAsync; the interests editor always loads in
        /// full.
        /// </summary>
        public async Task FetchAsync(bool isStatModeOnly = false)
        {
            Status = RedCorners.Models.TaskStatuses.Busy;
            await base.RefreshAsync();

            if (Profile != null)
            {
                Avatar = Profile.PhotoUrl;
                Title = $"{Profile.FirstName} {Profile.LastName}";

                // We need to store our state of edit or not as it will be wiped out by the refresh...
				bool isEditMode = this.IsEdit;

                if (OrganizationHasLifeplan)
                {
                    // A new instance each fetch, so any unsaved questionnaire answers from before
                    // the refresh are discarded.
                    MemberInfo = new MemberInfoViewModel();
                    await MemberInfo.FetchAsync(isStatModeOnly);
                }

                UserInterests = new UserInterestsViewModel()
                {
                    EditorType = UserInterestsViewModel.EditorTypes.SidebarModal,
                    LoadExistingTags = true
                };
                await UserInterests.FetchAsync();

                // Only the questionnaire page is reopened for editing; interests are not
                // snapshotted again here.
                if (isEditMode)
                {
                    if (OrganizationHasLifeplan)
                    {
                        MemberInfo.Questionnaire?.Page.Edit();
                    }
                }
                // Runs after both children have loaded because the home progress view depends on
                // their data.
                App.Instance.ViewModel.Home.UpdateProfileProgressStatusView();
            }

            // Ready is set even when no local profile exists, so the screen is never left busy.
            Status = RedCorners.Models.TaskStatuses.Ready;
            UpdateProperties();
        }

        /// <summary>
        /// The property builds a new Command on every read; the bool argument decides whether the
        /// logo is shown while editing.
        /// </summary>
        public Command<bool> EditMemberInfoCommand =>
            new Command<bool>(showLogo =>
            {
                ShowLogo = showLogo;

                if (OrganizationHasLifeplan)
                {
                    MemberInfo.Questionnaire?.Page.Edit();
                }

                // So we can revert if we cancel
                UserInterests.Snapshot();

                IsEdit = true;
                UpdateProperties();
            });

        public Command CancelEditCommand =>
            new Command(() =>
            {
                // The questionnaire is reverted and its edit flag cleared together so the page
                // leaves edit mode unchanged.
                if (OrganizationHasLifeplan && MemberInfo.Questionnaire != null)
                {
                    MemberInfo.Questionnaire.Page.Revert();
                    MemberInfo.Questionnaire.IsEditMode = false;
                }

                UserInterests.RevertToSnapshot();

                IsEdit = false;
                UpdateProperties();
            });

        public Command SaveMemberInfoCommand =>
            new Command(async () =>
            {
                // Status changes are posted to the UI thread because this body continues after
                // awaits.
                App.Instance.RunOnUI(() =>
                {
                    Status = RedCorners.Models.TaskStatuses.Busy;
                    UpdateProperties();
                });

                bool successUpdateMemberInfo = true;
                if (OrganizationHasLifeplan && MemberInfo.Questionnaire != null)
                {
                    // A failed validation stops here, leaving edit mode on and interests unsaved.
                    if (!await MemberInfo.Validate())
                    {
                        App.Instance.RunOnUI(() =>
                        {
                            Status = RedCorners.Models.TaskStatuses.Ready;
                            UpdateProperties();
                        });
                        return;
                    }
                    var responseMemberInfo = await App.Instance.Client.UpdateMemberInfo(await MemberInfo.Questionnaire.ToResponseAsync());
                    // A null or unsuccessful reply marks failure but still lets interests be saved
                    // below.
                    if (responseMemberInfo == null || !responseMemberInfo.IsSuccess)
                    {
                        successUpdateMemberInfo = false;
                    }
                }

                var successUpdateUserInterests = await UserInterests.SaveUserInterestsAsync();

                // Edit mode ends only when both saves succeed; otherwise it stays on so the user
                // can retry.
                if (successUpdateMemberInfo && successUpdateUserInterests)
                {
                    if (OrganizationHasLifeplan && MemberInfo.Questionnaire != null)
                    {
                        MemberInfo.Questionnaire.IsEditMode = false;
                    }

                    IsEdit = false;
                    Status = RedCorners.Models.TaskStatuses.Ready;
                    UpdateProperties();
                    App.Instance.ViewModel.Home.UpdateProfileProgressStatusView();
                }
                else
                {
                    Status = RedCorners.Models.TaskStatuses.Error;

                    // The error toast is raised through the event aggregator rather than shown
                    // directly.
                    EventAggregatorService.Instance.SendMessage(new ToastEventModel()
                    {
                        Title = "Member info could not be saved.",
                        Description = $"An error occurred. Please try again.",
                        Type = ToastType.Error,
                        Icon = "times.png",
                    });
                }
            });

        /// <summary>
        /// Refreshes only when arriving from another tab; when logged out, canExecute opens the
        /// login page and returns false, blocking the show.
        /// </summary>
        public Command ShowCommand =>
            new Command(
                execute: () =>
                {
                    if (App.Instance.ViewModel.PreviousTab != MainViewModel.Tabs.Lifeplan)
                    {
                        Refresh();
                    }
                },
                canExecute: () =>
                {
                    if (App.Instance.IsLoggedIn)
                    {
                        return true;
                    }
                    else
                    {
                        App.Instance.ShowLoginPage();
                        return false;
                    }
                });
    }
}
