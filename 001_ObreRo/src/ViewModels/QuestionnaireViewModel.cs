/*
 * Builds and drives a whole questionnaire: LoadModel turns a QuestionnaireDTO into page and
 * question view models, and navigation, validation and response building work on them. Questions
 * holds every question across all pages in document order, including page titles and section
 * breaks, while each page holds its own subset. PageIndex picks the current page, edit mode
 * changes what NextPageAsync and PrevPage do, and ToResponseAsync turns every question into an
 * answer for the form.
 */
using ObreRo.Systems;
using RedCorners.Forms;
using RedCorners.Models;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Questionnaires;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ObreRo.ViewModels
{
    public class QuestionnaireViewModel : BindableModel
    {
        private QuestionnaireDTO _model;
        private bool _isEditMode;
        private bool _isStatModeOnly;
        private int _pageIndex;

        /// <summary>
        /// Setting Model rebuilds pages and questions through LoadModel.
        /// </summary>
        public QuestionnaireDTO Model { get { return _model; } set { LoadModel(value); } }
        /// <summary>
        /// Page titles are built from Header DTOs, so filtering out Header drops them along with
        /// section breaks.
        /// </summary>
        public List<QuestionViewModelBase> AnswerableQuestions { get { return Questions.Where(q => q.Model.QuestionType != QuestionType.SectionBreak && q.Model.QuestionType != QuestionType.Header).ToList(); } }

        public event EventHandler<bool> OnEditModeChange;

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set
            {
                // Listeners are told only on an actual change.
                if (_isEditMode != value)
                {
                    _isEditMode = value;
                    UpdateProperties();
                    OnEditModeChange?.Invoke(this, value);
                }
            }
        }
        public bool IsStatModeOnly
        {
            get { return _isStatModeOnly; }
            set
            {
                if (_isStatModeOnly != value)
                {
                    _isStatModeOnly = value;
                    UpdateProperties();
                }
            }
        }
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                // No range check here; Page clamps on read, so an index of 5 with 3 pages gives
                // Pages[2], and IsLastPage is true.
                _pageIndex = value;
                UpdateProperties();
            }
        }
        public QuestionnairePageViewModel Page
        {
            get
            {
                // Empty only before the first load, since LoadModel always adds an initial page.
                if (Pages.Count <= 0) return null;
                return Pages[Math.Min(Pages.Count - 1, Math.Max(0, PageIndex))];
            }
            set
            {
                // A page not in Pages, or the current one, leaves PageIndex unchanged.
                if (Page != value && Pages.Contains(value))
                {
                    PageIndex = Pages.IndexOf(value);
                }
            }
        }
        public int UserId { get; private set; }

        public bool IsLastPage { get { return PageIndex >= Pages.Count - 1; } }
        public bool IsFirstPage { get { return PageIndex == 0; } }

        public ObservableCollection<QuestionnairePageViewModel> Pages { get; private set; } = new ObservableCollection<QuestionnairePageViewModel>();
        public ObservableCollection<QuestionViewModelBase> Questions { get; private set; } = new ObservableCollection<QuestionViewModelBase>();

        public QuestionnaireViewModel(QuestionnaireDTO dto, int userId, bool isStatModeOnly = false)
        {
            Status = TaskStatuses.Loaded;
            // Set before Model so LoadModel can pass the mode to every question it creates.
            IsStatModeOnly = isStatModeOnly;
            UserId = userId;
            Model = dto;
        }
        /// <summary>
        /// Questions are grouped into pages in document order: each Header starts a new page, and
        /// everything before the first Header goes to an unnamed initial page. A new model replaces
        /// the pages and questions of the previous one.
        /// </summary>
        private void LoadModel(QuestionnaireDTO model)
        {
            _model = model;
            Pages.Clear();
            Questions.Clear();
            QuestionnairePageViewModel page = null;
            Action<QuestionViewModelBase> addQuestion = q =>
            {
                // page is never null here because addPage(null) runs before any question is added.
                page.Questions.Add(q);
                q.IsStatModeOnly = IsStatModeOnly;
                Questions.Add(q);
                Console.WriteLine($"Adding { q.GetType().Name} - { q}");
            };
            Action<QuestionDTO> addPage = (dto) =>
            {
                page = new QuestionnairePageViewModel(this);
                Pages.Add(page);
                // The initial page gets no title row; each Header page starts with one.
                if (dto != null)
                {

                    addQuestion(new QuestionPageTitleViewModel(dto, page, UserId));
                }
            };
            Action<QuestionDTO> addSelective = dto => addQuestion(new QuestionSelectiveViewModel(dto, UserId));
            Action<QuestionDTO> addText = dto => addQuestion(new QuestionTextViewModel(dto, UserId));
            Action<QuestionDTO> addSection = dto => addQuestion(new QuestionSectionBreakViewModel(dto, UserId));
            Action<QuestionDTO> addFile = dto => addQuestion(new QuestionFileViewModel(dto, UserId, IsStatModeOnly));
            Action<QuestionDTO> addPassport = dto => addQuestion(new QuestionPassportViewModel(dto, UserId));
            
            var mapper = new Dictionary<QuestionType, Action<QuestionDTO>>()
            {
                {QuestionType.Text, addText },
                {QuestionType.TextArea, addText },
                {QuestionType.File, addText},
                {QuestionType.Checkboxes, addText },

                {QuestionType.Multiselect, addSelective},
                {QuestionType.MultipleChoice, addSelective},
                {QuestionType.Select, addSelective},

                {QuestionType.Header, addPage },
                {QuestionType.SectionBreak, addSection },
                {QuestionType.FileUpload, addFile },
                {QuestionType.Passport, addPassport },
            };
            addPage(null);
            if (model?.Questions != null)
            {
                foreach (var question in model.Questions)
                {
                    // Question types absent from the map are skipped.
                    if (mapper.TryGetValue(question.QuestionType, out var action))
                    {
                        action(question);
                    }
                }
            }

            // A new model always starts on the first page.
            PageIndex = 0;
            UpdateProperties();
        }

        public async Task<bool> NextPageAsync()
        {
            // Every question in the questionnaire is saved, not only those on the current page.
            foreach (var item in Questions)
            {
                await item.SaveToSettingsAsync();
            }

            // In edit mode, Next ends editing and stays on the page, returning false; otherwise it
            // returns true only if it moved, so on the last page it returns false.
            if (IsEditMode)
            {
                IsEditMode = false;
                return false;
            }
            else
            {

                if (PageIndex < Pages.Count - 1)
                {
                    PageIndex++;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool PrevPage()
        {
            if (IsEditMode)
            {
                // Going back in edit mode discards the edits by restoring the snapshots taken in
                // Edit.
                Page.Revert();
                IsEditMode = false;
                return false;
            }
            else
            {
                
                if (PageIndex > 0)
                {
                    PageIndex--;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public async Task<string> ValidateAsync()
        {
            // Only the current page is validated; its messages are joined one per line, and null
            // means every question passed.
            var errors = await Page.ValidateAsync();
            if (errors == null) return null;
            return string.Join('\n', errors);
        }
        public async Task<QuestionnaireResponseDTO> ToResponseAsync()
        {
            var answers = new List<QuestionResponseDTO>();
            foreach (var item in Questions)
            {
                // Includes page titles and section breaks, not just AnswerableQuestions.
                answers.Add(await item.ToQuestionResponseDTOAsync());
            }
            return new QuestionnaireResponseDTO() { FormId = Model.FormId, Answers = answers };
        }
    }
}
