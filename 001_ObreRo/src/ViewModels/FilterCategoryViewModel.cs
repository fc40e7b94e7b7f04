/*
 * Turns one category into a multiple-choice question for the opportunity filter, with one
 * unchecked item per tag in the category. The constructor builds all items first, then calls
 * UpdateUI once. ShowQuestionCommand passes that question to the parent filter view model, but
 * only while IsEnabled is true.
 */
using RedCorners.Forms;
using RalviRix.Mobile.Models.Categories;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class FilterCategoryViewModel : BindableModel
    {
        public string Title { get; set; }

        public OpportunityFilterViewModel Parent { get; private set; }

        public QuestionSelectiveViewModel Question { get; private set; }
        public CategoryDTO Category { get; private set; }

        bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public FilterCategoryViewModel(
            OpportunityFilterViewModel parent,
            CategoryDTO category)
        {
            this.Parent = parent;
            Category = category;

            this.Title = category.Name;

            this.Question = new QuestionSelectiveViewModel(this.Title);

            // Add question items
            foreach (var tag in Category.Tags)
            {
                // Every item starts unchecked here. Unlike UserInterestViewModel, there is no
                // earlier tag selection to restore.
                var isChecked = false;
                
                this.Question.Items.Add(new QuestionSelectiveItemViewModel(tag, Question)
                {
                    Title = tag.Name,
                    IsChecked = isChecked
                });
            }

            // Called once, after every tag has been added, rather than after each item.
            Question.UpdateUI();
            Status = RedCorners.Models.TaskStatuses.Success;
        }

        /// <summary>
        /// A new Command is created on each read. When IsEnabled is false, running it does nothing.
        /// </summary>
        public Command ShowQuestionCommand => new Command(() =>
        {
            if (this.IsEnabled)
            {
                Parent.ShowQuestion(Question);
            }
        });
    }
}
