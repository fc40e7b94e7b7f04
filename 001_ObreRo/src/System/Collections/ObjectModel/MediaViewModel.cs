namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Declared in the System.Collections.ObjectModel namespace rather than a ObreRo one.
    /// </summary>
    public class MediaViewModel
    {
        public int? MediaId { get; set; }

        public string Url { get; set; }
    }
}
