/*
 * Reuses the new-comment fields and checks, including the 4000-character limit.
 */
namespace RalviRix.Mobile.Models.Comments
{
    public class EditCommentDTO : AddCommentDTO
    {}
}
