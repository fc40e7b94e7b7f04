/*
 * A story as read back: its text, author, optional project link, organization, images, similar
 * stories and comments without replies.
 */
using RalviRix.Mobile.Models.Comments;
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Stories
{
    /// <summary>
    /// A story; Images starts empty so readers need no null check. UserID is the author.
    /// </summary>
    public class StoryDTO
    {
        public int StoryID { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Snippet { get; set; }
        public string Author { get; set; }
        /// <summary>
        /// UserID and ProjectId are nullable, so a story may have no linked user or no linked
        /// project.
        /// </summary>
        public int? UserID { get; set; }
        public string UserAvatarUrl { get; set; }
        public DateTime DateCreated { get; set; }
        public int? ProjectId { get; set; }
        public string ProjectName { get; set; }
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string Url { get; set; }
        public string DefaultImage { get; set; }
        public bool CanManage { get; set; }
        public IEnumerable<StoryImageDTO> Images { get; set; } = new List<StoryImageDTO>();
        /// <summary>
        /// SimilarStories and Comments have no default and stay null unless set, unlike Images.
        /// </summary>
        public IEnumerable<StoryDTO> SimilarStories { get; set; }
        public IEnumerable<CommentWithoutRepliesDTO> Comments { get; set; }
    }
}
