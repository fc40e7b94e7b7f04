/*
 * Runs the discussion screen for one opportunity: it pages in comments, loads the discussion
 * details and pinned comments, and lets the user post, reply, remove or re-pin messages. Refresh
 * resets paging and hands FetchMoreCommentsAsync to the Comments list as its page loader. It then
 * fetches comments, details and pinned comments in that order. Each fetch is skipped when the user
 * is not logged in, writes its outcome to Status and ends with UpdateProperties. Posting a
 * top-level comment pulls in new comments from _lastFetchedCommentId onward. Refresh and delete
 * callbacks from individual comments keep Comments, PinnedComments and SelectedComment in step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Humanizer;
using ObreRo.Enums;
using System.Collections.Generic;
using RedCorners.Forms;
using RalviRix.Mobile.Api.Client;
using Xamarin.Forms;
using ObreRo.Models;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Comments;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Discussion;
using ObreRo.Views;
using ObreRo.Services;
using RedCorners;
using ObreRo.DataSources;

namespace ObreRo.ViewModels
{
    public class OpportunityDiscussionViewModel : BindableModel
    {
        /// <summary>
        /// Loaded in Refresh only when the user is logged in, so it stays null otherwise and
        /// CurrentUserProfileUrl falls back to an empty string.
        /// </summary>
        private UserProfileDTO _currentUserProfile;

        /// <summary>
        /// Taken from the first result of page 1 and then from the first item of each new-comments
        /// batch, and passed to the new-comments request; it is 0 until page 1 returns results.
        /// </summary>
        private int _lastFetchedCommentId;

        public OpportunityDiscussionViewModel()
        {
            PromptDialogViewModel = new PromptDialogViewModel();
        }

        public int OpportunityId { get; set; }

        public string OpportunityName { get; set; }

        public int OpportunityParticipantsCount { get; set; }

        /// <summary>
        /// For example, 1 gives "1 participant" and both 0 and 5 take the plural form, as in "5
        /// participants".
        /// </summary>
        public string OpportunityParticipantsCountString => OpportunityParticipantsCount == 1
            ? "1 participant"
            : $"{this.OpportunityParticipantsCount} participants";


        public bool AllowDiscussions { get; set; }

        public bool CanManage { get; set; }

        /// <summary>
        /// Every fetch checks this; when it is false they do nothing except call UpdateProperties.
        /// </summary>
        public bool IsLoggedIn => Settings.Instance.Authorization != null;

        public string CurrentUserProfileUrl => _currentUserProfile?.PhotoUrl ?? "";

        public int Count => Comments?.Count ?? 0;

        public int PinnedCommentCount => PinnedComments?.Count ?? 0;

        public string PinnedCommentCountString => PinnedCommentCount == 1
            ? "1 pinned message"
            : $"{PinnedCommentCount} pinned messages";

        public DateTime? LastDiscussionActivityTime { get; set; }

        /// <summary>
        /// The true argument makes Humanizer treat the stored time as UTC when it compares it with
        /// now.
        /// </summary>
        public string LastDiscussionActivityTimeString => !LastDiscussionActivityTime.HasValue
            ? "No activity"
            : $"Last active {LastDiscussionActivityTime.Humanize(true, null, System.Globalization.CultureInfo.InvariantCulture)}";

        public int NewCommentsCount { get; set; }

        /// <summary>
        /// Next page number for FetchMoreCommentsAsync. Refresh resets it to 1, and it goes up only
        /// after a page with results, so a failed request asks for the same page again.
        /// </summary>
        private int page = 1;

        public InfiniteScrollingObservableCollection<DiscussionCommentViewModel> Comments { get; set; } =
            new InfiniteScrollingObservableCollection<DiscussionCommentViewModel>
            {
                IsReverse = true
            };

        public InfiniteScrollingObservableCollection<DiscussionCommentViewModel> PinnedComments { get; set; } =
            new InfiniteScrollingObservableCollection<DiscussionCommentViewModel>
            {
                IsReverse = true
            };

        public string NewCommentsCountStringShort => $"{NewCommentsCount} new";

        /// <summary>
        /// Only the noun phrase, so the view pairs it with NewCommentsCountStringShort; 1 gives
        /// "new message", any other count gives "new messages".
        /// </summary>
        public string NewCommentsCountString => NewCommentsCount == 1
            ? "new message"
            : "new messages";

        public bool IsEmpty => Count == 0;

        public bool HasItems => Count > 0;
        /// <summary>
        /// Once set, FetchMoreCommentsAsync returns at once; only Refresh clears it.
        /// </summary>
        public bool IsEverythingLoaded { get; private set; }

        public string NewComment { get; set; }

        public bool NotifyAll { get; set; }

        public string NewReplyComment { get; set; }

        public bool IsLoadingNewComment { get; set; }

        public bool IsLoadingNewReplyComment { get; set; }

        /// <summary>
        /// The comment whose reply sidebar is open. ReplyToComment and ReplyToPinnedComment set it,
        /// a successful reply refreshes it, and OnCommentDelete clears it when that comment is
        /// removed.
        /// </summary>
        public DiscussionCommentViewModel SelectedComment { get; set; }


        /// <summary>
        /// A bare BindableModel used only for its sidebar commands; OpenPinnedComments shows it.
        /// </summary>
        public BindableModel PinnedCommentsSidebar { get; set; } = new BindableModel();

        private PromptDialogViewModel _promptDialogViewModel;

        public PromptDialogViewModel PromptDialogViewModel
        {
            get => _promptDialogViewModel;
            set => SetProperty(ref _promptDialogViewModel, value);
        }

        public override void Refresh()
        {
            base.Refresh();

            // Paging must restart before the list is cleared and the loader reinstalled, or the
            // next load would ask for a page past the first.
            page = 1;
            IsEverythingLoaded = false;

            Comments.Clear();

            Comments.LoadMoreFunc = FetchMoreCommentsAsync;

            // Runs on the UI thread, since the fetches change the bound lists. The profile is
            // loaded before the discussion so CurrentUserProfileUrl has a value when the
            // properties update.
            _ = Device.InvokeOnMainThreadAsync(async () =>
            {
                if (IsLoggedIn)
                {
                    _currentUserProfile = await ProfileDataSource.Instance.GetAsync(true);
                    _currentUserProfile.PhotoUrl = _currentUserProfile.PhotoUrl;
                }

                await FetchDiscussionAsync();

                // Leaves an Error set by any of the fetches in place; otherwise marks the screen
                // Ready.
                if (Status != RedCorners.Models.TaskStatuses.Error)
                    Status = RedCorners.Models.TaskStatuses.Ready;
            });
        }

        /// <summary>
        /// Starts a background reload of the details, such as the new-message count and last
        /// activity, and does not wait for it before handling back navigation.
        /// </summary>
        public override bool OnBack()
        {
            _ = Task.Run(async () => { await FetchDiscussionDetailsAsync(); });

            return base.OnBack();
        }

        /// <summary>
        /// These run one after another: comments first, then details, then the pinned list.
        /// </summary>
        private async Task FetchDiscussionAsync()
        {
            await FetchMoreCommentsAsync();
            await FetchDiscussionDetailsAsync();
            await FetchPinnedCommentsAsync();
        }

        /// <summary>
        /// Fetched values are applied on the UI thread, and a null discussion sets Error. When the
        /// server sends no NewCommentsCount, the previous count is kept.
        /// </summary>
        public async Task FetchDiscussionDetailsAsync()
        {
            try
            {
                if (IsLoggedIn)
                {
                    var discussion = await App.Instance.Client.OpportunityDiscussionAsync(OpportunityId);


                    App.Instance.RunOnUI(() =>
                    {
                        if (discussion != null)
                        {
                            AllowDiscussions = discussion.AllowDiscussions;
                            CanManage = discussion.CanManage;

                            if (discussion.NewCommentsCount != null)
                            {
                                NewCommentsCount = discussion.NewCommentsCount.Value;
                            }

                            LastDiscussionActivityTime = discussion.LastDiscussionActivityTime;

                            UpdateProperties();

                            Status = RedCorners.Models.TaskStatuses.Ready;
                        }
                        else
                        {
                            Status = RedCorners.Models.TaskStatuses.Error;
                        }
                    });
                }
            }
            catch (Exception)
            {
                Status = RedCorners.Models.TaskStatuses.Error;
            }
            finally
            {
                UpdateProperties();
            }
        }

        private async Task FetchMoreCommentsAsync()
        {
            if (IsEverythingLoaded)
            {
                return;
            }

            try
            {
                if (IsLoggedIn)
                {
                    var comments = await App.Instance.Client.OpportunityDiscussionCommentsAsync(
                        OpportunityId,
                        page);

                    if (comments != null && comments.Results != null)
                    {
                        Status = RedCorners.Models.TaskStatuses.Ready;

                        // Marks the end of paging when the server reports 0 records, returns an
                        // empty page, or returns every record at once (for example, TotalRecords
                        // 12 with 12 results on page 1).
                        if (comments.PageInfo.TotalRecords == 0
                            || comments.Results.Count == 0
                            || comments.PageInfo.TotalRecords == comments.Results.Count)
                        {
                            IsEverythingLoaded = true;
                        }

                        if (comments.Results.Count > 0)
                        {
                            var viewModels = comments.Results.Select(
                                commentDto => new DiscussionCommentViewModel(commentDto, this));

                            // The first page replaces whatever the list holds and fixes the
                            // baseline id that FetchNewCommentsAsync sends.
                            if (page == 1)
                            {
                                Comments.Clear();

                                _lastFetchedCommentId = comments.Results[0].CommentID;
                            }

                            Comments.InsertRange(viewModels);

                            page++;

                            Status = RedCorners.Models.TaskStatuses.Ready;
                        }
                    }
                    else
                    {
                        Status = RedCorners.Models.TaskStatuses.Error;
                    }
                }
            }
            catch (Exception)
            {
                Status = RedCorners.Models.TaskStatuses.Error;
            }
            finally
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Always replaces the whole pinned list instead of paging it; a null response sets Error
        /// and leaves the old list in place.
        /// </summary>
        private async Task FetchPinnedCommentsAsync()
        {
            try
            {
                if (IsLoggedIn)
                {
                    var comments = await App.Instance.Client
                        .OpportunityDiscussionPinnedCommentsAsync(OpportunityId);

                    // An empty pinned list clears the old PinnedComments.
                    if (comments != null)
                    {
                        Status = RedCorners.Models.TaskStatuses.Ready;

                        var viewModels = comments.Select(
                            commentDto => new DiscussionCommentViewModel(commentDto, this));

                        PinnedComments.Clear();

                        PinnedComments.InsertRange(viewModels);

                        Status = RedCorners.Models.TaskStatuses.Ready;
                    }
                    else
                    {
                        Status = RedCorners.Models.TaskStatuses.Error;
                    }
                }
            }
            catch (Exception)
            {
                Status = RedCorners.Models.TaskStatuses.Error;
            }
            finally
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Requests comments from _lastFetchedCommentId onward and inserts them at the start of
        /// Comments. It moves the marker to the first returned item so the same batch is not
        /// requested twice.
        /// </summary>
        private async Task FetchNewCommentsAsync()
        {
            try
            {
                if (IsLoggedIn)
                {
                    var comments = await App.Instance.Client
                        .OpportunityDiscussionNewCommentsAsync(OpportunityId, _lastFetchedCommentId);

                    if (comments != null)
                    {
                        Status = RedCorners.Models.TaskStatuses.Ready;

                        if (comments.Count > 0)
                        {
                            var viewModels = comments.Select(
                                commentDto => new DiscussionCommentViewModel(commentDto, this));

                            _lastFetchedCommentId = comments[0].CommentID;

                            Comments.InsertRangeAtStart(viewModels);
                        }
                    }
                    else
                    {
                        Status = RedCorners.Models.TaskStatuses.Error;
                    }
                }
            }
                            
            catch (Exception)
            {
                 // do nothing here because it is a background job. 
            }
            finally
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command. A null parentCommentId posts a
        /// top-level comment from NewComment with the NotifyAll choice; a value posts
        /// NewReplyComment as a reply to that comment with notification off.
        /// </summary>
        public Command<int?> PostNewCommentCommand => new Command<int?>(async parentCommentId =>
        {
            // Returns without posting when the text for the chosen mode is empty; the text for the
            // other mode is not checked.
            if (
                !parentCommentId.HasValue && !NewComment.HasValue()
                || parentCommentId.HasValue && !NewReplyComment.HasValue()
            )
            {
                return;
            }

            try
            {
                SimpleApiResultDTO result = null;
                if (parentCommentId.HasValue)
                {
                    IsLoadingNewReplyComment = true;
                    UpdateProperties();

                    result = await App.Instance.Client.PostOpportunityDiscussionCommentAsync(OpportunityId,
                        NewReplyComment,
                        parentCommentId, false
                    );
                }
                else
                {
                    IsLoadingNewComment = true;
                    UpdateProperties();

                    result = await App.Instance.Client.PostOpportunityDiscussionCommentAsync(OpportunityId, NewComment,
                        null, NotifyAll);
                }

                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error", result?.ErrorMessage ?? "Could not post a new comment.", "OK");
                }
                else
                {
                    NewComment = "";
                    NotifyAll = false;
                    NewReplyComment = "";

                    // A reply only reloads the selected comment. A top-level post fetches the new
                    // comments and then tells the view to scroll to the end.
                    if (parentCommentId.HasValue)
                    {
                        SelectedComment.RefreshCommand.Execute(null);
                        UpdateProperties();
                    }
                    else
                    {
                        await FetchNewCommentsAsync();
                        MessagingCenter.Send(this, "OpportunityDiscussionView_ScrollToEnd");
                    }
                }
            }
            catch (Exception)
            {
                App.Instance.DisplayAlert("Error", "Could not post a new comment.", "OK");
            }

            // Both loading flags are cleared after every attempt, including failures shown as
            // alerts, so the inputs become usable again.
            IsLoadingNewComment = false;
            IsLoadingNewReplyComment = false;
            UpdateProperties();
        });

        public Command ReplyToCommentCommand => new Command<int>(ReplyToComment);

        public Command ReplyToPinnedCommentCommand => new Command<int>(ReplyToPinnedComment);

        /// <summary>
        /// Looks the id up only in Comments. If it is not found, SelectedComment becomes null but
        /// the sidebar still opens.
        /// </summary>
        private void ReplyToComment(int commentId)
        {
            NewReplyComment = "";

            SelectedComment = Comments.FirstOrDefault(c => c.Id == commentId);

            ShowSideBarCommand.Execute(null);
        }

        private void ReplyToPinnedComment(int commentId)
        {
            NewReplyComment = "";

            SelectedComment = PinnedComments.FirstOrDefault(c => c.Id == commentId);

            ShowSideBarCommand.Execute(null);
        }

        /// <summary>
        /// Replaces the current dialog model, which raises its change through SetProperty, before
        /// showing that dialog's sidebar.
        /// </summary>
        public void OpenSidebarDialog(PromptDialogViewModel dialogViewModel)
        {
            PromptDialogViewModel = dialogViewModel;
            PromptDialogViewModel.ShowSideBarCommand.Execute(null);
            PromptDialogViewModel.UpdateProperties();
        }

        /// <summary>
        /// Clears any text typed earlier and binds a new discussion view to this view model. It
        /// runs OnStart and Refresh before showing the page modally.
        /// </summary>
        public Command OpenDiscussionCommand => new Command(() =>
        {
            NewComment = "";
            NewReplyComment = "";
            NotifyAll = false;

            var parentView = new ContentPage2 { Content = new OpportunityDiscussionView { BindingContext = this } };

            OnStart();
            Refresh();

            App.Instance.ShowModalPage(parentView);
        });

        public Command MoreActionsCommand => new Command(async () =>
        {
            var actions = new[]
            {
                "Remove discussion"
            };

            var choice = await App.Instance.MainPage.DisplayActionSheet(
                "Discussion actions",
                "Cancel",
                null,
                actions);

            // Returns on Cancel or a dismissed sheet, since neither result matches an action
            // title.
            if (actions.All(x => x != choice))
            {
                return;
            }

            if (choice == actions[0])
            {
                OpenDeleteDiscussionDialogCommand();
            }
        });

        /// <summary>
        /// The dialog's OK button runs DeleteProjectDiscussionCommand, so nothing is deleted until
        /// the user confirms.
        /// </summary>
        public void OpenDeleteDiscussionDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Remove",
                OnOkCommand = DeleteProjectDiscussionCommand,
                Title = "Remove discussion",
                Message = "Are you sure you want to remove the discussion for this project? " +
                          "This action cannot be undone.",
                ShowPromptText = false
            });
        }

        protected Command DeleteProjectDiscussionCommand => new Command(DeleteProjectDiscussion);

        /// <summary>
        /// On success it shows a success toast and calls Refresh to reload comments, details and
        /// pinned comments. Failed results and ApiException messages are shown as alerts.
        /// </summary>
        public async void DeleteProjectDiscussion()
        {
            try
            {
                var result = await App.Instance.Client.DeleteProjectDiscussionAsync(OpportunityId);

                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error",
                        result?.ErrorMessage ?? "Could not remove the discussion for this project.", "OK");
                }
                else
                {
                    EventAggregatorService.Instance.SendMessage(new ToastEventModel
                    {
                        Title = "Project discussion removed",
                        Description = "Discussion for project has been successfully removed.",
                        Type = ToastType.Success,
                        Icon = "check.png"
                    });

                    Refresh();
                }
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not remove the project discussion.", "OK");
            }
        }

        /// <summary>
        /// Can run only while no top-level comment is being posted, so NotifyAll cannot change
        /// during a post that has already read it.
        /// </summary>
        [ManualUpdate]
        public Command ToggleNotifyAll => new Command(
            () =>
            {
                NotifyAll = !NotifyAll;

                UpdateProperties();
            },
            () => !IsLoadingNewComment
        );

        public Command OpenPinnedComments => new Command(() =>
        {
            PinnedCommentsSidebar.ShowSideBarCommand.Execute(null);

            // The pinned view is told to scroll to its end after the sidebar is shown.
            MessagingCenter.Send(this, "DiscussionPinnedCommentsView_ScrollToEnd");
        });

        /// <summary>
        /// Swaps the refreshed comment into Comments by id and then brings PinnedComments in line
        /// with its IsPinned flag.
        /// </summary>
        public Command<DiscussionCommentViewModel> OnCommentRefresh => new Command<DiscussionCommentViewModel>(async comment =>
        {
            var commentIndex = Comments.ToList().FindIndex(c => c.Id == comment.Id);
            if (commentIndex != -1)
            {
                Comments[commentIndex] = comment;
            }

            var pinnedCommentIndex = PinnedComments.ToList().FindIndex(c => c.Id == comment.Id);
            // Three cases: a listed comment that is still pinned is replaced, a listed comment
            // that is no longer pinned is removed, and a newly pinned comment causes the whole
            // pinned list to be fetched again.
            if (pinnedCommentIndex != -1 && comment.IsPinned)
            {
                PinnedComments[pinnedCommentIndex] = comment;
            }
            else if (pinnedCommentIndex != -1 && !comment.IsPinned)
            {
                PinnedComments.RemoveAt(pinnedCommentIndex);
            }
            else if (comment.IsPinned)
            {
                await FetchPinnedCommentsAsync();
            }

            UpdateProperties();
        });

        /// <summary>
        /// Removes the id from both lists. If the deleted comment is the one being replied to, it
        /// also closes the reply sidebar and clears SelectedComment.
        /// </summary>
        public Command<int> OnCommentDelete => new Command<int>(commentId =>
        {
            var commentIndex = Comments.ToList().FindIndex(c => c.Id == commentId);
            if (commentIndex != -1)
            {
                Comments.RemoveAt(commentIndex);
            }

            var pinnedCommentIndex = PinnedComments.ToList().FindIndex(c => c.Id == commentId);
            if (pinnedCommentIndex != -1)
            {
                PinnedComments.RemoveAt(pinnedCommentIndex);
            }

            if (SelectedComment?.Id == commentId)
            {
                HideSideBarCommand.Execute(null);
                SelectedComment = null;
            }

            UpdateProperties();
        });
    }
}
