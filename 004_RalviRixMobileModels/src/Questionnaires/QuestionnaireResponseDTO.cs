/*
 * Answers to one form: its FormId plus one QuestionResponseDTO per answer.
 */
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Questionnaires
{
    public class QuestionnaireResponseDTO
    {
        public int FormId { get; set; }
        public List<QuestionResponseDTO> Answers { get; set; }
    }
}
