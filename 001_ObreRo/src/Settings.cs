/*
 * Persisted app state in one static instance: first-start flag, stored login, posting permission,
 * nested answers keyed by integers, and the server choice.
 */
using System.Collections.Generic;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Enums;
using RalviRix.Mobile.Models.Questionnaires;

namespace ObreRo
{
    public class Settings
    {
        public bool FirstAppStart { get; set; } = true;

        public LoginResultDTO Authorization { get; set; }

        public bool? AllowedContentPosting { get; set; }

        public Dictionary<int, Dictionary<int, QuestionResponseDTO>> QuestionAnswers { get; set; } = new();

        public bool UseProductionServer { get; set; } = true;
        

        /// <summary>
        /// Has no initializer, so it is null until assigned; Vars falls back to production while it
        /// is null.
        /// </summary>
        public static Settings Instance { get; set; }
    }
}
