/*
 * Loads the signed-in member's info questionnaire when the host organization publishes member
 * questions, wraps it in a QuestionnaireViewModel, and validates it, showing a toast on failure.
 */
using System;
using RedCorners.Forms;
using System.Threading.Tasks;
using ObreRo.Enums;
using ObreRo.DataSources;
using ObreRo.Services;

namespace ObreRo.ViewModels
{
	public class MemberInfoViewModel : BindableModel
	{
		public QuestionnaireViewModel Questionnaire { get; set; }
        public bool OrganizationHasMemberQuestions => HostOrganizationDataSource.Instance.GetLocal().HasPublishedMemberInfoQuestions;

		public override async Task RefreshAsync()
		{
			await FetchAsync();
			await base.RefreshAsync();
		}

		/// <summary>
		/// Questionnaire is left unchanged when no questions are published or the server returns
		/// none. Otherwise it is built for the current user's id, which needs an authorization, and
		/// every file question gets the File view type.
		/// </summary>
		public async Task FetchAsync(bool isStatModeOnly = false)
		{
			if (OrganizationHasMemberQuestions)
			{
				var questionnaireDto = await App.Instance.Client.GetMemberInfo();
				if (questionnaireDto == null)
				{
                    // not an error - current user may have no questions yet
					return;
				}

				Questionnaire = new QuestionnaireViewModel(questionnaireDto,
					Convert.ToInt32(Settings.Instance.Authorization.UserId), isStatModeOnly);
                foreach (var vm in Questionnaire.Questions)
                {
                    if (vm is QuestionFileViewModel questionFileViewModel)
                    {
                        questionFileViewModel.QuestionFileViewType = QuestionFileViewType.File;
                    }
                }
			}
		}

		/// <summary>
		/// Needs the Questionnaire built by FetchAsync; any non-null validation result shows one
		/// generic toast in place of the specific message.
		/// </summary>
		public async Task<bool> Validate()
		{
			var errorResult = await Questionnaire.ValidateAsync();
			if (errorResult != null)
			{
				errorResult = "Please fill out the required fields.";
				EventAggregatorService.Instance.SendMessage(new Models.ToastEventModel
				{
					Title = "Validation error",
					Description = errorResult,
					Type = Enums.ToastType.Error,
					Icon = "times.png"
				});
				return false;
			}

			return true;
		}
	}
}
