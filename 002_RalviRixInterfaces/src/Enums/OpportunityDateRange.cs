/*
 * Three date-range choices; ANY and RANGE are aliases equal to Upcoming and Custom.
 */
namespace RalviRix.Interfaces.Enums
{
    public enum OpportunityDateRange
    {
        Upcoming = 0,

        Past = 1,

        Custom = 2,

        ANY = Upcoming,

        RANGE = Custom
    }
}
