/*
 * Lists three content kinds, story, comment and user, valued 10, 20 and 30, each with a Display
 * name.
 */
namespace RalviRix.Interfaces.Enums
{
    using System.ComponentModel.DataAnnotations;

    public enum BlockedContentType
    {
        [Display(Name = "Story")]
        Story = 10,
        [Display(Name = "Comment")]
        Comment = 20,
        [Display(Name = "User")]
        User = 30
    }
}
