/*
 * Holds one level of replies; each reply is a CommentWithoutRepliesDTO, so replies cannot nest
 * further.
 */
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Comments
{
    public class CommentWithRepliesDTO : CommentWithoutRepliesDTO
    {
        public List<CommentWithoutRepliesDTO> Replies { get; set; }
    }
}
