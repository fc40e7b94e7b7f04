/*
 * A new story's Title and Message, optional ProjectId, and a Media list with no default.
 */
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Stories
{
    public class AddStoryDTO
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public int? ProjectId { get; set; }
        public List<StoryImageDTO> Media { get; set; }
    }
}
