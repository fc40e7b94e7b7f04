/*
 * Carries the tag IDs to set; the list starts empty rather than null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Account
{
    public class UpdateTagsDTO
    {
        [Required]
        public IEnumerable<int> TagIds { get; set; } = new List<int>();
    }
}
