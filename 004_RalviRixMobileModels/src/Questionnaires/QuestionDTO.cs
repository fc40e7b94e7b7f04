using RalviRix.Interfaces.Enums;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Questionnaires
{
    /// <summary>
    /// One form question. Value holds the current answer: the text, the comma-joined option
    /// titles of a multi-select, or a file name.
    /// </summary>
    public class QuestionDTO
    {
        public int QuestionId { get; set; }
        public int FormQuestionId { get; set; }
        public string Name { get; set; }
        public string HelpText { get; set; }
        public QuestionType QuestionType { get; set; }
        public bool Required { get; set; }
        public List<string> Options { get; set; }
        public string Value { get; set; }
    }
}
