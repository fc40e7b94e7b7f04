/*
 * Base view model shared by all question types. It holds the question model, required-field
 * validation and persistence of answers per user in Settings. Subclasses supply behaviour through
 * virtual hooks: LoadValueFromQuestionDto and Load fill state in, BuildResponseDTOAsync writes
 * state out, and Snapshot and Revert restore edits. Assigning Model runs LoadModel, so those hooks
 * fire from this constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Questionnaires;

namespace ObreRo.ViewModels
{
	public abstract class QuestionViewModelBase : BindableModel
	{
		private RalviRix.Mobile.Models.Questionnaires.QuestionDTO _model;
		private string _validationErrorMessage = "This field is required.";
		private bool _showValidationError;
		private bool _isExpanded;

		/// <summary>
		/// Defaults to true, so a type that does not override it always passes required validation.
		/// </summary>
		public virtual bool HasResponse { get; } = true;
		public virtual string DisplayText
		{
			get
			{
				string str = ToString();
				// Null, empty or whitespace ToString output is shown as "Unanswered".
				if (string.IsNullOrWhiteSpace(str))
					return "Unanswered";

				return str;
			}
		}
		public RalviRix.Mobile.Models.Questionnaires.QuestionDTO Model { get => _model; private set => LoadModel(value); }
		public int UserId { get; private set; }
		public string RequiredMark => Model.Required ? " *" : string.Empty;
		public bool ShowValidationError { get => _showValidationError; set => SetProperty(ref _showValidationError, value); }
		public string ValidationErrorMessage { get => _validationErrorMessage; set => SetProperty(ref _validationErrorMessage, value); }
		public bool IsStatModeOnly { get; set; }
		public bool IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }
		public bool ShowSeparator => Model.QuestionType != RalviRix.Interfaces.Enums.QuestionType.PageHeader;

		public QuestionViewModelBase(RalviRix.Mobile.Models.Questionnaires.QuestionDTO model, int userId, bool isStatModeOnly = false)
		{
			IsStatModeOnly = isStatModeOnly;
			// Model is set before UserId, so virtual methods reached through LoadModel see UserId
			// as 0.
			Model = model;
			UserId = userId;
		}

		protected virtual void LoadModel(RalviRix.Mobile.Models.Questionnaires.QuestionDTO model)
		{
			_model = model;
			LoadValueFromQuestionDto();
		}

		public async Task<QuestionResponseDTO> ToQuestionResponseDTOAsync()
		{
			// Only FormQuestionId is set here; each subclass's BuildResponseDTOAsync adds its
			// answer fields.
			var dto = new QuestionResponseDTO { FormQuestionId = Model.FormQuestionId };
			await BuildResponseDTOAsync(dto);
			return dto;
		}

		protected virtual Task BuildResponseDTOAsync(QuestionResponseDTO dto)
		{
			return Task.CompletedTask;
		}

		public virtual Task<string> ValidateAsync()
		{
			// Passes when there is no model, the question is not required, or an answer exists.
			// Otherwise it shows the error and returns the message.
			if ((Model?.Required ?? false) == false || HasResponse)
			{
				ShowValidationError = false;
				return Task.FromResult<string>(null);
			}

			ShowValidationError = true;
			return Task.FromResult(ValidationErrorMessage);
		}
		public virtual string Validate()
		{
			if ((Model?.Required ?? false) == false || HasResponse)
			{
				ShowValidationError = false;
				return null;
			}

			ShowValidationError = true;
			return ValidationErrorMessage;
		}

		public virtual void Snapshot()
		{
		}
		public virtual void Revert()
		{
		}

		public virtual void LoadValueFromQuestionDto()
		{

		}

		public void LoadFromSettings()
		{
			if (UserId < 0)
				return; // It's a placeholder

			if (Settings.Instance.QuestionAnswers == null)
				Settings.Instance.QuestionAnswers = new Dictionary<int, Dictionary<int, QuestionResponseDTO>>();

			// Answers are stored by user id, then question id. Missing entries leave the current
			// state, but bindings still refresh below.
			if (Settings.Instance.QuestionAnswers.TryGetValue(UserId, out var dict) && dict != null)
			{
				if (dict.TryGetValue(Model.QuestionId, out var savedResult) && savedResult != null)
				{
					Load(savedResult);
				}
			}

			UpdateProperties(false);
		}

		public async Task SaveToSettingsAsync()
		{
			if (UserId < 0)
				return; // It's a placeholder

			var result = await ToQuestionResponseDTOAsync();

			if (Settings.Instance.QuestionAnswers == null)
				Settings.Instance.QuestionAnswers = new Dictionary<int, Dictionary<int, QuestionResponseDTO>>();

			if (!Settings.Instance.QuestionAnswers.ContainsKey(UserId))
			{
				Settings.Instance.QuestionAnswers[UserId] = new Dictionary<int, QuestionResponseDTO>();
			}

			// Overwrites any earlier answer for this user and question.
			Settings.Instance.QuestionAnswers[UserId][Model.QuestionId] = result;
		}

		protected virtual void Load(QuestionResponseDTO dto)
		{
		}


	}
}
