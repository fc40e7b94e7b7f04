/*
 * Describes a discussion with its comment counts, pinned count, last-read comment and activity
 * time, and defines a paging filter whose defaults ask for page 1 with 10 items per page.
 */
using System;

namespace RalviRix.Mobile.Models.Discussion
{
    public class DiscussionDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool AllowDiscussions { get; set; }

        public int CommentsCount { get; set; }
        public int PinnedCommentsCount { get; set; }
        public int? LastReadCommentID { get; set; }
        public int? NewCommentsCount { get; set; }
        public DateTime? LastDiscussionActivityTime { get; set; }

        public bool CanManage { get; set; }

    }

    public class DiscussionFilter
    {
        public int PageSize { get; set; } = 10;
        public int Page { get; set; } = 1;
    }
}
