using RalviRix.Mobile.Models.Questionnaires;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// Registers one attendee, with the answers to both application forms.
    /// </summary>
    public class OpportunityRegisterDTO : OpportunityUpdateTimeSlotsDTO
    {
        public QuestionnaireResponseDTO MasterApplicationAnswers { get; set; }
        public QuestionnaireResponseDTO OpportunityApplicationAnswers { get; set; }
    }
}
