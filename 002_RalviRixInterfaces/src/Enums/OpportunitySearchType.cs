/*
 * Opportunity kinds for search filters; All, being zero, is the default value and, unlike the
 * other three, has no Display attribute.
 */
namespace RalviRix.Interfaces.Enums
{
    using System.ComponentModel.DataAnnotations;

    public enum OpportunitySearchType
    {
        All = 0,

        [Display(Name = "One-Time Opportunity")]
        OneTimeOpportunity = 1,

        [Display(Name = "Ongoing Opportunity")]
        OngoingOpportunity = 2,

        [Display(Name = "Long-Term Position")]
        LongTermPosition = 3,
    }
}
