/*
 * Extends OpportunityDTOBase with the detail fields: contact and link strings, registration state,
 * two questionnaires, meetings, time slots and four text lists.
 */
using RalviRix.Mobile.Models.Questionnaires;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// Full opportunity details. Photos and the four lists start empty so readers need no null
    /// check; a non-empty ExternalRegistrationUrl replaces registering in the app.
    /// </summary>
    public class OpportunityDTO : OpportunityDTOBase
    {
        public string Description { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string WebsiteUrl { get; set; }
        public string ExternalRegistrationUrl { get; set; }
        public string PostponedMessage { get; set; }
        public string VirtualInstructions { get; set; }
        public string VirtualLink { get; set; }
        public bool AllowDiscussions { get; set; }
        /// <summary>
        /// This is the opportunity-wide count; each OpportunityTimeSlotDTO carries its own
        /// PeopleRegistered.
        /// </summary>
        public int PeopleRegistered { get; set; }
        public bool RegistrationOpen { get; set; }
        public string RegistrationClosedReason { get; set; }
        /// <summary>
        /// Either questionnaire may be null, and QuestionnaireDTO.Questions may be null too, so
        /// readers check both levels.
        /// </summary>
        public QuestionnaireDTO MasterApplication { get; set; }
        public QuestionnaireDTO OpportunityApplication { get; set; }
        /// <summary>
        /// Unlike Photos and the four lists, Meetings and TimeSlots have no initializer, so they
        /// are null unless set; check before iterating.
        /// </summary>
        public IEnumerable<OpportunityMeetingDTO> Meetings { get; set; }
        public IEnumerable<OpportunityTimeSlotDTO> TimeSlots { get; set; }
        public IEnumerable<OpportunityPhotoDTO> Photos { get; set; } = new List<OpportunityPhotoDTO>();
        public IEnumerable<string> PreparationList { get; set; } = new List<string>();
        public IEnumerable<string> PrerequisiteList { get; set; } = new List<string>();
        public IEnumerable<string> ResponsibilitiesList { get; set; } = new List<string>();
        public IEnumerable<string> RestrictionsList { get; set; } = new List<string>();
    }
}
