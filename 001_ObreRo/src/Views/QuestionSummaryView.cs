/*
 * Chooses the child layout of a question's summary row each time its binding context changes, by
 * looking up a factory keyed by the question's type and building a fresh view from it. A context
 * that is not a question view model, or a type with no entry in the table, leaves the row empty.
 * EditCommand is a one-way bindable property with no default command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ObreRo.ViewModels;
using RedCorners.Forms;
using Xamarin.Forms;

using QuestionType = RalviRix.Interfaces.Enums.QuestionType;

namespace ObreRo.Views
{
    public class QuestionSummaryView : ContentView2
    {
        public static readonly BindableProperty EditCommandProperty =
            BindableProperty.Create(nameof(EditCommand), typeof(ICommand), typeof(QuestionSummaryView), null, BindingMode.OneWay);

        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or non-question context also clears Content, so the previous question's
            // layout does not linger.
            if (!(BindingContext is QuestionViewModelBase viewModel))
            {
                Content = null;
                return;
            }

            Func<ContentView> contentFunc;

            // The table is rebuilt on every context change, and each entry is a factory, so every
            // lookup yields a new child view. Add throws on a repeated key, so each question type
            // may appear only once.
            Dictionary<QuestionType, Func<ContentView>> dict = new Dictionary<QuestionType, Func<ContentView>>();

            dict.Add(QuestionType.PageTitle, () => new QuestionSummaryPageTitleView());
            // Most plain-value types, such as text, phone, date and choice lists, share the same
            // text summary layout.
            dict.Add(QuestionType.TextSingleLine, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.TextMultiLine, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.Email, () => new QuestionSummaryTextView());

            dict.Add(QuestionType.Phone, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.Number, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.Date, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.DateTime, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.Dropdown, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.RadioButtons, () => new QuestionSummaryTextView());
            dict.Add(QuestionType.CheckBoxes, () => new QuestionSummaryTextView());



            dict.Add(QuestionType.SectionBreak, () => new QuestionSectionBreakView());
            dict.Add(QuestionType.FileUploadGeneral, () => new QuestionSummaryFileUploadView());

            dict.Add(QuestionType.PassportPhoto, () => new QuestionSummaryPassportView());

            // A question type with no entry clears the panel, so a recycled view never keeps the
            // layout of an earlier question.
            if (dict.TryGetValue(viewModel.Model.QuestionType, out contentFunc))
            {
                // The new child inherits this view's binding context, so it binds to the same
                // question view model.
                Content = contentFunc();
            }
            else
            {
                Content = null;
            }
        }
    }
}
