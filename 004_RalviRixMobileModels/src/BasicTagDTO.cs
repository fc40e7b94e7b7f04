namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// TagId shares its id space with category and opportunity tags.
    /// </summary>
    public class BasicTagDTO
    {
        public int TagId { get; set; }
    }
}
