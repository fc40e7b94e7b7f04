/*
 * Wraps one meeting record for display by turning its start and end dates into the opportunity's
 * local time and formatting them as a time-range text and a date-range text. Assigning Model runs
 * LoadModel, which recomputes both texts and refreshes bindings. The constructor sets Opportunity
 * before Model because that conversion goes through Opportunity.
 */
using RedCorners.Components.ObjectStorage;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Api.Client;

namespace ObreRo.ViewModels
{
	public class OpportunityMeetingViewModel : BindableModel
	{
        public string TimePeriodText { get; set; }
        public string DatePeriodText { get; set; }
        public bool HasDate => Model?.StartDate != null;
        OpportunityMeetingDTO _model;
        public OpportunityMeetingDTO Model 
        {
            get => _model; 
            // The setter does not store the value directly; LoadModel stores it and also rebuilds
            // the derived texts.
            private set => LoadModel(value);
        }

        public OpportunityDTOBase Opportunity { get; private set; }

        public OpportunityMeetingViewModel(OpportunityDTOBase opportunity, OpportunityMeetingDTO meeting)
        {
            Opportunity = opportunity;
            // This must come after Opportunity is assigned, since LoadModel reads Opportunity to
            // convert both dates.
            Model = meeting;
            Status = RedCorners.Models.TaskStatuses.Complete;
        }

        void LoadModel(OpportunityMeetingDTO model)
        {
            _model = model;
            TimePeriodText = Opportunity.GetLocalTime(model.StartDate)
                .GetDisplayTimeRange(
                    Opportunity.GetLocalTime(model.EndDate));
            DatePeriodText = Opportunity.GetLocalTime(model.StartDate)
                .GetDisplayDateRange(
                    Opportunity.GetLocalTime(model.EndDate));
            UpdateProperties(false);
        }
	}
}
