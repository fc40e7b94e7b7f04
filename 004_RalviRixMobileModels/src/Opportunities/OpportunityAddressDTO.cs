namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// Where an opportunity takes place; coordinates may be missing.
    /// </summary>
    public class OpportunityAddressDTO
    {
        public string Name { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
