namespace RalviRix.Mobile.Models.Organizations
{
    /// <summary>
    /// The host organization or a partner; HasPublishedMemberInfoQuestions turns on the member
    /// info questionnaire.
    /// </summary>
    public class OrganizationDTO
    {
        public int OrganizationId { get; set; }
        public string Name { get; set; }
        public string LogoUrl { get; set; }
        public string Website { get; set; }
        public string ContactEmail { get; set; }
        public bool IsFeaturedPartner { get; set; }
        public bool HasPublishedMemberInfoQuestions { get; set; }
        public string InterestsVideoUrl { get; set; }
    }
}
