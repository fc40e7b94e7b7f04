/*
 * Story states numbered 0 to 4; Shared, being zero, is the default.
 */
namespace RalviRix.Interfaces.Enums
{
    using System.ComponentModel.DataAnnotations;

    public enum StoryStatus
    {
        Shared = 0,
        Flagged = 1,
        Removed = 2,
        WaitingForReview = 3,
        Rejected = 4
    }
}
