/*
 * Meeting formats with All as zero; AnyType and InPerson alias All and Physical.
 */
namespace RalviRix.Interfaces.Enums
{
    public enum OpportunityMeetingType
    {
        All = 0,

        Physical = 1,

        Virtual = 2,

        Hybrid = 3,

        AnyType = All,

        InPerson = Physical
    }
}
