/*
 * A tag listed in CategoryDTO.Tags, with its id, name and photo URL.
 */
namespace RalviRix.Mobile.Models.Categories
{
    public class CategoryTagDTO
    {
        public int TagId { get; set; }
        public string Name { get; set; }
        public string PhotoUrl { get; set; }
    }
}
