/*
 * View model for a question answered by choosing among option items (single-select, multi-select
 * or identify-correct-value). LoadModel turns the options into item view models, then matches the
 * stored answer in Model.Value against item titles to check items. The items' IsChecked flags hold
 * the state: SelectedItem, SelectionText, HasResponse and the outgoing response all derive from
 * them. UpdateUI copies that state into NameOrSelectedItem and refreshes bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ObreRo.ViewModels
{
	public class QuestionSelectiveViewModel : QuestionViewModelBase
	{
		/// <summary>
		/// Holds the items that were checked when Snapshot ran; null means there is no snapshot to
		/// restore.
		/// </summary>
		private HashSet<QuestionSelectiveItemViewModel> snapshot;
		public string GroupName { get; private set; }
		public string Title => Model?.Name;

		public override bool HasResponse => Items.Any(x => x.IsChecked);

		public QuestionSelectiveItemViewModel SelectedItem
		{
			get
			{
				// Falls back to the first item when nothing is checked, so SelectedIndex is 0
				// rather than -1 whenever Items is non-empty.
				return Items.FirstOrDefault(x => x.IsChecked) ?? Items.FirstOrDefault();
			}
			set
			{
				// The drop-down's picker sends null when it is bound; the loaded answer stays.
				if (value == null && Model.QuestionType == RalviRix.Interfaces.Enums.QuestionType.SingleSelect)
					return;
				// Single-select checks exactly the passed item and unchecks every other one.
				if (Model.QuestionType == RalviRix.Interfaces.Enums.QuestionType.SingleSelect)
				{
					foreach (var item in Items)
					{
						if (item == value)
						{
							item.IsChecked = true;
						}
						else
						{
							item.IsChecked = false;

						}
					}
				}
				else
				{
					if (Model.QuestionType == RalviRix.Interfaces.Enums.QuestionType.IndentifyCorrectValue && value == null)
					{
						return;
					}
					// Only the first item equal to value is checked and all others are cleared, so
					// this path also leaves at most one item checked. Flags are written only when
					// they change.
					bool itemChecked = false;
					foreach (var item in Items)
					{
						if (itemChecked)
						{

							if (item.IsChecked) item.IsChecked = false;
						}
						else if (item == value)
						{
							if (item.IsChecked == false)
							{
								item.IsChecked = true;
							}
							itemChecked = true;
						}
						else
						{
							if (item.IsChecked) item.IsChecked = false;
						}
					}
				}


				RaisePropertyChanged(nameof(SelectedItem));
				UpdateUI();
			}
		}
		public int SelectedIndex => Items.IndexOf(SelectedItem);
		public IEnumerable<QuestionSelectiveItemViewModel> SelectedItems => Items.Where(x => x.IsChecked);
		/// <summary>
		/// An empty or null Items gives false here. For an empty list SelectionText therefore falls
		/// through to "None".
		/// </summary>
		public bool IsAllSelected
		{
			get
			{
				if (Items == null) return false;
				var items = Items.ToList();
				if (items.Count == 0)
					return false;
				foreach (var item in items)
				{
					if (item.IsChecked == false)
						return false;
				}
				return true;
			}
		}
		public bool IsNoneSelected
		{
			get
			{
				if (Items.Count == 0)
					return true;
				return Items.ToList().All(x => x.IsChecked == false);
			}
		}
		public string SelectionText
		{
			get
			{
				if (IsAllSelected)
					return "All";
				if (IsNoneSelected)
					return "None";

				var items = SelectedItems.ToArray();
				// Example: five of seven items checked gives the first three joined by ", " plus "
				// <b>+2 more</b>".
				var str = string.Join(", ", SelectedItems.Take(3));
				var remainder = items.Length - 3;
				if (remainder > 0)
					str += $" <b>+{remainder} more</b>";

				return str;
			}
		}
		public IEnumerable<int> SelectedIndexes => SelectedItems.Select(x => Items.IndexOf(x));
		public bool HasSelection => Items.Any(x => x.IsChecked);

		public ObservableCollection<QuestionSelectiveItemViewModel> Items { get; private set; } = new ObservableCollection<QuestionSelectiveItemViewModel>();

		/// <summary>
		/// Builds a placeholder from a bare name with userId -1, which makes LoadFromSettings and
		/// SaveToSettingsAsync return immediately.
		/// </summary>
		public QuestionSelectiveViewModel(string name) : this(new RalviRix.Mobile.Models.Questionnaires.QuestionDTO { Name = name }, -1)
		{
		}

		/// Returns a string of the selected item or a string of the question
		public string NameOrSelectedItem { get; set; }

		public QuestionSelectiveViewModel(RalviRix.Mobile.Models.Questionnaires.QuestionDTO model, int userId) : base(model, userId)
		{
			// Multi-select gets no group name. Other types get a fresh GUID, so no two question
			// instances share a group.
			if (model.QuestionType == RalviRix.Interfaces.Enums.QuestionType.MultiSelect)
				GroupName = null;
			else
				GroupName = Guid.NewGuid().ToString();
		}
		public void UpdateUI()
		{
			var checkedItem = Items.ToList().FirstOrDefault(x => x.IsChecked);
			if (checkedItem != null)
			{
				NameOrSelectedItem = checkedItem.Title;
			}
			else
			{
				NameOrSelectedItem = Model.Name;
			}
			UpdateProperties(false);
		}

		public void SelectAction(QuestionSelectiveItemViewModel item)
		{
			UpdateUI();
		}


		/// <summary>
		/// Runs from the base constructor. Items already exists there because field initializers
		/// run before the base constructor call. base.LoadModel triggers LoadValueFromQuestionDto
		/// while Items is still empty, so that call checks nothing. The second call below, after
		/// the options are added, is the one that applies the stored answer.
		/// </summary>
		protected override void LoadModel(RalviRix.Mobile.Models.Questionnaires.QuestionDTO model)
		{
			base.LoadModel(model);
			if (model.Options != null && model.Options.Count > 0)
			{
				foreach (var item in model.Options)
				{
					Items.Add(new QuestionSelectiveItemViewModel(item, this));
				}
			}

			LoadValueFromQuestionDto();
			UpdateUI();
		}

		protected override async Task BuildResponseDTOAsync(RalviRix.Mobile.Models.Questionnaires.QuestionResponseDTO dto)
		{
			await base.BuildResponseDTOAsync(dto);

			// Sends the titles of the checked items, not their indexes.
			dto.Options = SelectedItems?.Select(x => x.Title).ToList();
		}

		public override string ToString() => SelectionText;

		public override void Snapshot()
		{
			base.Snapshot();
			snapshot = new HashSet<QuestionSelectiveItemViewModel>(SelectedItems);
		}

		public override void Revert()
		{
			if (snapshot != null)
			{
				foreach (var item in this.Items)
				{
					// Each item is set to whether it was in the snapshot, and only items whose
					// state differs are written.
					if (item.IsChecked != snapshot.Contains(item))
					{
						item.IsChecked = snapshot.Contains(item);
					}
				}
			}
			// Cleared even when nothing was restored, so a second Revert without a new Snapshot
			// leaves the items untouched.
			snapshot = null;

			base.Revert();
		}


		protected override void Load(RalviRix.Mobile.Models.Questionnaires.QuestionResponseDTO dto)
		{
			base.Load(dto);
			if (dto.Options != null)
			{
				// Only checks matching items and never unchecks, so earlier checks remain. Titles
				// are compared exactly.
				foreach (var item in Items)
				{
					if (dto.Options.Contains(item.Title))
					{
						item.IsChecked = true;
					}
				}
			}
		}

		public override void LoadValueFromQuestionDto()
		{
			base.LoadValueFromQuestionDto();

			if (!string.IsNullOrEmpty(Model.Value))
			{
				List<string> response;
				// Multi-valued types split on commas without trimming; for example "Red,Blue"
				// checks the items titled Red and Blue. Single-select and identify-correct-value
				// treat the whole string as one title, so a title containing a comma still
				// matches.
				if (Model.QuestionType != RalviRix.Interfaces.Enums.QuestionType.SingleSelect && Model.QuestionType != RalviRix.Interfaces.Enums.QuestionType.IndentifyCorrectValue)
				{
					response = Model.Value.Split(",", StringSplitOptions.None).ToList();
				}
				else
				{
					response = new List<string>();
					response.Add(Model.Value);
				}

				Load(new RalviRix.Mobile.Models.Questionnaires.QuestionResponseDTO { Options = response });

				UpdateProperties(false);
			}
		}
	}
}
