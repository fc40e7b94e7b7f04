/*
 * Holds one person's row on the check-in list: their id and names, a selectable flag and an
 * enabled flag. The constructor builds the display title from the names. It adds " (Me)" when the
 * id matches the locally stored profile, then marks the model as loaded.
 */
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class OpportunityCheckinUserViewModel : BindableModel
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public string Title { get; set; }

        public OpportunityCheckinUserViewModel(int userId, string firstName, string lastName)
        {
            this.UserId = userId;
            this.FirstName= firstName;
            this.LastName = lastName;
            // LoadUser runs before Status is set, so the title is already filled in when the model
            // reports Success.
            LoadUser();
            Status = RedCorners.Models.TaskStatuses.Success;
        }

        void LoadUser()
        {
            var profile = DataSources.ProfileDataSource.Instance.GetLocal();
            // With no local profile, the method returns early and Title stays null, even though
            // the names are known.
            if (profile == null)
                return;

            Title = FirstName + " " + LastName;
            // For example, a profile UserId of 7 and a UserId of 7 give "First Last (Me)". Any
            // other id gives just "First Last".
            if (profile.UserId == UserId)
            {
                Title += " (Me)";
            }
            // Title is a plain auto-property, so this call is what tells bindings it changed.
            UpdateProperties();
        }
    }
}
