/*
 * A section break that carries its question model but no answer fields; loading a value from the
 * model is left wholly to the base class.
 */
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Questionnaires;

namespace ObreRo.ViewModels
{
    public class QuestionSectionBreakViewModel : QuestionViewModelBase
    {

        public QuestionSectionBreakViewModel(QuestionDTO model, int userId) : base(model, userId, false)
        {

        }
        public override void LoadValueFromQuestionDto()
        {
            base.LoadValueFromQuestionDto();
        }
        
    }
}
