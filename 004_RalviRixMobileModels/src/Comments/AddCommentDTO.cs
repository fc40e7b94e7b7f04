/*
 * Carries a comment's text, which is required and at most 4000 characters, a notify flag, and an
 * optional parent comment ID for replies.
 */
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Comments
{
    public class AddCommentDTO
    {
        [Required, MaxLength(4000, ErrorMessage = "Your comment is too long")]
        public string Message { get; set; }
        public bool Notify { get; set; }
        public int? ParentCommentId { get; set; }
    }
}
