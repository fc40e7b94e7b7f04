/*
 * Backs the create and edit story screen. Refresh loads the signed-in user's profile and the
 * opportunities they have completed, for linking to the story. Commands manage the picked
 * opportunity, a sidebar showing the picker or tips, and an ordered list of images;
 * PostNewStoryCommand validates the text and hands the story to a background task. A null StoryId
 * means a new story; a set one changes the titles, disables opportunity linking and sends stored
 * images by media id. After posting, the fields are reset, the page is popped and the parent
 * stories list is refreshed.
 */
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RedCorners;
using RedCorners.Forms;
using Xamarin.Forms;
using ObreRo.Systems;
using ObreRo.Interfaces;
using OneAtATime.Common.BackgroundTasks;
using ObreRo.DataSources;
using ObreRo.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalviRix.Mobile.Models.Account;
using ObreRo.Models;

namespace ObreRo.ViewModels
{
    public class NewStoryViewModel : BindableModel
    {
        public int? StoryId { get; set; }
        public bool IsNewStory => StoryId == null;
        public string Title { get; set; } = "";
        public string Message { get; set; } = "";

        public OpportunityViewModel Opportunity { get; set; }
        public List<OpportunityViewModel> UserOpportunities { get; set; }
        
        /// <summary>
        /// Order is meaningful: position 0 is where Set as cover photo moves an image.
        /// </summary>
        public DraggableMediaItemObservableCollection ImageItems { get; set; } = new DraggableMediaItemObservableCollection();
        public int ImageItemsCount => ImageItems.Count;

        public string PageTitle => StoryId == null ? "New story" : "Edit story";
        public string PagePostButtonTitle => StoryId == null ? "Post" : "Save";
        
        public StoriesViewModel Parent { get; set; }
        
        public bool IsLoadingImages { get; set; }
        /// <summary>
        /// Cached by Refresh and used to keep only this user's entries from the account
        /// opportunities.
        /// </summary>
        private RalviRix.Mobile.Models.Account.UserProfileDTO _currentUserProfile;
        /// <summary>
        /// 0 selects the opportunity picker in the sidebar and 1 selects the tips.
        /// </summary>
        public int SelectedSidebarIndex { get; set; }

        /// <summary>
        /// Status goes to Processing up front and back to Success in finally, even if a fetch
        /// throws. The list is assigned on the UI thread, and signed-out users get no
        /// opportunities.
        /// </summary>
        public override async void Refresh()
        {
            try
            {
                Status = RedCorners.Models.TaskStatuses.Processing;
                UpdateProperties();

                if (App.Instance.IsLoggedIn)
                {
                    _currentUserProfile = await ProfileDataSource.Instance.GetAsync(true);
                    var accountOpportunities = await App.Instance.Client.GetAccountOpportunitiesAsync();
                    if (_currentUserProfile != null)
                    {
                        App.Instance.RunOnUI(() =>
                        {
                            if (accountOpportunities != null)
                            {
                                // Only opportunities the current user has completed can be linked
                                // to a story. Entries for other users on the account, or with no list,
                                // are skipped.
                                UserOpportunities = accountOpportunities
                                    .Where(x => x.UserId == _currentUserProfile.UserId && x.Opportunities != null)
                                    .SelectMany(x => x.Opportunities)
                                    .Where(x => x?.RegistrationStatus == RegistrationStatus.Completed)
                                    .Select(x => new OpportunityViewModel(x, _currentUserProfile)
                                    {
                                        UserId = _currentUserProfile.UserId,
                                        CoverUrl = x.PictureThumbUrl
                                    })
                                    .ToList();
                            }
                        });
                    }
                }
            }
            finally
            {
                Status = RedCorners.Models.TaskStatuses.Success;
                UpdateProperties();
            }
        }

        [ManualUpdate]
        public Command PostNewStoryCommand => new Command(async () =>
        {
            // Invalid input shows an alert and returns before Status changes.
            if (!IsStoryModelValid()) return;

            try
            {
                Status = RedCorners.Models.TaskStatuses.Processing;
                var bgTaskService = DependencyService.Get<IBackgroundTaskService>();
                // Normalizes line breaks to CRLF without doubling existing ones: "a\nb" and
                // "a\r\nb" both become "a\r\nb".
                var message = System.Text.RegularExpressions.Regex.Replace(Message, @"\r?\n", "\r\n");
                if (StoryId == null)
                {
                    // The request goes to the background service without being awaited, so the
                    // toast reports submission, not completion; new images are sent by local file
                    // path.
                    bgTaskService.DoCreateOrUpdateStoryRequest(null, Title, message, Opportunity?.OpportunityId,
                        ImageItems.Select(i => i.Item.Url).ToArray());

                    EventAggregatorService.Instance.SendMessage(new Models.ToastEventModel
                    {
                        Title = "Story being submitted",
                        Description = "Your story is being submitted. You can continue browsing.",
                        Type = Enums.ToastType.Success,
                        Icon = "check.png"
                    });
                }
                else
                {
                    // Edits never send an opportunity id. Images already stored go by MediaId text
                    // (MediaId 42 becomes "42"), and newly picked images go by local path.
                    bgTaskService.DoCreateOrUpdateStoryRequest(StoryId, Title, message, null,
                        ImageItems.Select(i => i.Item.MediaId == null ? i.Item.Url : i.Item.MediaId.ToString())
                            .ToArray());

                    EventAggregatorService.Instance.SendMessage(new Models.ToastEventModel
                    {
                        Title = "Story updates being saved",
                        Description =
                            "Your story is being updated and the changes will be visible soon. You can continue browsing.",
                        Type = Enums.ToastType.Success,
                        Icon = "check.png"
                    });
                }

                Title = "";
                Message = "";
                Opportunity = null;
                GoBackNavigationCommand.Execute(null);

                await Task.Delay(300); // delay to show confirmation dialog
                // The stories list reloads only when a Parent was set.
                Parent?.Refresh();
            }
            catch (ApiException ex)
            {
                App.Instance.DisplayAlert("Error", ex.Message ?? "Could not post your story.", "OK");
            }
            finally
            {
                Status = RedCorners.Models.TaskStatuses.Success;
            }
        });

        [ManualUpdate]
        public Command ShowOpportunityPickerCommand => new Command(() =>
        {
            // Linking an opportunity is offered only for new stories, which matches the null id
            // sent on edit.
            if (StoryId != null) return;
            SelectedSidebarIndex = 0;
            RaisePropertyChanged(nameof(ShowOpportunityPickerCommand)); // this raises annotated commands to get a refresh
            ShowSideBarCommand.Execute(null);
        });

        [ManualUpdate]
        public Command ShowTipsCommand => new Command(() =>
        {
            SelectedSidebarIndex = 1;
            RaisePropertyChanged(nameof(ShowTipsCommand)); // this raises annotated commands to get a refresh
            ShowSideBarCommand.Execute(null);
        });

        [ManualUpdate]
        public Command<OpportunityViewModel> PickOpportunityCommand => new Command<OpportunityViewModel>((OpportunityViewModel opportunity) =>
        {
            Opportunity = opportunity;
            // Closes the sidebar after the choice so the form is in view again.
            HideSideBarCommand.Execute(null);
            UpdateProperties();
        });

        [ManualUpdate]
        public Command ClearOpportunityCommand => new Command((opportunity) =>
        {
            Opportunity = null;
            UpdateProperties();
        });

        [ManualUpdate]
        public Command PickImagesCommand => new Command(async () =>
        {
            try
            {
                // Each returned path is added once, and only if the file exists, so a photo
                // already in the list is skipped. Any exception shows one generic alert, and the
                // loading flag is cleared afterwards in either case.
                var paths = await MediaSystem.Instance.PickPhotosAsync();
                if (paths != null && paths.Count > 0)
                {
                    IsLoadingImages = true;
                    UpdateProperties();

                    foreach (var filePath in paths)
                    {
                        if (ImageItems.All(i => i.Item.Url != filePath) && File.Exists(filePath))
                            ImageItems.Add(new DraggableMediaItemModel(new MediaViewModel() {Url = filePath}));
                    }
                    ImageItems.UpdateItemsState();
                }
            }
            catch
            {
                App.Instance.DisplayAlert("Error", "Could not add the pictures.", "OK");
            }

            IsLoadingImages = false;
            UpdateProperties();
        });

        [ManualUpdate]
        public Command<int> ShowImageActionsCommand => new Command<int>(async (int imageIndex) =>
        {
            string cancel = "Cancel", cover = "Set as cover photo", remove = "Remove photo";
            var buttons = new string[] {cover, remove};

            var choice = await App.Instance.MainPage.DisplayActionSheet("Image actions", cancel, null, buttons);
            // Cancel, a dismissed sheet, or any result that is not one of the two buttons leaves
            // the images unchanged.
            if (buttons.All(x => x != choice)) return;

            if (choice == cover)
            {
                // Index 0 makes this the first image sent, which the button labels as the cover.
                ImageItems.Move(imageIndex, 0);
                ImageItems.UpdateItemsState();
            }
            else
            {
                ImageItems.RemoveAt(imageIndex);
                ImageItems.UpdateItemsState();
            }
        });

        /// <summary>
        /// Title needs at least 3 characters and Message at least 100, after each passes HasValue.
        /// A 99-character message fails, and only the first failing rule is reported.
        /// </summary>
        bool IsStoryModelValid()
        {
            if (!Title.HasValue() || Title.Length < 3)
            {
                App.Instance.DisplayAlert("Error", "Your title has to be longer than 3 characters.", "OK");
                return false;
            }

            if (!Message.HasValue() || Message.Length < 100)
            {
                App.Instance.DisplayAlert("Error", "Your story has to be longer than 100 characters.", "OK");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The page is always popped before the base result is returned.
        /// </summary>
        public override bool OnBack()
        {
            GoBackNavigationCommand.Execute(null);
            return base.OnBack();
        }

        public Command GoBackNavigationCommand => new Command(() =>
        {
            // PopAsync is started without being awaited, so callers continue before the page has
            // left.
            App.Instance.MainPage.Navigation.PopAsync();
        });
    }
}
