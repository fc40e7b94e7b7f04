/*
 * Pairs a tag's TagId with its Name; OpportunityDTOBase.Tags lists these.
 */
namespace RalviRix.Mobile.Models.Opportunities
{
    public class OpportunityTagDTO
    {
        public int TagId { get; set; }
        public string Name { get; set; }
    }
}
