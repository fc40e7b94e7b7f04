/*
 * A page of questions within a questionnaire, applying edit, revert, validation and error hiding
 * to each of its questions in order. Edit switches the owning questionnaire into edit mode on this
 * page and snapshots every question, so a later Revert can restore them.
 */
using RedCorners.Forms;
using RedCorners.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ObreRo.ViewModels
{
    public class QuestionnairePageViewModel : BindableModel
    {
        public QuestionnaireViewModel Parent { get; private set; }
        public ObservableCollection<QuestionViewModelBase> Questions { get; private set; } = new ObservableCollection<QuestionViewModelBase>();

        public QuestionnairePageViewModel(QuestionnaireViewModel parent)
        {
            Parent = parent;
            Status = TaskStatuses.Loaded;
        }
        
        public void Edit()
        {
            // Edit mode is set before the page changes, so OnEditModeChange fires while Page may
            // still be the previous one.
            Parent.IsEditMode = true;
            Parent.Page = this;
            foreach (var question in Questions)
            {
                question.Snapshot();
            }
            UpdateProperties();
        }
        public void Revert()
        {
            foreach (var question in Questions)
            {
                question.Revert();
            }
            // Reverted answers also lose any shown validation errors.
            HideValidationErrors();
        }
        public void HideValidationErrors()
        {
            foreach (var question in Questions)
            {
                question.ShowValidationError = false;
            }
        }
        public async Task<List<string>> ValidateAsync()
        {
            List<string> result = new List<string>();
            foreach (var item in Questions)
            {
                var validationErrorMessage = await item.ValidateAsync();
                if (validationErrorMessage != null)
                    result.Add(validationErrorMessage);
            }
            // Null rather than an empty list when every question passes;
            // QuestionnaireViewModel.ValidateAsync tests for this null.
            return result.Count == 0 ? null : result;
        }


    }
}
