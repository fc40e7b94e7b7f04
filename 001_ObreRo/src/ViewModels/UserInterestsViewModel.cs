/*
 * Drives the interest and tag editor. It loads user-facing categories into UserInterestViewModel
 * items, optionally seeded with the tag ids already on the profile, lets the user pick tags in a
 * tab or a sidebar, and sends the checked tag ids to the server. FetchAsync populates only once
 * and registers a back-button listener that routes back presses to OnBack while the sidebar is
 * open. Snapshot and RevertToSnapshot rebuild the items from the checked ids so edits can be
 * discarded. The Saved, Close and DoLater events let the hosting page react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AiForms.Layouts;
using Xamarin.Forms;
using ObreRo.Models;
using ObreRo.Services;
using RedCorners.Forms;
using ObreRo.DataSources;
using ObreRo.Enums;
using RedCorners.Models;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Categories;

namespace ObreRo.ViewModels
{
	public sealed class UserInterestsViewModel : BindableModel
	{
		public enum Tabs
		{
			Interests = 0,
			Tags = 1
		}

		public enum EditorTypes
		{
			Tabs = 0,
			SidebarModal = 1
		}

		/// <summary>
		/// Starts true, which makes Margin zero until the header is hidden.
		/// </summary>
		private bool _showHeader = true;
		private List<UserInterestViewModel> _interests;
		private List<UserInterestViewModel> _interestsSnapshot;
		private string _organizationInterestsVideoUrl;
		private QuestionSelectiveViewModel _selectedInterest;

		public event EventHandler Saved;
		public event EventHandler Close;
		public event EventHandler DoLater;

		public bool IsPopulated { get; private set; }

		public string OrganizationInterestsVideoUrl
		{
			get { return _organizationInterestsVideoUrl; }
			set
			{
				_organizationInterestsVideoUrl = value;
				UpdateProperties();
			}
		}

		public int SelectedTabIndex { get; set; }

		public Tabs Tab
		{
			set
			{
				SelectedTabIndex = (int)value;
				UpdateProperties();
			}
			get
			{
				return (Tabs)SelectedTabIndex;
			}
		}

		public EditorTypes EditorType { get; set; }

		public bool IsShowingInterests
		{
			get { return Tab == Tabs.Interests; }
		}

		public Thickness Margin
		{
			// With the header hidden, content is pushed 115 units down from the top.
			get { return ShowHeader ? new Thickness() : new Thickness(0, 115, 0, 0); }
		}

		public bool ShowLogo { get; set; }
		public bool AfterLogin { get; set; }

		public List<UserInterestViewModel> Interests
		{
			get { return _interests; }
			set
			{
				_interests = value;
				UpdateProperties();
			}
		}

		public List<UserInterestViewModel> InterestsSnapshot
		{
			get { return _interestsSnapshot; }
			set
			{
				_interestsSnapshot = value;
				UpdateProperties();
			}
		}

		public bool ShowHeader
		{
			get { return _showHeader; }
			set
			{
				_showHeader = value;
				UpdateProperties();
			}
		}

		public QuestionSelectiveViewModel SelectedInterest
		{
			get { return _selectedInterest; }
			set
			{
				_selectedInterest = value;
				UpdateProperties();
			}
		}

		public bool LoadExistingTags { get; set; }

		/// <summary>
		/// While the sidebar is open, the press goes to OnBack and counts as handled. The check is
		/// repeated after OnBack because OnBack may have closed the sidebar, in which case the
		/// listener removes itself so later presses go elsewhere.
		/// </summary>
		private bool BackButtonListener()
		{
			var handled = false;
			if (IsSideBarOpen)
				handled = OnBack();
			if (!IsSideBarOpen)
				App.Instance.ViewModel.BackButtonListeners.Remove(BackButtonListener);
			return handled;
		}

		/// <summary>
		/// Always reports the press as handled: from Tags it steps back to Interests, otherwise it
		/// hides the sidebar.
		/// </summary>
		public override bool OnBack()
		{
			if (Tab == Tabs.Tags)
			{
				Tab = Tabs.Interests;
			}
			else
			{
				HideSideBarCommand.Execute(null);
			}
			return true;
		}

		public bool HasInterestCategories
		{
			get { return Interests?.Count > 0; }
		}

		/// <summary>
		/// As an async void method, this is where any exception from FetchAsync ends up; it becomes
		/// a Failure status plus an error toast.
		/// </summary>
		public override async void Refresh()
		{
			base.Refresh();
			try
			{
				await FetchAsync();
			}
			catch (Exception)
			{
				Status = TaskStatuses.Failure;
				EventAggregatorService.Instance.SendMessage(new ToastEventModel
				{
					Title = "User interests could not be loaded.",
					Description = "An error occurred. Please try again.",
					Type = ToastType.Error,
					Icon = "times.png"
				});
			}
		}

		public async Task FetchAsync()
		{
			// IsPopulated is set only after categories and organization load, so a failed fetch
			// can be retried but a successful one is not repeated.
			if (IsPopulated)
				return;
			// A null ViewModel or listener list makes the condition false through ?? false, and an
			// existing registration is not added twice.
			if (!App.Instance.ViewModel?.BackButtonListeners?.Contains(BackButtonListener) ?? false)
				App.Instance.ViewModel?.BackButtonListeners?.Add(BackButtonListener);
			try
			{
				Status = TaskStatuses.Running;

				var existingTagIds = new HashSet<int>();
				// When LoadExistingTags is set, the profile's tag ids are collected and handed to
				// each UserInterestViewModel; otherwise the set is empty.
				if (LoadExistingTags)
				{
					var profile = await ProfileDataSource.Instance.GetAsync(false);
					if (profile?.Tags != null)
					{
						foreach (var tag in profile.Tags)
						{
							existingTagIds.Add(tag.TagId);
						}
					}
				}

				await FetchCategoriesAsync(existingTagIds);
				var organization = new OrganizationViewModel(await HostOrganizationDataSource.Instance.GetAsync(false));
				OrganizationInterestsVideoUrl = organization.Model?.InterestsVideoUrl;
				IsPopulated = true;
			}
			finally
			{
				// This resets the status to Ready before an exception reaches Refresh, which then
				// overwrites it with Failure.
				Status = TaskStatuses.Ready;
				UpdateProperties();
			}
		}

		private async Task FetchCategoriesAsync(HashSet<int> existingTagIds)
		{
			// A null category result throws, which Refresh reports as a load error.
			var categoryRefs = await CategoriesDataSource.Instance.GetAsync(true);
			if (categoryRefs == null)
				throw new Exception("Could not load categories.");

			// Only categories flagged ForUsers become interests.
			var categories = categoryRefs.Where(c => c.ForUsers).ToList();
			var interests = new List<UserInterestViewModel>();
			foreach (var category in categories)
			{
				interests.Add(new UserInterestViewModel(this, category, existingTagIds));
			}
			Interests = interests;
		}

		public void ShowTags(QuestionSelectiveViewModel model)
		{
			SelectedInterest = model;
			if (EditorType == EditorTypes.Tabs)
			{
				Tab = Tabs.Tags;
			}
			else
			{
				ShowSideBarCommand.Execute(null);
			}
		}

		/// <summary>
		/// Collects the items of every interest's question, keeps checked ones whose Tag is a
		/// CategoryTagDTO, and returns their distinct ids. For example, tag 5 checked in two
		/// interests and tag 9 in one gives [5, 9].
		/// </summary>
		public int[] GetSelectedTagIds(List<UserInterestViewModel> interests)
		{
			return interests.Select(i => i.Question)
				?.SelectMany(q => q.Items)
				?.Where(t => t.IsChecked && t.Tag != null && t.Tag is CategoryTagDTO)
				?.Select(t => t.Tag as CategoryTagDTO)
				?.ToList()
			?.Select(t => t.TagId)
			?.Distinct()
			?.ToArray();
		}

		[ManualUpdate]
		public Command CancelCommand
		{
			// Each get builds a new Command instance.
			get => new Command(() => HideSideBarCommand.Execute(null));
		}

		[ManualUpdate]
		public Command SaveUserInterestsCommand
		{
			get => new Command(async () => await SaveUserInterestsAsync());
		}

		public async Task<bool> SaveUserInterestsAsync()
		{
			// A save already in progress makes a second call return false without contacting the
			// server.
			if (Status == TaskStatuses.Running)
				return false;
			Status = TaskStatuses.Running;

			try
			{
				var tagIds = GetSelectedTagIds(Interests);
				if (tagIds == null)
					tagIds = new int[0];
				var updateTagsReq = new UpdateTagsDTO()
				{
					TagIds = tagIds
				};
				var profile = await App.Instance.Client.UpdateTags(updateTagsReq);
				// A null profile counts as a failed save: a toast is sent and false is returned,
				// and the finally block still sets Ready.
				if (profile == null)
				{
					Status = TaskStatuses.Success;
					EventAggregatorService.Instance.SendMessage(new ToastEventModel
					{
						Title = "User interests could not be saved.",
						Description = "An error occurred. Please try again.",
						Type = ToastType.Error,
						Icon = "times.png"
					});
					return false;
				}
				// Saved fires before the profile is re-fetched from the remote source.
				if (Saved != null)
				{
					OnSaved();
				}
				// make sure they're updated
				await ProfileDataSource.Instance.GetRemoteAsync();
				// The sidebar is hidden only after a successful save.
				HideSideBarCommand.Execute(null);
				return true;
			}
			finally
			{
				Status = TaskStatuses.Ready;
				UpdateProperties();
			}
		}

		private void OnSaved()
		{
			Saved?.Invoke(this, EventArgs.Empty);
		}

		private void OnClose()
		{
			Close?.Invoke(this, EventArgs.Empty);
		}

		private void OnDoLater()
		{
			DoLater?.Invoke(this, EventArgs.Empty);
		}

		[ManualUpdate]
		public Command CloseCommand
		{
			get => new Command(OnClose);
		}

		[ManualUpdate]
		public Command DoLaterCommand
		{
			get => new Command(OnDoLater);
		}

		public void Snapshot()
		{
			// Every copy is built with the ids checked across all interests at this moment. When
			// Interests is null, the snapshot becomes null.
			InterestsSnapshot = Interests?.Select(i => new UserInterestViewModel(i.Parent, i.Category, GetSelectedTagIds(Interests).ToHashSet()))?.ToList();
		}

		public void RevertToSnapshot()
		{
			if (InterestsSnapshot != null)
			{
				// New instances are created instead of reusing the snapshot items, so later edits
				// leave the snapshot intact for another revert.
				Interests = InterestsSnapshot.Select(i => new UserInterestViewModel(i.Parent, i.Category, GetSelectedTagIds(InterestsSnapshot).ToHashSet())).ToList();
			}
		}
	}
}
