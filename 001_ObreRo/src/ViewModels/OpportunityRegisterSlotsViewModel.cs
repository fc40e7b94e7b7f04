/*
 * Holds the time slots a registrant can choose from, each wrapped as a selectable option, plus a
 * separate "all selected" flag. The flag starts true and is the main signal of selection. Any
 * option change reported back through SelectionChangeAction drops it, SelectAll sets it, and
 * SelectNone clears it. PreSelect applies a saved registration, either the all-slots case or
 * specific slot codes.
 */
using System.Collections.Generic;
using System.Linq;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Api.Client;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class OpportunityRegisterSlotsViewModel : BindableModel
    {
        /// <summary>
        /// Starts true, so a new list counts as fully selected until an option changes or
        /// SelectNone runs.
        /// </summary>
        bool _isAllSelected = true;
        bool _isExpanded;

        [ManualUpdate]
        public List<SelectableProjectScheduleTimeSlotViewModel> Options { get; set; } = new List<SelectableProjectScheduleTimeSlotViewModel>();

        public List<SelectableProjectScheduleTimeSlotViewModel> SelectedOptions => Options.Where(x => x.IsSelected).ToList();
        public bool HasOptions => (Options?.Count ?? 0) > 0;
        public bool IsAllSelected
        {
            get => _isAllSelected;
            // Only a false-to-true change does anything, by calling SelectAll; assigning false is
            // ignored, so the flag only drops through SelectionChangeAction or SelectNone.
            set
            {
                if (value == true && IsAllSelected == false)
                {
                    SelectAll();
                }
            }
        }
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public Command SelectAllCommand => new Command(SelectAll);
        public Command SelectNoneCommand => new Command(SelectNone);

        public bool HasSelection
        {
            get
            {
                // An empty option list gives false even while the all-selected flag is still true.
                if (HasOptions)
                {
                    // With the flag set, this returns true without inspecting the options.
                    if (IsAllSelected)
                    {
                        return true;
                    }

                    return Options.Any(x => x.IsSelected);
                }

                return false;
            }
        }

        public OpportunityRegisterSlotsViewModel(IEnumerable<OpportunityTimeSlotDTO> options)
        {
            Status = RedCorners.Models.TaskStatuses.Complete;
            // A null source gives an empty list. Every option is wired to SelectionChangeAction so
            // this model learns of changes.
            Options = options?.Select(x => new SelectableProjectScheduleTimeSlotViewModel(x, false) { SelectionChangeAction = SelectionChangeAction }).ToList() ?? new List<SelectableProjectScheduleTimeSlotViewModel>();
        }

        void SelectionChangeAction(SelectableProjectScheduleTimeSlotViewModel option)
        {
            // Only the first change after the flag was set clears it and refreshes bindings; later
            // changes cause no refresh here.
            if (IsAllSelected)
            {
                _isAllSelected = false;
                UpdateProperties(false);
            }
        }

        void SelectAll()
        {
            foreach (var option in Options)
            {
                option.SelectSilently(false);
            }
            _isAllSelected = true;
            UpdateProperties(false);
        }

        void SelectNone()
        {
            foreach (var option in Options)
            {
                option.SelectSilently(false);
            }
            _isAllSelected = false;
            UpdateProperties(false);
        }

        /// <summary>
        /// When registeredForAllTimeSlots is true, this selects all and returns, ignoring
        /// preselectedSlots. Null or false falls through to the per-slot path.
        /// </summary>
        public void PreSelect(bool? registeredForAllTimeSlots = null, IEnumerable<OpportunityRegistrationScheduleDTO> preselectedSlots = null)
        {
            if (registeredForAllTimeSlots == true)
            {
                SelectAll();
                return;
            }

            if (preselectedSlots != null)
            {
                foreach (OpportunityRegistrationScheduleDTO ps in preselectedSlots)
                {
                    // Slots are matched by SlotCode, and the first option with that code is taken;
                    // saved codes with no matching option are skipped.
                    var slot = Options.FirstOrDefault(x => x.Model.SlotCode == ps.SlotCode);
                    if (slot != null)
                    {
                        slot.IsSelected = true;
                        slot.IsEnabled = true;
                    }
                }
                // The list expands whenever a preselection list is given, even if it is empty or
                // nothing matched.
                IsExpanded = true;
            }
        }
    }
}
