/*
 * Configures a single-field prompt dialog. Callers set its texts, field limits and OnOkCommand.
 * OkCommand checks the entered text against PromptRequired and PromptMaxLength, then runs the
 * caller's command and closes the side bar.
 */
using RedCorners;
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
	public class PromptDialogViewModel : BindableModel
    {
        public string Title
        {
            get; set;
        }

        public string PromptPlaceholder
        {
            get; set;
        }

        public string CancelButtonTitle { get; set; } = "Cancel";

        public string OkButtonTitle { get; set; } = "OK";

        public string Message
        {
            get; set;
        }

        public Command OnOkCommand
        {
            get; set;
        }

        public string PromptText
        {
            get; set;
        }

        /// <summary>
        /// This name is used in the validation alert texts, in capitalized form for the title.
        /// </summary>
        public string PromptFieldName
        {
            get; set;
        } = "message";

        public bool PromptRequired
        {
            get;set;
        }

        public int? PromptMaxLength
        {
            get; set;
        }

        public bool ShowPromptText
        {
            get; set;
        }

        public Command OkCommand
        {
            get => new(() =>
            {
                // IsNullOrEmpty lets whitespace-only text pass the required check.
                if (PromptRequired && string.IsNullOrEmpty(PromptText))
                {
                    App.Instance.MainPage.DisplayAlert($"{PromptFieldName.CapitalizeFirstLetter()} required", $"The {PromptFieldName} can not be empty","OK");

                    return;
                }

                if (PromptMaxLength.HasValue)
                {
                    // A null PromptText makes the lifted comparison false, so null text always
                    // passes the length check. With a maximum of 10, an 11-character text is
                    // rejected.
                    if (PromptText?.Length > PromptMaxLength.Value)
                    {
                        App.Instance.MainPage.DisplayAlert($"{PromptFieldName.CapitalizeFirstLetter()} too long", $"The {PromptFieldName} can not be longer than {PromptMaxLength.Value} characters.", "OK");

                        return;
                    }
                }

                // OnOkCommand must be set before OK is tapped. The dialog closes only after that
                // command has been started.
                OnOkCommand.Execute(null);
                HideSideBarCommand.Execute(null);
            });
        }
    }
}
