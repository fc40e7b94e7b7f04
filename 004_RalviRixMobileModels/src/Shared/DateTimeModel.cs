namespace RalviRix.Mobile.Models.Shared
{
    /// <summary>
    /// Imported with using static; the app uses none of its members yet.
    /// </summary>
    public static class DateTimeModel
    {
    }
}
