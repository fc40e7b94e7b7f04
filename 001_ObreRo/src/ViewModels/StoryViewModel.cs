/*
 * Presents one story for binding: its fields, photos, similar stories and comments, plus the
 * commands a reader or manager can run on it. Data comes in through Model, whose setter copies a
 * StoryDTO into flat properties via LoadModel. Refresh fetches the current user's profile and then
 * the story from the API, and feeds the result back through Model. A menu choice opens a sidebar
 * prompt dialog, and that dialog's OK command calls the API. On success, block and delete close
 * the modal page, show a toast and run RefreshParentCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using ObreRo.DataSources;
using ObreRo.Enums;
using ObreRo.Interfaces;
using ObreRo.Models;
using ObreRo.Services;
using ObreRo.Views;
using RedCorners;
using RedCorners.Forms;
using RedCorners.Models;
using RestSharp;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Stories;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class StoryViewModel : BindableModel
    {
        /// <summary>
        /// Backing field for Model, written only by LoadModel, so setting Model always re-derives
        /// every flat property from the DTO.
        /// </summary>
        private StoryDTO _model;
        private int _selectedPhotoIndex;
        /// <summary>
        /// Profile of the signed-in user, fetched in FetchStoryDetailsAsync. It stays null when
        /// logged out, which hides the flag and block actions and leaves CurrentUserId null on
        /// comments.
        /// </summary>
        private UserProfileDTO _currentUserProfile;
        private PromptDialogViewModel _promptDialogViewModel;

        /// <summary>
        /// Rebuilt on every read so the fourth entry carries the current Author. LoadActions and
        /// MoreActionsCommand refer to entries by position 0 to 5, so reordering this array changes
        /// which command each label runs.
        /// </summary>
        private string[] AllStoryActions
        {
            get
            {
                return new[]
                {
                    "Share story",
                    "Flag story",
                    "Block story",
                    $"Block {Author}",
                    "Edit story",
                    "Delete story"
                };
            }
        }

        public int Id { get; set; }
        public int? UserId { get; set; }
        public string UserAvatarUrl { get; set; }
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public int? ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string Author { get; set; }
        public string Message { get; set; }
        public string Slug { get; set; }
        public string Snippet { get; set; }
        public string CoverUrl { get; set; }
        public string Url { get; set; }
        public DateTime DateCreated { get; set; }
        public string DateCreatedText { get; set; }
        public bool CanManage { get; set; }
        public StoriesViewModel Parent { get; set; }
        /// <summary>
        /// Invoked after a block or delete succeeds. Similar stories created in LoadModel get this
        /// instance's Refresh here.
        /// </summary>
        public Action RefreshParentCallback { get; set; }

        public int NumberOfComments { get; set; }
        public string NumberOfCommentsText { get; set; }

        public bool IsLoggedIn => Settings.Instance.Authorization != null;
        public bool? AllowedContentPosting => App.Instance.AllowedContentPosting;

        public string CurrentUserProfileUrl => _currentUserProfile?.PhotoUrl;

        public string NewComment { get; set; }

        public int SelectedPhotoIndex
        {
            get => _selectedPhotoIndex;
            set => SetProperty(ref _selectedPhotoIndex, value);
        }

        /// <summary>
        /// The getter returns null when Media is null or the index is past the end, e.g. three
        /// photos and SelectedPhotoIndex 3. The setter maps a photo not in Media (IndexOf gives -1)
        /// to index 0.
        /// </summary>
        public MediaViewModel SelectedPhoto
        {
            get => Media is null || Media.Count <= SelectedPhotoIndex ? null : Media[SelectedPhotoIndex];
            set => SelectedPhotoIndex = Math.Max(0, Media.IndexOf(value));
        }

        public int MediaCount => Media.Count;
        public bool HasDots => MediaCount > 1;

        /// <summary>
        /// Setting runs LoadModel, which replaces media, similar stories and comments, not just the
        /// backing field.
        /// </summary>
        public StoryDTO Model
        {
            get => _model;
            set => LoadModel(value);
        }

        public PromptDialogViewModel PromptDialogViewModel
        {
            get => _promptDialogViewModel;
            set => SetProperty(ref _promptDialogViewModel, value);
        }

        /// <summary>
        /// Hides the base Title and is shown until a model is loaded.
        /// </summary>
        public new string Title { get; set; } = "Undefined Story";
        public List<MediaViewModel> Media { get; set; } = new List<MediaViewModel>();
        public List<StoryViewModel> SimilarStories { get; set; } = new List<StoryViewModel>();
        public InfiniteScrollingObservableCollection<CommentViewModel> Comments { get; set; } = new InfiniteScrollingObservableCollection<CommentViewModel>();

        /// <summary>
        /// Only the id is known here; Model stays null until Refresh loads the story.
        /// </summary>
        public StoryViewModel(int storyId)
        {
            Id = storyId;
            PromptDialogViewModel = new PromptDialogViewModel();
        }

        /// <summary>
        /// Setting Model here fills every field and the comment list from the DTO without a fetch.
        /// </summary>
        public StoryViewModel(StoryDTO storyDto)
        {
            Id = storyDto.StoryID;
            Model = storyDto;
            PromptDialogViewModel = new PromptDialogViewModel();
        }

        /// <summary>
        /// Copies the DTO into plain auto-properties that raise no change notifications, so the
        /// view sees them only after a later UpdateProperties, as FetchStoryDetailsAsync does.
        /// Images must not be null. SimilarStories may be, which leaves SimilarStories null.
        /// </summary>
        private void LoadModel(StoryDTO storyDto)
        {
            _model = storyDto;
            Id = storyDto.StoryID;
            Author = storyDto.Author;
            Title = storyDto.Title;
            Message = storyDto.Message;
            Snippet = storyDto.Snippet;
            DateCreated = storyDto.DateCreated;
            DateCreatedText = storyDto.DateCreated.ToString("MMM d, yyyy");
            ProjectId = storyDto.ProjectId;
            ProjectName = storyDto.ProjectName;
            OrganizationId = storyDto.OrganizationId;
            OrganizationName = storyDto.OrganizationName;
            UserId = storyDto.UserID;
            UserAvatarUrl = storyDto.UserAvatarUrl;
            Url = storyDto.Url;
            CoverUrl = storyDto.DefaultImage;
            CanManage = storyDto.CanManage;

            // Each image becomes a MediaViewModel holding only its id and URL. SelectedPhotoIndex
            // is not reset, so if the new list is shorter SelectedPhoto returns null.
            Media = storyDto.Images.Select(image => new MediaViewModel { MediaId = image.MediaID, Url = image.Url }).ToList();
            // Each similar story calls back into this story's Refresh after it is blocked or
            // deleted.
            SimilarStories = storyDto.SimilarStories?.Select(similarStoryDto => new StoryViewModel(similarStoryDto) { RefreshParentCallback = Refresh }).ToList();

            // Comments is cleared and refilled in place rather than replaced, so the bound
            // collection instance stays the same.
            if (Comments.Count > 0)
                Comments.Clear();

            // Each comment gets this story's dialog, the sidebar opener and RefreshCommand, so
            // deleting, refreshing or blocking from a comment reloads the whole story.
            // CurrentUserId comes from _currentUserProfile, which is why the profile is fetched
            // before the story.
            if (storyDto.Comments != null)
                Comments.InsertRange(storyDto.Comments?.Select(commentDto =>
                    new CommentViewModel(commentDto)
                    {
                        CurrentUserId = _currentUserProfile?.UserId,
                        OpenSidebarDialog = OpenSidebarDialog,
                        PromptDialogViewModel = PromptDialogViewModel,
                        RefreshParentCommand = RefreshCommand,
                        OnDeleteCommand = RefreshCommand,
                        OnBlockUser = RefreshCommand
                    }));

            // Counts only the comments in this DTO. For 0 the text is "No comments", for 1 "1
            // comment", for 3 "3 comments".
            NumberOfComments = Comments.Count;
            NumberOfCommentsText = NumberOfComments > 0 ? $"{NumberOfComments} {(NumberOfComments == 1 ? "comment" : "comments")}" : "No comments";
            RaisePropertyChanged(nameof(NumberOfComments));
        }

        /// <summary>
        /// Share is always offered. Flag, block story and block author need a known author id, a
        /// loaded profile whose UserId differs from it, and AllowedContentPosting true. Edit and
        /// delete need CanManage and AllowedContentPosting true. When AllowedContentPosting is null
        /// or false, only Share is returned.
        /// </summary>
        private List<string> LoadActions()
        {
            var list = new List<string> { AllStoryActions[0] };
            if (UserId != null && _currentUserProfile != null)
            {
                if (UserId != _currentUserProfile.UserId)
                {
                    if (AllowedContentPosting.HasValue)
                    {
                        if (AllowedContentPosting.Value)
                        {
                            list.Add(AllStoryActions[1]);
                            list.Add(AllStoryActions[2]);
                            list.Add(AllStoryActions[3]);
                        }
                    }
                }
            }

            if (CanManage)
            {
                if (AllowedContentPosting.HasValue)
                {
                    if (AllowedContentPosting.Value)
                    {
                        list.Add(AllStoryActions[4]);
                        list.Add(AllStoryActions[5]);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The fetch is started without awaiting it. Status is set to Ready right away, and the
        /// fetch, run on the UI thread that owns Comments, then sets Loading, followed by Ready or
        /// Error.
        /// </summary>
        public override sealed void Refresh()
        {
            Status = TaskStatuses.Ready;
            // FetchStoryDetailsAsync is passed as a Func<Task> and the returned task is discarded;
            // failures are handled inside it.
            _ = Device.InvokeOnMainThreadAsync(FetchStoryDetailsAsync);
        }

        private async Task FetchStoryDetailsAsync()
        {
            try
            {
                Status = TaskStatuses.Loading;

                // Refresh the current user's profile
                if (IsLoggedIn)
                {
                    // Loaded before the story so LoadModel can stamp CurrentUserId on comments and
                    // LoadActions can compare user ids.
                    _currentUserProfile = await ProfileDataSource.Instance.GetAsync(true);
                    _currentUserProfile.PhotoUrl = _currentUserProfile.PhotoUrl;
                }

                // A null result counts as an error, and any exception from either call also ends
                // in Error.
                var storyData = await App.Instance.Client.StoryDetailsAsync(Id);

                if (storyData != null)
                {
                    Model = storyData;
                    Status = TaskStatuses.Ready;
                }
                else
                    Status = TaskStatuses.Error;
            }
            catch (Exception)
            {
                Status = TaskStatuses.Error;
            }

            finally
            {
                // Runs on success and failure alike, so the view re-reads the properties LoadModel
                // set.
                UpdateProperties();
            }
        }

        /// <summary>
        /// Each read creates a new Command. It opens a fresh StoryViewModel over the current Model
        /// in a modal page. Parent and RefreshParentCallback are kept, so block and delete from the
        /// detail page still reach the list. Its Refresh starts the fetch without holding up the
        /// page.
        /// </summary>
        [ManualUpdate]
        public Command SelectCommand => new Command(() =>
        {
            var storyViewModel = new StoryViewModel(Model)
            {
                Parent = Parent,
                RefreshParentCallback = RefreshParentCallback
            };

            var storyDetailsPage = new ContentPage2
            {
                Content = new StoryDetailsView { BindingContext = storyViewModel }
            };

            storyViewModel.Refresh();

            App.Instance.ShowModalPage(storyDetailsPage);
        });

        /// <summary>
        /// Shows the actions from LoadActions. Cancel or a dismissed sheet returns a value not in
        /// that list and ends here. The choice is matched back against AllStoryActions by text, so
        /// the labels must stay distinct.
        /// </summary>
        [ManualUpdate]
        public Command MoreActionsCommand => new Command(async () =>
        {
            var actions = LoadActions();
            var choice = await App.Instance.MainPage.DisplayActionSheet("Story actions", "Cancel", null, actions.ToArray());
            if (actions.All(x => x != choice))
                return;

            if (choice == AllStoryActions[0])
                ShareCommand.Execute(null);

            else if (choice == AllStoryActions[1])
                OpenFlagStoryDialogCommand();

            else if (choice == AllStoryActions[2])
                OpenBlockStoryDialogCommand();

            else if (choice == AllStoryActions[3])
                OpenBlockUserDialogCommand();

            else if (choice == AllStoryActions[4])
                EditStoryCommand.Execute(null);

            else if (choice == AllStoryActions[5])
                OpenDeleteStoryDialogCommand();
        });

        /// <summary>
        /// Clears any unsent draft before opening the comments sidebar.
        /// </summary>
        [ManualUpdate]
        public Command ShowStoryCommentsCommand => new Command(() =>
        {
            NewComment = "";
            ShowSideBarCommand.Execute(null);

            // Assigns the same instance back to Comments; the property raises no change
            // notification of its own.
            Comments = Comments;
        });

        /// <summary>
        /// Does nothing unless NewComment.HasValue() is true. A null result or IsSuccess false
        /// shows an alert and keeps the draft. On success the draft is cleared and Refresh reloads
        /// the story with the new comment. The finally block sets Ready on every path, including
        /// the early return.
        /// </summary>
        [ManualUpdate]
        public Command PostNewCommentCommand => new Command(async () =>
        {
            if (!NewComment.HasValue())
                return;

            try
            {
                Status = TaskStatuses.Loading;

                SimpleApiResultDTO resultDto = await App.Instance.Client.PostNewCommentAsync(Id, NewComment);

                // True when the API returned nothing or reported failure; a successful result
                // passes.
                if (resultDto == null || resultDto is not null and { IsSuccess: false })
                {
                    App.Instance.DisplayAlert("Error", "Could not post a new comment.", "OK");
                    return;
                }

                NewComment = "";
                Refresh();
            }
            catch (ApiException)
            {
                App.Instance.DisplayAlert("Error", "Could not post a new comment.", "OK");
            }
            finally
            {
                Status = TaskStatuses.Ready;
            }
        });

        /// <summary>
        /// Does nothing when the story has no ProjectId. Otherwise the page is shown before its
        /// view model starts loading.
        /// </summary>
        [ManualUpdate]
        public Command ShowOpportunityDetails => new Command(() =>
        {
            if (ProjectId.HasValue)
            {
                var opportunityViewModel = new OpportunityViewModel(ProjectId.Value);
                var opportunityDetailsPage = new ContentPage2
                {
                    Content = new OpportunityDetailsView { BindingContext = opportunityViewModel }
                };

                App.Instance.ShowModalPage(opportunityDetailsPage);
                opportunityViewModel.Refresh();
            }
        });
        
        /// <summary>
        /// iOS goes through the platform IShareService from DependencyService; other platforms use
        /// Xamarin.Essentials text sharing. Any exception falls back to the two-argument
        /// Share.RequestAsync with the same title and URL.
        /// </summary>
        [ManualUpdate]
        private Command ShareCommand => new Command(async () =>
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    await DependencyService.Get<IShareService>().ShowShareSheet(Title, Url, null);
                }
                else
                {
                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Title = Title,
                        Text = Url
                    });
                }
            }
            catch (Exception)
            {
                await Share.RequestAsync(Title, Url);
            }
        });

        /// <summary>
        /// Runs as the flag dialog's OK command. By then OpenSidebarDialog has made that dialog the
        /// current PromptDialogViewModel, so PromptText is the reason typed there. Unlike block and
        /// delete, it leaves the page open and does not refresh the parent.
        /// </summary>
        private Command FlagStoryCommand => new Command(async () =>
        {
            try
            {
                var resultDto = await App.Instance.Client.FlagContentAsync(Id, FlaggedContentType.Story,
                    PromptDialogViewModel.PromptText);

                if (resultDto == null || resultDto is not null and { IsSuccess: false })
                {
                    // The server's ErrorMessage is shown when present; otherwise a fixed message.
                    App.Instance.DisplayAlert("Error", resultDto?.ErrorMessage ?? "Could not flag the story.", "OK");
                    return;
                }

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = "Story flagged",
                    Description = "This story has been successfully flagged. Thank you for your input.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not flag the story.", "OK");
            }
        });

        /// <summary>
        /// On success the order is: close the modal details page, show a toast, then refresh the
        /// parent list so the blocked story disappears.
        /// </summary>
        [ManualUpdate]
        private Command BlockStoryCommand => new Command(async () =>
        {
            try
            {
                var resultDto = await App.Instance.Client.BlockContentAsync(Id, BlockedContentType.Story);

                if (resultDto == null || resultDto is not null and { IsSuccess: false })
                {
                    App.Instance.DisplayAlert("Error", "Could not block the story.", "OK");
                    return;
                }

                App.Instance.PopModal();

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = "Story blocked",
                    Description = "This story has been successfully blocked and you won't see it anymore.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });

                RefreshParentCallback?.Invoke();
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not block the story.", "OK");
            }
        });

        /// <summary>
        /// UserId.Value is read without a check. This command is opened only from the Block author
        /// entry, which LoadActions adds only when UserId is not null.
        /// </summary>
        [ManualUpdate]
        private Command BlockUserCommand => new Command(async () =>
        {
            try
            {
                var resultDto = await App.Instance.Client.BlockContentAsync(UserId.Value, BlockedContentType.User);

                if (resultDto == null || resultDto is not null and { IsSuccess: false })
                {
                    App.Instance.DisplayAlert("Error", "Could not block the user.", "OK");
                    return;
                }

                App.Instance.PopModal();

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = "User blocked",
                    Description = "User has been successfully blocked. You won't see any of the user's content anymore.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });

                RefreshParentCallback?.Invoke();
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not block the user.", "OK");
            }
        });

        /// <summary>
        /// Same success path as blocking: close the modal, show a toast, refresh the parent.
        /// </summary>
        [ManualUpdate]
        private Command DeleteStoryCommand => new Command(async () =>
        {
            try
            {
                var resultDto = await App.Instance.Client.DeleteStoryAsync(Id);

                if (resultDto == null || resultDto is not null and { IsSuccess: false })
                {
                    App.Instance.DisplayAlert("Error", "Could not delete the story.", "OK");
                    return;
                }

                App.Instance.PopModal();

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = "Story deleted",
                    Description = "The story has been successfully deleted.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });

                RefreshParentCallback?.Invoke();
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not delete the story.", "OK");
            }
        });

        /// <summary>
        /// The reason text is required and limited to 500 characters; the dialog's OK runs
        /// FlagStoryCommand.
        /// </summary>
        private void OpenFlagStoryDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Flag",
                OnOkCommand = FlagStoryCommand,
                Title = "Flag story as inappropriate",
                ShowPromptText = true,
                PromptPlaceholder = "Reason for flagging",
                PromptRequired = true,
                PromptMaxLength = 500,
                PromptFieldName = "reason"
            });
        }

        /// <summary>
        /// A confirmation with no text field; OK runs BlockStoryCommand.
        /// </summary>
        private void OpenBlockStoryDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Block",
                OnOkCommand = BlockStoryCommand,
                Title = "Block story",
                Message = "Are you sure you want to block this story? You won't see it anymore.",
                ShowPromptText = false
            });
        }

        /// <summary>
        /// Builds the edit form from the cached fields instead of refetching. Message line endings
        /// are normalised to CRLF, e.g. "a\nb" becomes "a\r\nb" while an existing "\r\n" is kept.
        /// All modals are closed before the page is pushed onto the main navigation. The images are
        /// copied in only after the push, with IsBusy true until they and the item state are in
        /// place.
        /// </summary>
        private Command EditStoryCommand => new Command(async () =>
        {
            App.Instance.ViewModel.Tab = MainViewModel.Tabs.Stories;
            var vm = new NewStoryViewModel
            {
                // adding refresh callback from stories view
                Parent = App.Instance.ViewModel.Stories,

                // assigning cached values to the story to edit
                StoryId = Id,
                Opportunity = ProjectId == null ? null : new OpportunityViewModel(ProjectId.Value) { Title = ProjectName },
                Message = System.Text.RegularExpressions.Regex.Replace(Message, @"\r?\n", "\r\n"),
                Title = Title,
                IsLoadingImages = false,
                IsBusy = true,
                IsModal = false,
            };
                   
            vm.Opportunity?.Refresh();
            await App.Instance.PopAllModals();
            var newStoryPage = new NewStoryPage { BindingContext = vm };
            vm.Refresh();
            // Refreshes the stories list that the edit form reports back to.
            vm.Parent.Refresh();
            await App.Instance.MainPage.Navigation.PushAsync(newStoryPage);
            // assigning cached values to the story to edit
            foreach (var item in Media)
            {
                vm.ImageItems.Add(new DraggableMediaItemModel(item));
            }
            vm.ImageItems.UpdateItemsState();
            vm.UpdateProperties();
            vm.IsBusy = false; 
        });

        /// <summary>
        /// A confirmation with no text field; OK runs DeleteStoryCommand.
        /// </summary>
        private void OpenDeleteStoryDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Delete",
                OnOkCommand = DeleteStoryCommand,
                Title = "Delete story",
                Message = "Are you sure you want to delete this story? It will be removed and you won't see it anymore.",
                ShowPromptText = false
            });
        }

        /// <summary>
        /// The title uses the current Author; OK runs BlockUserCommand.
        /// </summary>
        private void OpenBlockUserDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Block",
                OnOkCommand = BlockUserCommand,
                Title = $"Block {Author}",
                Message = "Are you sure you want to block this user? You won't see them anymore.",
                ShowPromptText = false
            });
        }

        /// <summary>
        /// Replacing PromptDialogViewModel through SetProperty raises a change, so the view binds
        /// the new dialog before it is shown. Comments receive this method as OpenSidebarDialog, so
        /// they share the one dialog slot with the story's own actions.
        /// </summary>
        public void OpenSidebarDialog(PromptDialogViewModel dialogViewModel)
        {
            PromptDialogViewModel = dialogViewModel;
            PromptDialogViewModel.ShowSideBarCommand.Execute(null);
            PromptDialogViewModel.UpdateProperties();
        }
    }
}
