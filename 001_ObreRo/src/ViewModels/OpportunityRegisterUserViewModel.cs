/*
 * Represents one person in a registration: their name and title, a link to the local profile,
 * their questionnaires and their slot picker. The constructor stores the names before LoadUser,
 * which builds the title from them. It then keeps only questionnaires that have questions, appends
 * the second one's pages to the first, and finally builds the slots and applies any saved
 * selection. The remove and edit commands hand this instance to callbacks set by the owner.
 */
using System;
using RedCorners.Forms;
using ObreRo.DataSources;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Questionnaires;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class OpportunityRegisterUserViewModel : BindableModel
    {
        bool _isSelected;
        bool _isEnabled = true;
        bool _isRemovable;

        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public UserDTOBase UserDTO { get; set; }

        /// <summary>
        /// After construction, the first entry carries the pages of both questionnaires when both
        /// exist.
        /// </summary>
        public QuestionnaireViewModel Questionnaire => Questionnaires?.FirstOrDefault();

        public QuestionnaireViewModel MasterQuestionnaire { get; private set; }
        public QuestionnaireViewModel OpportunityQuestionnaire { get; private set; }

        public List<QuestionnaireViewModel> Questionnaires { get; private set; } = new List<QuestionnaireViewModel>();

        public OpportunityRegisterSlotsViewModel Slots { get; private set; }

        public bool HasError => Error != null;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        public bool IsRemovable
        {
            get => _isRemovable;
            set => SetProperty(ref _isRemovable, value);
        }
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }


        public string Title { get; set; }
        public string Error { get; set; }

        /// <summary>
        /// When no callback is set, RemoveCommand only clears IsSelected.
        /// </summary>
        public Action<OpportunityRegisterUserViewModel> RemoveAction;
        public Command RemoveCommand => new Command(() =>
        {
            IsSelected = false;
            RemoveAction?.Invoke(this);
        });

        public Action<OpportunityRegisterUserViewModel> EditSlotsAction;
        public Command EditSlotsCommand => new Command(() =>
        {
            EditSlotsAction?.Invoke(this);
        });

        public OpportunityRegisterUserViewModel(int userId, string firstName, string lastName, QuestionnaireDTO masterQuestionnaire, QuestionnaireDTO oppQuestionnaire, IEnumerable<OpportunityTimeSlotDTO> timeSlots, bool? allSlots = null, IEnumerable<OpportunityRegistrationScheduleDTO> selectedSlots = null)
        {
            UserId = userId;
            FirstName = firstName;
            LastName = lastName;
           
            LoadUser();

            var questionnaires = new List<QuestionnaireDTO>();

            // A questionnaire with null or zero questions is left out; a null anywhere in the
            // chain makes the comparison false.
            if (masterQuestionnaire?.Questions?.Count > 0)
            {
                questionnaires.Add(masterQuestionnaire);
            }

            if (oppQuestionnaire?.Questions?.Count > 0)
            {
                questionnaires.Add(oppQuestionnaire);
            }
            
            for (var i = 0; i < questionnaires.Count; i++)
            {
                var vm = new QuestionnaireViewModel(questionnaires[i], UserId, false);
                Questionnaires.Add(vm);
                
                // Any view model whose Model is not the master DTO is taken as the opportunity
                // questionnaire.
                if (vm.Model == masterQuestionnaire)
                {
                    MasterQuestionnaire = vm;
                }
                else
                {
                    OpportunityQuestionnaire = vm;
                }

                // Example: a master questionnaire with 2 pages and an opportunity questionnaire
                // with 3 leaves Questionnaires[0] with 5 pages. If only one questionnaire
                // qualifies, nothing is merged. The second view model stays in Questionnaires and
                // in OpportunityQuestionnaire.
                if (i > 0)
                {
                    foreach (var page in vm.Pages)
                    {
                        Questionnaires[0].Pages.Add(page);
                    }
                }
            }

            Slots = new OpportunityRegisterSlotsViewModel(timeSlots);
            // If allSlots is true, every slot is selected; otherwise only the options whose codes
            // appear in selectedSlots are marked.
            Slots.PreSelect(allSlots, selectedSlots);
            Status = RedCorners.Models.TaskStatuses.Complete;
        }

        void LoadUser()
        {
            var user = ProfileDataSource.Instance.GetLocal();

            if (user == null)
            {
                // With no local profile, Title and UserDTO remain unset.
                return;
            }

            Title = FirstName + " " + LastName;
            // The result is the signed-in profile when the ids match, otherwise the family member
            // with that id, or null if there is none.
            UserDTO = user.UserId == UserId ? user : user.FamilyMembers?.FirstOrDefault(x => x.UserId == UserId);
            if (user.UserId == UserId)
            {
                Title += " (Me)";
            }
            UpdateProperties(false);
        }
    }
}
