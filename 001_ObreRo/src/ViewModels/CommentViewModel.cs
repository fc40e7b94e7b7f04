/*
 * Wraps one comment received from the API for display and offers its actions menu: flag, block the
 * comment, block its author, and remove. Each constructor copies the DTO into properties through
 * LoadModel, then LoadActions decides which action labels the current user sees from ownership and
 * the CanManage flag. MoreActionsCommand shows those labels in an action sheet and opens a
 * confirmation dialog through the OpenSidebarDialog delegate; the dialog's OK command calls the
 * API and, on success, posts a toast through EventAggregatorService. The container supplies
 * OpenSidebarDialog, RefreshParentCommand, OnDeleteCommand and OnBlockUser, and OpenSidebarDialog
 * and RefreshParentCommand are invoked without a null check, so they must be set before a user
 * picks an action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using ObreRo.DataSources;
using ObreRo.Enums;
using ObreRo.Models;
using ObreRo.Services;
using RedCorners;
using RedCorners.Forms;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Comments;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class CommentViewModel : BindableModel
    {
        /// <summary>
        /// Labels shown in the action sheet for this comment; rebuilt by LoadActions and matched by
        /// text against AllCommentActions.
        /// </summary>
        private List<string> _commentActions;
        /// <summary>
        /// Maps each comment kind to the lowercase noun used in dialog titles, toasts and error
        /// messages; both constructors fill it.
        /// </summary>
        public Dictionary<CommentType, string> CommentTypeNames;

        /// <summary>
        /// Every possible label in a fixed order; MoreActionsCommand identifies the picked action
        /// by its index here, and the third entry is rebuilt from Author on each read.
        /// </summary>
        private string[] AllCommentActions => new[]
        {
            "Flag comment",
            "Block comment",
            "Block " + Author,
            "Remove comment"
        };

        public CommentType CommentType { get; set; }

        /// <summary>
        /// Throws KeyNotFoundException if CommentType is not one of the three mapped kinds.
        /// </summary>
        public string CommentTypeName => CommentTypeNames[CommentType];

        public int Id { get; set; }
        public int? StoryId { get; set; }
        public int? ProjectId { get; set; }
        public int? ParentCommentId { get; set; }
        public string Author { get; set; }
        public string UserAvatarUrl { get; set; }
        public string Message { get; set; }
        public DateTime DateCreated { get; set; }
        public string DateCreatedHumanizedText { get; set; }
        public int UserId { get; set; }
        public int? CurrentUserId { get; set; }

        /// <summary>
        /// Compares an int with an int?, so it is false whenever no local user id is known.
        /// </summary>
        public bool CurrentUserIsCommentOwner => UserId == CurrentUserId;
        public bool CanManage { get; set; }

        public bool CanPin { get; set; }

        public bool IsLoggedIn => Settings.Instance.Authorization != null;
        public Action<PromptDialogViewModel> OpenSidebarDialog { get; set; }
        /// <summary>
        /// Holds the flag dialog so FlagCommentCommand can read the typed reason from PromptText;
        /// the block and remove dialogs are not stored here.
        /// </summary>
        public PromptDialogViewModel PromptDialogViewModel { get; set; }
        public Command RefreshParentCommand { get; set; }
        public Command OnRefreshCommand { get; set; }
        public Command OnDeleteCommand { get; set; }
        public Command OnBlockUser { get; set; }
        public bool IsPinned { get; set; }

        /// <summary>
        /// Used for story comments, so the kind is fixed to StoryComment before the model and
        /// actions are loaded.
        /// </summary>
        public CommentViewModel(CommentWithoutRepliesDTO commentDto)
        {
            CommentTypeNames = new Dictionary<CommentType, string>
            {
                {CommentType.StoryComment, "comment"},
                {CommentType.DiscussionComment, "message"},
                {CommentType.DiscussionReply, "reply"}
            };
            CommentType = CommentType.StoryComment;
            LoadModel(commentDto);
            LoadActions();
        }

        /// <summary>
        /// CommentType is not assigned here; DiscussionCommentViewModel sets it after this
        /// constructor returns.
        /// </summary>
        public CommentViewModel(CommentWithRepliesDTO commentDto)
        {
            CommentTypeNames = new Dictionary<CommentType, string>
            {
                {CommentType.StoryComment, "comment"},
                {CommentType.DiscussionComment, "message"},
                {CommentType.DiscussionReply, "reply"}
            };
            LoadModel(commentDto);
            LoadActions();
        }

        protected void LoadModel(CommentWithoutRepliesDTO commentDto)
        {
            Id = commentDto.CommentID;
            StoryId = commentDto.StoryID;
            ProjectId = commentDto.ProjectID;
            Author = commentDto.Author;
            Message = commentDto.Message;
            UserAvatarUrl = commentDto.UserAvatarUrl;
            // Reuses the tick count with UTC kind, so the DTO time is taken as UTC whatever kind
            // it carried.
            DateCreated = new DateTime(commentDto.DateCreated.Ticks, DateTimeKind.Utc);
            UserId = commentDto.UserID;
            ParentCommentId = commentDto.ParentId;
            CanManage = commentDto.CanManage;
            CanPin = commentDto.CanPin;
            IsPinned = commentDto.IsPinned;

            // Comments under 45 seconds old are humanized as if exactly 45 seconds old: one
            // created 10 seconds ago gives 10 < 45, so Humanize runs on now minus 45 seconds,
            // while one created 2 minutes ago is humanized from its own DateCreated.
            var now = DateTime.Now.ToUniversalTime();
            DateCreatedHumanizedText = now.Subtract(DateCreated.ToUniversalTime()).TotalSeconds < 45 ? (DateTime.Now.Subtract(TimeSpan.FromSeconds(45))).ToUniversalTime().Humanize() : DateCreated.ToUniversalTime().Humanize();

            // Ownership is decided against the locally stored profile, read each time the model is
            // loaded.
            CurrentUserId = ProfileDataSource.Instance.GetLocal().UserId;
        }

        /// <summary>
        /// Non-owners get flag, block-comment and block-author; owners and managers get remove. For
        /// example, an owner without CanManage sees only "Remove comment", while a manager viewing
        /// someone else's comment sees all four.
        /// </summary>
        private void LoadActions()
        {
            _commentActions = new List<string>();
            if (!CurrentUserIsCommentOwner)
            {
                _commentActions.AddRange(new[]
                {
                    "Flag comment",
                    "Block comment",
                    "Block " + Author
                });
            }

            if (CurrentUserIsCommentOwner || CanManage)
                _commentActions.Add("Remove comment");
        }

        [ManualUpdate]
        public Command MoreActionsCommand
        {
            get
            {
                // A new Command is built on every read of the property.
                return new Command(async () =>
                {
                    var choice = await App.Instance.MainPage.DisplayActionSheet("Comment actions", "Cancel", null,
                        _commentActions.ToArray());
                    // Cancel or dismissing the sheet yields a value outside the list, so nothing
                    // runs.
                    if (_commentActions.All(x => x != choice)) return;

                    // Choices are matched against AllCommentActions by position, so reordering
                    // that array changes which dialog opens.
                    if (choice == AllCommentActions[0]) // Flag comment
                        OpenFlagCommentDialogCommand();
                    else if (choice == AllCommentActions[1]) // Block comment
                        OpenBlockCommentDialogCommand();
                    else if (choice == AllCommentActions[2]) // Block user
                        OpenBlockUserDialogCommand();
                    else if (choice == AllCommentActions[3]) // Delete comment
                        OpenDeleteCommentDialogCommand();
                });
            }
        }

        /// <summary>
        /// Runs as the flag dialog's OK command; it reads the reason from PromptDialogViewModel,
        /// which OpenFlagCommentDialogCommand must have set beforehand.
        /// </summary>
        private Command FlagCommentCommand => new Command(async () =>
        {
            try
            {
                var result = await App.Instance.Client.FlagContentAsync(Id, FlaggedContentType.Comment,
                    PromptDialogViewModel.PromptText);

                // A null result and an unsuccessful one are handled alike; only this command
                // prefers the server's ErrorMessage over the fixed text.
                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error",
                        result?.ErrorMessage ?? "Could not flag the " + CommentTypeName + ".", "OK");
                    return;
                }

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = CommentTypeName.CapitalizeFirstLetter() + " flagged",
                    Description = "This " + CommentTypeName +
                                  " has been successfully flagged. Thank you for your input.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error",
                    e.Message ?? "Could not flag the " + CommentTypeName + ".", "OK");
            }
        });

        [ManualUpdate]
        private Command BlockCommentCommand => new Command(async () =>
        {
            try
            {
                var result =
                    await App.Instance.Client.BlockContentAsync(Id, BlockedContentType.Comment);

                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error", "Could not block the " + CommentTypeName + ".", "OK");
                    return;
                }

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = CommentTypeName.CapitalizeFirstLetter() + " blocked",
                    Description = "This " + CommentTypeName +
                                  " has been successfully blocked and you won't see it anymore.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });

                // A reply makes its parent reload; a top-level comment asks the container, through
                // OnDeleteCommand with its Id, to drop it from the list.
                if (ParentCommentId != null)
                    RefreshParentCommand.Execute(null);
                else
                    OnDeleteCommand?.Execute(Id);
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not block the " + CommentTypeName + ".",
                    "OK");
            }
        });

        [ManualUpdate]
        private Command BlockUserCommand => new Command(async () =>
        {
            try
            {
                // Blocks by the author's user id, not the comment id.
                var result = await App.Instance.Client.BlockContentAsync(UserId, BlockedContentType.User);

                if (result == null || result != null && !result.IsSuccess)
                {
                    App.Instance.DisplayAlert("Error", "Could not block the user.", "OK");
                    return;
                }

                EventAggregatorService.Instance.SendMessage(new ToastEventModel
                {
                    Title = "User blocked",
                    Description =
                        "User has been successfully blocked. You won't see any of the user's content anymore.",
                    Type = ToastType.Success,
                    Icon = "check.png"
                });

                // Hands control to the container-supplied OnBlockUser after the toast; skipped
                // when it is null.
                OnBlockUser?.Execute(null);
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not block the user.", "OK");
            }
        });

        protected Command DeleteCommentCommand => new Command(DeleteComment);

        /// <summary>
        /// Requires StoryId; .Value throws InvalidOperationException for a comment without one.
        /// </summary>
        public async void DeleteComment()
        {
            try
            {
                var result = await App.Instance.Client.DeleteStoryCommentAsync(StoryId.Value, Id);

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
                // After removal the parent view reloads via RefreshParentCommand, which must be
                // set.
                RefreshParentCommand.Execute(null);
            }
            catch (ApiException e)
            {
                App.Instance.DisplayAlert("Error", e.Message ?? "Could not remove the comment.", "OK");
            }
        }

        /// <summary>
        /// The dialog is kept in PromptDialogViewModel so the flag request can later read its
        /// reason text, which is required and limited to 500 characters.
        /// </summary>
        protected void OpenFlagCommentDialogCommand()
        {
            PromptDialogViewModel = new PromptDialogViewModel
            {
                OkButtonTitle = "Flag",
                OnOkCommand = FlagCommentCommand,
                Title = "Flag " + CommentTypeName + " as inappropriate",
                ShowPromptText = true,
                PromptPlaceholder = "Reason for flagging",
                PromptRequired = true,
                PromptMaxLength = 500,
                PromptFieldName = "reason"
            };
            OpenSidebarDialog(PromptDialogViewModel);
        }

        protected void OpenBlockCommentDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Block",
                OnOkCommand = BlockCommentCommand,
                Title = "Block " + CommentTypeName,
                Message = "Are you sure you want to block this " + CommentTypeName +
                          "? You won't see it anymore.",
                ShowPromptText = false
            });
        }

        protected void OpenBlockUserDialogCommand()
        {
            OpenSidebarDialog(new PromptDialogViewModel
            {
                OkButtonTitle = "Block",
                OnOkCommand = BlockUserCommand,
                Title = "Block " + Author,
                Message = "Are you sure you want to block this user? You won't see them anymore.",
                ShowPromptText = false
            });
        }

        /// <summary>
        /// Binds DeleteCommentCommand, which is not virtual, so from this method it always runs the
        /// story-comment delete, even on a subclass instance.
        /// </summary>
        public void OpenDeleteCommentDialogCommand()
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
    }
}
