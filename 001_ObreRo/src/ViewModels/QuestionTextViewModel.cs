/*
 * View model for a free-text question whose answer is the Value string. Value is filled from the
 * question model or a saved response and is sent back in the response DTO. Snapshot and Revert
 * restore an earlier edit.
 */
using System.Threading.Tasks;
using RedCorners;
using RalviRix.Mobile.Models.Questionnaires;

namespace ObreRo.ViewModels
{
	public class QuestionTextViewModel : QuestionViewModelBase
	{
		private string _value;
		private string oldValue;
		/// <summary>
		/// Distinguishes a snapshot of a null Value from having no snapshot at all.
		/// </summary>
		private bool hasSnapshot;

		public string Value
		{
			get => _value;
			set
			{
				SetProperty(ref _value, value);
				// DisplayText is derived from ToString, which reads Value, so it must be
				// re-announced on every change.
				RaisePropertyChanged(nameof(DisplayText));
			}
		}

		public override bool HasResponse => Value.HasValue();

		public QuestionTextViewModel(RalviRix.Mobile.Models.Questionnaires.QuestionDTO model, int userId) : base(model, userId)
		{
		}

		protected override void LoadModel(RalviRix.Mobile.Models.Questionnaires.QuestionDTO model)
		{
			base.LoadModel(model);
		}

		protected override async Task BuildResponseDTOAsync(RalviRix.Mobile.Models.Questionnaires.QuestionResponseDTO dto)
		{
			await base.BuildResponseDTOAsync(dto);
			dto.Value = Value;
		}

		public override string ToString() => Value.HasValue() ? Value : null;

		public override void Snapshot()
		{
			base.Snapshot();
			oldValue = Value;
			hasSnapshot = true;
		}

		public override void Revert()
		{
			if (hasSnapshot) Value = oldValue;
			// Cleared after restoring, so a later Revert without a new Snapshot keeps the current
			// Value.
			hasSnapshot = false;
			base.Revert();
		}

		protected override void Load(QuestionResponseDTO dto)
		{
			base.Load(dto);
			Value = dto.Value;
		}
		public override void LoadValueFromQuestionDto()
		{
			base.LoadValueFromQuestionDto();
			Value = Model.Value;
		}
	}
}
