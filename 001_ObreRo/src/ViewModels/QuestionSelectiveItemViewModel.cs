/*
 * One option of a selective question, named by a Title or a Tag and tied to its parent question.
 * Every change to IsChecked asks the parent to refresh, so both constructors set Parent.
 * ToggleCommand gives radio behaviour for MultipleChoice and free toggling otherwise, and
 * SelectCommand passes the item to the parent's SelectAction.
 */
using RalviRix.Interfaces.Enums;
using Xamarin.Forms.Internals;

namespace ObreRo.ViewModels
{
    public class QuestionSelectiveItemViewModel : RedCorners.Forms.BindableModel
    {
        bool _isChecked;
        public QuestionSelectiveViewModel Parent { get; private set; }
        public string Title { get; set; }
        public object Tag { get; set; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetProperty(ref _isChecked, value);
                // Runs even when the value did not change.
                Parent.UpdateUI();
            }
        }

        public QuestionSelectiveItemViewModel(string title, QuestionSelectiveViewModel question)
        {
            Title = title;
            Parent = question;
        }
        public QuestionSelectiveItemViewModel(object tag, QuestionSelectiveViewModel question)
        {
            Tag = tag;
            Parent = question;
        }

        public Xamarin.Forms.Command ToggleCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    if (Parent?.Model?.QuestionType == QuestionType.MultipleChoice)
                    {
                        // Each uncheck also calls Parent.UpdateUI, so with three items a toggle
                        // refreshes the parent four times.
                        Parent.Items.ForEach(x => x.IsChecked = false);
                        IsChecked = true;
                    }
                    else
                    {
                        IsChecked = !IsChecked;
                    }
                });
            }
        }
        public Xamarin.Forms.Command SelectCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    Parent.SelectAction(this);
                });
            }
        }
        public override string ToString()
        {
            // Null when both Title and Tag are null.
            return Title ?? Tag?.ToString();
        }
    }
}
