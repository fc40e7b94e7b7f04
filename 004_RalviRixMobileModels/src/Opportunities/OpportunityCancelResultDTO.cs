namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// Named Success, not IsSuccess, unlike the other results.
    /// </summary>
    public class OpportunityCancelResultDTO
    {
        public bool Success { get; set; }
    }
}
