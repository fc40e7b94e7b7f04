/*
 * Shows one scheduled time slot of a registration as a formatted date title and a time-range
 * subtitle, and cancels that slot through the client after the user confirms. While the request
 * runs, Status is Loading.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Humanizer;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Opportunities;

namespace ObreRo.ViewModels
{
	public class OpportunityRegistrationScheduleViewModel : BindableModel
	{
		public OpportunityRegistrationScheduleDTO Schedule { get; set; }
		public OpportunityViewModel Opportunity { get; set; }
		public bool CanCancel { get; set; }

		/// <summary>
		/// Invoked only after a successful cancellation that was not silent.
		/// </summary>
		public Action<OpportunityRegistrationScheduleViewModel> PostCancelAction;

		public string Title {
			get {
				return $"{Schedule.TimeSlot.ToString("ddd, MMM d, yyyy")}";
			}
		}

		public string Subtitle {
			get {
				return $"{ Schedule.StartTime.ToString("h:mm tt")} - { Schedule.EndTime.ToString("h:mm tt")}";
			}
		}

		public OpportunityRegistrationScheduleViewModel(OpportunityViewModel opportunity, OpportunityRegistrationScheduleDTO schedule) : base()
		{
			Opportunity = opportunity;
			Schedule = schedule;
			Status = RedCorners.Models.TaskStatuses.Ready;
		}

		public Command CancelCommand {
			get {
				return new Command(async () => {
					try
					{
						await CancelAsync(false);
					}
					catch (Exception)
					{
						Status = RedCorners.Models.TaskStatuses.Failure;
					}
				});
			}
		}

		public async Task CancelAsync(bool silent)
		{
			// The confirmation dialog is shown even when silent; silent only suppresses
			// PostCancelAction.
			if (await OpportunityRegistrationViewModel.ConfirmOpportunityCancellationAsync() == false)
			{
				return;
			}

			try
			{
				Status = RedCorners.Models.TaskStatuses.Loading;
				UpdateProperties();
				var result = await App.Instance.Client.CancelOpportunityRegistrationTimeSlotAsync(Opportunity.Model.OpportunityId, Schedule.RegistrationScheduleId);
				// A null result or a missing Success value counts as failure.
				var success = result?.Success ?? false;
				if (success && !silent)
				{
					PostCancelAction?.Invoke(this);
				}
			}
			finally
			{
				
				// Runs even when the call throws. The exception then reaches CancelCommand, which
				// sets Failure afterwards.
				Status = RedCorners.Models.TaskStatuses.Ready;
				UpdateProperties();
			}
		}
	}
}
