/*
 * Describes one comment with its author details and permission flags, and derives a display name
 * and a short summary from the stored fields.
 */
using System;

namespace RalviRix.Mobile.Models.Comments
{
    public class CommentWithoutRepliesDTO
    {
        public string FirstName;
        public string LastName;
        public string Prefix;
        public string ProfilePic;
        public string FacebookID;
        public string Email;

        public int CommentID { get; set; }
        public int StoryID { get; set; }
        public int ProjectID { get; set; }
        public int UserID { get; set; }
        public string Author
        {
            get
            {
                // Adds the prefix and a space only when a prefix is set: "Dr", "John", "Smith"
                // gives "Dr John Smith", and an empty prefix gives "John Smith".
                return (string.IsNullOrEmpty(Prefix) ? "" : Prefix + " ") + FirstName + " " + LastName;
            }
        }
        public string UserAvatarUrl { get; set; }
        public string Message { get; set; }
        public bool CanManage { get; set; }
        public bool CanPin { get; set; }
        public string Summary
        {
            get
            {
                // Message must be non-null when Summary is read; an 81-character message becomes
                // its first 80 characters plus "...".
                return Message.Length > 80 ? Message.Substring(0, 80) + "..." : Message;
            }
        }
        public DateTime DateCreated { get; set; }
        public int? ParentId { get; set; }
        public bool IsPinned { get; set; }
        public bool Active { get; set; }
    }
}
