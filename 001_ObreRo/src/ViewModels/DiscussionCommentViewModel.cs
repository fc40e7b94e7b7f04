/*
 * Extends the comment view model for opportunity discussions, where a top-level message carries
 * nested replies that are each wrapped in their own view model. The two-argument constructor
 * copies dialog, refresh and delete callbacks from the OpportunityDiscussionViewModel, then builds
 * the replies, passing several of those callbacks down and using this message's RefreshCommand as
 * each reply's parent refresh. It hides the base action menu, delete command and delete dialog
 * with its own versions so removal goes through the discussion endpoint, and it adds reply and
 * pin/unpin actions. Refresh refetches the message and rebuilds its replies and action list on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObreRo.Enums;
using ObreRo.Models;
using ObreRo.Services;
using RedCorners;
using RedCorners.Forms;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models.Comments;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class DiscussionCommentViewModel : CommentViewModel
    {
        /// <summary>
        /// Labels for this type's action sheet, kept apart from the base list, which the hiding
        /// MoreActionsCommand does not read.
        /// </summary>
        private List<string> _discussionCommentActions;

        public ImageSource ReplyIconSource { get; set; }

        public string ReplyString { get; set; }
        public int RepliesCount { get; set; }
        public List<DiscussionCommentViewModel> Replies { get; set; }
        public Command ReplyToCommentCommand { get; set; }

        /// <summary>
        /// True for any comment with a parent, which also removes the reply and pin actions from
        /// its menu.
        /// </summary>
        public bool IsReply => ParentCommentId != null;

        /// <summary>
        /// Labels in fixed order; MoreActionsCommand picks the action by index, and the last entry
        /// says Unpin or Pin depending on IsPinned when it is read. With CommentTypeName "message"
        /// they read "Reply to message", "Flag message" and so on.
        /// </summary>
        private string[] AllDiscussionCommentActions => new[]
        {
            "Reply to " + CommentTypeName,
            "Flag " + CommentTypeName,
            "Block " + CommentTypeName,
            "Block " + Author,
            "Remove " + CommentTypeName,
            (IsPinned ? "Unpin" : "Pin") + " " + CommentTypeName
        };

        /// <summary>
        /// Reply constructor: callbacks are left for the creator to assign, and LoadActions runs
        /// only after CommentType is set because its labels embed the type name, e.g. "Flag reply".
        /// </summary>
        public DiscussionCommentViewModel(CommentWithoutRepliesDTO commentDto) : base(commentDto)
        {
            CommentType = CommentType.DiscussionReply;
            LoadActions();
        }

        /// <summary>
        /// Top-level message constructor. The base constructor has already loaded the DTO once; the
        /// callbacks are copied first so the second LoadModel call can hand them to every reply.
        /// </summary>
        public DiscussionCommentViewModel(CommentWithRepliesDTO commentDto,
            OpportunityDiscussionViewModel opportunityDiscussionViewModel) : base(commentDto)
        {
            CommentType = CommentType.DiscussionComment;
            ProjectId = opportunityDiscussionViewModel.OpportunityId;
            OpenSidebarDialog = opportunityDiscussionViewModel.OpenSidebarDialog;
            PromptDialogViewModel = opportunityDiscussionViewModel.PromptDialogViewModel;
            ReplyToCommentCommand = opportunityDiscussionViewModel.ReplyToCommentCommand;
            RefreshParentCommand = opportunityDiscussionViewModel.RefreshCommand;
            OnRefreshCommand = opportunityDiscussionViewModel.OnCommentRefresh;
            OnDeleteCommand = opportunityDiscussionViewModel.OnCommentDelete;
            // Blocking a user runs the container's RefreshCommand, the same command used here as
            // RefreshParentCommand.
            OnBlockUser = opportunityDiscussionViewModel.RefreshCommand;
            LoadModel(commentDto);
            LoadActions();
        }

        protected void LoadModel(CommentWithRepliesDTO commentDto)
        {
            base.LoadModel(commentDto);
            // Replies are rebuilt from the DTO on every load; each reply's RefreshParentCommand is
            // this message's RefreshCommand, so removing or blocking a reply reloads its parent.
            Replies = commentDto.Replies.Select(c => new DiscussionCommentViewModel(c)
            {
                OpenSidebarDialog = OpenSidebarDialog,
                PromptDialogViewModel = PromptDialogViewModel,
                RefreshParentCommand = RefreshCommand,
                OnBlockUser = OnBlockUser,
                ProjectId = ProjectId
            }).ToList();
            RepliesCount = Replies.Count;
            // 0 gives "Reply", 1 gives "1 reply", 3 gives "3 replies".
            ReplyString = RepliesCount == 1
                ? "1 reply"
                : RepliesCount == 0
                    ? "Reply"
                    : $"{RepliesCount} replies";
            // The string converts to a file ImageSource; the icon switches once at least one reply
            // exists.
            ReplyIconSource = RepliesCount == 0
                ? "reply"
                : "message_black";
        }

        /// <summary>
        /// Starts a fresh list on each call, so Refresh can run it again without duplicates. Unlike
        /// the base rules, remove depends only on CanManage, not on ownership. Example: another
        /// user's top-level message with CanPin and CanManage both true yields Pin (or Unpin),
        /// Reply to, Flag, Block, Block author and Remove, six entries.
        /// </summary>
        private void LoadActions()
        {
            _discussionCommentActions = new List<string>();
            if (CanPin)
            {
                if (ParentCommentId == null)
                    _discussionCommentActions.Add(AllDiscussionCommentActions[5]);
            }

            if (!IsReply)
                _discussionCommentActions.Add(AllDiscussionCommentActions[0]);
            
            if (!CurrentUserIsCommentOwner)
            {
                _discussionCommentActions.Add(AllDiscussionCommentActions[1]);
                _discussionCommentActions.Add(AllDiscussionCommentActions[2]);
                _discussionCommentActions.Add(AllDiscussionCommentActions[3]);
            }

            if (CanManage)
                _discussionCommentActions.Add(AllDiscussionCommentActions[4]);
        }

        [ManualUpdate]
        public new Command MoreActionsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var choice = await App.Instance.MainPage.DisplayActionSheet(
                        CommentTypeName.CapitalizeFirstLetter() + " actions", "Cancel", null,
                        _discussionCommentActions.ToArray());
                    if (_discussionCommentActions.All(x => x != choice)) return;

                    // Matches by position in AllDiscussionCommentActions; replying is handed to
                    // the container with this comment's Id.
                    if (choice == AllDiscussionCommentActions[0]) // Reply to comment
                        ReplyToCommentCommand.Execute(Id);
                    else if (choice == AllDiscussionCommentActions[1]) // Flag comment
                        OpenFlagCommentDialogCommand();
                    else if (choice == AllDiscussionCommentActions[2]) // Block comment
                        OpenBlockCommentDialogCommand();
                    else if (choice == AllDiscussionCommentActions[3]) // Block user
                        OpenBlockUserDialogCommand();
                    else if (choice == AllDiscussionCommentActions[4]) // Delete comment
                        OpenDeleteCommentDialogCommand();
                    else if (choice == AllDiscussionCommentActions[5]) // Pin comment
                        ToggleCommentPin();
                });
            }
        }

        /// <summary>
        /// Requires ProjectId; reloads this message and its replies into the existing instance
        /// instead of replacing it.
        /// </summary>
        public override async void Refresh()
        {
            try
            {
                var commentWithRepliesDto =
                    await App.Instance.Client.OpportunityDiscussionCommentAsync(ProjectId.Value, Id);

                if (commentWithRepliesDto == null)
                {
                    App.Instance.DisplayAlert("Error", "Could not refresh the " + CommentTypeName + ".", "OK");
                    return;
                }

                LoadModel(commentWithRepliesDto);
                // Actions are rebuilt so the pin label follows the reloaded IsPinned.
                LoadActions();
                // OnRefreshCommand receives this instance; the reply constructor does not set it,
                // so it has to be assigned before a refresh runs.
                OnRefreshCommand.Execute(this);
                UpdateProperties(false);
                MessagingCenter.Send(this, "OpportunityDiscussionView_ScrollToEnd");
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error",
                    e.Message ?? "Could not refresh the " + CommentTypeName + ".", "OK");
            }
        }

        /// <summary>
        /// Hides the base property so this type's dialog binds the discussion delete instead of the
        /// story delete.
        /// </summary>
        [ManualUpdate]
        protected new Command DeleteCommentCommand => new Command(DeleteComment);

        public new async void DeleteComment()
        {
            try
            {
                // Uses ProjectId rather than StoryId, so ProjectId must have a value.
                var result =
                    await App.Instance.Client.DeleteDiscussionCommentAsync(ProjectId.Value, Id);

                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error", "Could not remove the " + CommentTypeName + ".", "OK");
                    return;
                }

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = CommentTypeName.CapitalizeFirstLetter() + " removed",
                    Description = CommentTypeName.CapitalizeFirstLetter() +
                                  " has been successfully removed. You won't see it anymore.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });

                // A reply makes its parent reload; a top-level message asks the container, via
                // OnDeleteCommand with its Id, to drop it.
                if (ParentCommentId != null)
                    RefreshParentCommand.Execute(null);

                else
                    OnDeleteCommand?.Execute(Id);
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not remove the " + CommentTypeName + ".",
                    "OK");
            }
        }

        [ManualUpdate]
        public new void OpenDeleteCommentDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Remove",
                OnOkCommand = DeleteCommentCommand,
                Title = "Remove " + CommentTypeName,
                Message = "Are you sure you want to remove this " + CommentTypeName +
                          "? You can't undo this action.",
                ShowPromptText = false
            });
        }

        /// <summary>
        /// IsPinned still holds the state before the toggle, so the messages name the requested
        /// action: false gives "pinned", true gives "unpinned".
        /// </summary>
        public async void ToggleCommentPin()
        {
            try
            {
                var result =
                    await App.Instance.Client.ToggleDiscussionCommentPinAsync(ProjectId.Value, Id);

                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error", "Could not " + (IsPinned ? "unpin" : "pin") + " the " + CommentTypeName + ".", "OK");
                    return;
                }

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = CommentTypeName.CapitalizeFirstLetter() + " " + (IsPinned ? "unpinned" : "pinned"),
                    Description = CommentTypeName.CapitalizeFirstLetter() +
                                  " has been successfully " + (IsPinned ? "unpinned" : "pinned") + ".",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });
                // IsPinned is not changed in this method; any updated state has to come through
                // RefreshCommand.
                RefreshCommand.Execute(null);
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error",
                    e.Message ?? "Could not " + (IsPinned ? "unpin" : "pin") + " the " + CommentTypeName + ".", "OK");
            }
        }
    }
}
