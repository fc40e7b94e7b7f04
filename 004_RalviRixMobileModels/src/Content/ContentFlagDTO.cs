/*
 * Flags one content item by ID and type, with an optional reason of at most 500 characters.
 */
using RalviRix.Interfaces.Enums;
using System;

namespace RalviRix.Mobile.Models.Content
{
    public class ContentFlagDTO
    {
        public int ContentID { get; set; }
        public FlaggedContentType Type { get; set; }
        
        [System.ComponentModel.DataAnnotations.MaxLength(500)]
        public string Reason { get; set; }
    }
}
