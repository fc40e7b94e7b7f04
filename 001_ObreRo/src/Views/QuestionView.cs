/*
 * Swaps in a child view that matches the question type each time the binding context changes. The
 * type comes from the view model's Model. A context that is not a QuestionViewModelBase, including
 * null, empties the view.
 */
using System;
using System.Collections.Generic;
using ObreRo.ViewModels;
using RedCorners.Forms;
using RalviRix.Interfaces.Enums;
using Xamarin.Forms;

namespace ObreRo.Views
{
	public class QuestionView : ContentView2
	{
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if(this.BindingContext is not QuestionViewModelBase questionViewModel)
			{
				Console.WriteLine($"QuestionView binding is {this.BindingContext?.GetType()}");
				Content = null;
				return;
			}

			// The factories build a new view on each change, and Text, Integer and Email share the
			// text-box view.
			var views = new Dictionary<QuestionType, Func<ContentView>>
			{
				[QuestionType.Title] = () => new QuestionPageTitleView(),
				[QuestionType.Text] = () => new QuestionTextBoxView(),
				[QuestionType.Integer] = () => new QuestionTextBoxView(),
				[QuestionType.Email] = () => new QuestionTextBoxView(),
				[QuestionType.Paragraph] = () => new QuestionTextAreaView(),
				[QuestionType.Dropdown] = () => new QuestionDropDownView(),
				[QuestionType.RadioButtons] = () => new QuestionRadioListView(),
				[QuestionType.CheckBoxes] = () => new QuestionCheckboxListView(),
				[QuestionType.HtmlBreak] = () => new QuestionSectionBreakView(),
				[QuestionType.FileUpload] = () => new QuestionFileUploadView(),
				[QuestionType.Passport] = () => new QuestionPassportView(),
			};

			// Unmapped types leave the previous Content in place.
			if (views.TryGetValue(questionViewModel.Model.QuestionType, out var fn))
			{
				Content = fn();
			}
		}
	}
}
