/*
 * Names one content item to block by its ID and blocked-content type.
 */
using RalviRix.Interfaces.Enums;
using System;

namespace RalviRix.Mobile.Models.Content
{
    public class ContentBlockDTO
    {
        public int ContentID { get; set; }
        public BlockedContentType Type { get; set; }
    }
}
