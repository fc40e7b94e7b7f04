using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Questionnaires
{
    /// <summary>
    /// A form; Questions may be null when it has none.
    /// </summary>
    public class QuestionnaireDTO
    {
        public int FormId { get; set; }
        public List<QuestionDTO> Questions { get; set; }
    }
}
