/*
 * Adds nothing, so IsSuccess and ErrorMessage from SimpleApiResultDTO carry the outcome.
 */
namespace RalviRix.Mobile.Models.Opportunities
{
    public class OpportunityRegisterResultDTO : SimpleApiResultDTO
    {
    }
}
