/*
 * Selectable wrapper around one opportunity time slot for binding. It tracks selection, enabled
 * state and fullness, and reports user-driven selection changes through a callback.
 */
using System;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Opportunities;

namespace ObreRo.ViewModels
{
	public class SelectableProjectScheduleTimeSlotViewModel : BindableModel
	{
		private bool _isSelected;
		private bool _isEnabled;
		private bool _isFull;

		public OpportunityTimeSlotDTO Model{ get; private set; }

		/// <summary>
		/// Combines the slot's date with the time of day from StartTime; a StartTime at 09:30
		/// yields the slot date at 09:30.
		/// </summary>
		public DateTime DateTime => Model.SlotDate.Date.Add(Model.StartTime.TimeOfDay);

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (value != IsSelected)
				{
					SetProperty(ref _isSelected, value);
					// Fires only when the value actually changes.
					SelectionChangeAction?.Invoke(this);
				}
			}
		}
		public bool IsEnabled
		{
			get => _isEnabled;
			set => SetProperty(ref _isEnabled, value);
		}
		public bool IsFull
		{
			get => _isFull;
			set => SetProperty(ref _isFull, value);
		}

		public Action<SelectableProjectScheduleTimeSlotViewModel> SelectionChangeAction;
		/// <summary>
		/// Changes selection and notifies bindings without invoking SelectionChangeAction, which
		/// avoids re-entering the callback.
		/// </summary>
		public void SelectSilently(bool value)
		{
			_isSelected = value;
			RaisePropertyChanged(nameof(IsSelected));
		}


		public SelectableProjectScheduleTimeSlotViewModel(OpportunityTimeSlotDTO model, bool isSelected = false)
		{
			_isSelected = isSelected;
			_isFull = model.Full;
			// A full slot starts disabled.
			_isEnabled = !model.Full;
			Model = model;

			Status = RedCorners.Models.TaskStatuses.Complete;
		}
	}
}
