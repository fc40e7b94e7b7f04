namespace RalviRix.Mobile.Models.Stories
{
    /// <summary>
    /// An uploaded image; a story refers to it by MediaID alone.
    /// </summary>
    public class StoryImageDTO
    {
        public int? MediaID { get; set; }
        public string Url { get; set; }
    }
}
