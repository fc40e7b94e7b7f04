/*
 * A title row at the head of a questionnaire page. It shows the question's Name, or "Questions"
 * when IsNW holds for it, and EditCommand hands control to the owning page's Edit.
 */
using ObreRo.Systems;
using RedCorners;
using RalviRix.Mobile.Models.Questionnaires;

namespace ObreRo.ViewModels
{
    public class QuestionPageTitleViewModel : QuestionViewModelBase
    {
        private readonly QuestionnairePageViewModel page;

        public string Title { get; set; }

        public QuestionPageTitleViewModel(QuestionDTO model, QuestionnairePageViewModel page, int userId) : base(model, userId, false)
        {
            this.page = page;
            this.Title = model?.Name;
            if (Title.IsNW()) Title = "Questions";
        }
        public Xamarin.Forms.Command EditCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    page.Edit();
                });
            }
        }
    }
}
