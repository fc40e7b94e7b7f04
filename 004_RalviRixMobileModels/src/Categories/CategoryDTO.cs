using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Categories
{
    /// <summary>
    /// ForUsers marks categories offered as personal interests; Tags starts empty.
    /// </summary>
    public class CategoryDTO
    {
        public int CategoryId { get; set; }
        public string Name { get; set; }
        public string PhotoUrl { get; set; }
        public bool ForUsers { get; set; }
        public IEnumerable<CategoryTagDTO> Tags { get; set; } = new List<CategoryTagDTO>();
    }
}
