/*
 * Story and comment kinds, valued 10 and 20 like the matching blocked-content kinds.
 */
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Interfaces.Enums
{
    public enum FlaggedContentType
    {
        [Display(Name = "Story")]
        Story = 10,
        [Display(Name = "Comment")]
        Comment = 20
    }
}
