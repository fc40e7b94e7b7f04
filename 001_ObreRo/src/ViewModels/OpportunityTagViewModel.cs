/*
 * Stores an opportunity, one of its tags, and whether that tag is flagged as the user's own; the
 * constructor only assigns these three values.
 */
using RedCorners.Forms;
using RalviRix.Mobile.Models.Opportunities;

namespace ObreRo.ViewModels
{
    public class OpportunityTagViewModel : BindableModel
    {
        public OpportunityViewModel Opportunity { get; private set; }
        public OpportunityTagDTO Tag { get; private set; }
        public bool IsUserTag { get; private set; }

        public OpportunityTagViewModel(OpportunityViewModel opportunity, OpportunityTagDTO tag, bool isUserTag)
        {
            Opportunity = opportunity;
            IsUserTag = isUserTag;
            Tag = tag;
        }
    }
}
