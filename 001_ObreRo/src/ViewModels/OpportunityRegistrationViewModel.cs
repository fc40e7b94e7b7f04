/*
 * Wraps one person's opportunity registration for display. The constructor stores the DTO and
 * parent, then UpdateModel derives the name, avatar, status label and colors, the cancel and
 * register-more flags and, for repeating time-slot opportunities, a list of schedule view models.
 * Opportunity is read through Parent, so the parent must be supplied before UpdateModel runs. The
 * schedule list starts collapsed and can be toggled by command. Cancelling everything, or
 * cancelling a single schedule, ends in Refresh, which spreads the reload to the parent, the
 * opportunity and the home view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObreRo.DataSources;
using RedCorners.Forms;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Opportunities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ObreRo.ViewModels
{
    public class OpportunityRegistrationViewModel : BindableModel
    {
        private const int CollapsedMaxCount = 5;
        private bool _isCancelingAll;

        public OpportunityRegistrationDTO Model { get; private set; }

        public OpportunityRegistrationsViewModel Parent { get; private set; }

        public OpportunityViewModel Opportunity => Parent?.Opportunity;

        public bool CanRegisterForMore { get; set; }

        public bool HasContent { get; set; }

        public List<OpportunityRegistrationScheduleViewModel> Schedules { get; set; } = new List<OpportunityRegistrationScheduleViewModel>();
        /// <summary>
        /// Returns the full list when expanded, otherwise a new list of the first CollapsedMaxCount
        /// items. For example, 8 schedules while collapsed yield the first 5.
        /// </summary>
        public List<OpportunityRegistrationScheduleViewModel> VisibleSchedules 
        {
            get
            {
                if (!IsCollapsed)
                {
                    return Schedules;
                }
                return Schedules.Take(CollapsedMaxCount).ToList();
            }
        }

        public string RegistrationStatusText { get; set; }

        public Color RegistrationStatusBackgroundColor { get; set; }

        public Color RegistrationStatusTextColor { get; set; }

        public bool CanCancel { get; set; }

        public bool IsRepeating { get; set; }

        public bool ShowVirtualInstructions { get; set; }

        public bool IsCollapsed
        { 
            get => _isCollapsed; 
            // The plain auto-properties here raise no change notice on their own, so
            // UpdateProperties is called after a toggle so that bound views can pick up the new
            // VisibleSchedules slice.
            set
            {
                _isCollapsed = value;
                UpdateProperties(force: false);
            }
        }

        /// <summary>
        /// True only above the limit. With exactly 5 schedules there is nothing hidden, so this is
        /// false.
        /// </summary>
        public bool CanCollapse => Schedules.Count > CollapsedMaxCount;

        public bool IsCancelingAll
        {
            get => _isCancelingAll;
            set => SetProperty(ref _isCancelingAll, value);
        }

        public bool IsOwnerMe { get; set; }

        public string Name { get; set; }

        public ImageSource Avatar { get; set; }

        public OpportunityRegistrationViewModel(OpportunityRegistrationDTO model, OpportunityRegistrationsViewModel parent)
        {
            this.Status = RedCorners.Models.TaskStatuses.Loaded;
            this.Model = model;
            this.Parent = parent;

            UpdateModel();
        }

        /// <summary>
        /// Starts collapsed, so the first render shows at most CollapsedMaxCount schedules.
        /// </summary>
        private bool _isCollapsed = true;


        /// <summary>
        /// Assumes Parent and its Opportunity are set; Opportunity is dereferenced without a null
        /// check. Runs once from the constructor and ends by posting Loaded to the main thread, so
        /// a handler attached right after construction still receives it.
        /// </summary>
        void UpdateModel()
        {
            var profile = ProfileDataSource.Instance.GetLocal();
            IsOwnerMe = profile.UserId == Model.UserId;
            Name = Model.FirstName + " " + Model.LastName;
            Avatar = Model.PhotoUrl;
            // A null status means no cancel. Approved and Pending allow it, while Cancelled and
            // Declined do not.
            CanCancel = Model.RegistrationStatus.HasValue && Model.RegistrationStatus != RegistrationStatus.Cancelled && Model.RegistrationStatus != RegistrationStatus.Declined;
            HasContent = false;
            CanRegisterForMore = false;
            ShowVirtualInstructions = Opportunity.Virtual && Model.RegistrationStatus == RegistrationStatus.Approved;

            // A null status also enters this branch, because null is not equal to Cancelled, but
            // it matches none of the label cases below. When the status is Cancelled, Schedules
            // keeps its empty default and HasContent stays false.
            if (Model.RegistrationStatus != RegistrationStatus.Cancelled)
            {
                if (Opportunity.Model.Type == ProjectType.RepeatingTimeSlot)
                {
                    IsRepeating = true;
                    CanRegisterForMore = true;

                    if (Model.RegisterdForUpcomingTimeSlots != null)
                    {
                        // When RegisteredForAllTimeSlots is null it counts as false, so each slot
                        // can be cancelled on its own. A per-slot cancel then triggers this view
                        // model's Refresh.
                        Schedules = Model.RegisterdForUpcomingTimeSlots.Select(x => new OpportunityRegistrationScheduleViewModel(Opportunity, x)
                        {
                            CanCancel = !Model.RegisteredForAllTimeSlots.GetValueOrDefault(),
                            PostCancelAction = (_) => Refresh()
                        })
                                                 .ToList();
                        HasContent = Schedules != null && Schedules.Count > 0;
                    }
                }

                // Approved and Declined use the enum name as label text, while Pending gets its
                // own wording. Each of the three gets its own background and text color pair.
                if (Model.RegistrationStatus == RegistrationStatus.Approved || Model.RegistrationStatus == RegistrationStatus.Declined || Model.RegistrationStatus == RegistrationStatus.Pending)
                {
                    RegistrationStatusText = Model.RegistrationStatus == RegistrationStatus.Pending ? "Awaiting Approval" : Model.RegistrationStatus.ToString();
                    RegistrationStatusBackgroundColor = Model.RegistrationStatus == RegistrationStatus.Approved ? Color.FromHex("#6400CB82") : (Model.RegistrationStatus == RegistrationStatus.Pending ? Color.FromHex("#64F6BA1F") : Color.FromHex("#FDC7D1"));
                    RegistrationStatusTextColor = Model.RegistrationStatus == RegistrationStatus.Approved ? Color.FromHex("#00623F") : (Model.RegistrationStatus == RegistrationStatus.Pending ? Color.FromHex("#704B00") : Color.FromHex("#751022"));
                    HasContent = true;
                }

                // This must come after the repeating branch, because it overrides the true set
                // there for declined registrations.
                if (Model.RegistrationStatus == RegistrationStatus.Declined)
                {
                    CanRegisterForMore = false;
                }
            }
            else
            {
                RegistrationStatusText = null;
            }

            UpdateProperties(force: false);
            OnLoaded();
        }

        [ManualUpdate]
        public Command ToggleCollapseCommand => new Command(() =>
        {
            IsCollapsed = !IsCollapsed;
        });

        [ManualUpdate]
        public Command CancelAllCommand => new Command(async () =>
        {
            // Nothing changes when the user declines the prompt.
            if (!await ConfirmOpportunityCancellationAsync())
            {
                return;
            }

            IsCancelingAll = true;
            try
            {
                await App.Instance.Client.CancelOpportunityRegistrationAsync(Opportunity.Model.OpportunityId, Model.UserId);
            }
            catch (Exception)
            {
                // A failed request only marks Status. The busy flag is still cleared and Refresh
                // still runs, so the views reload whatever state the server holds.
                Status = RedCorners.Models.TaskStatuses.Failure;
            }
            IsCancelingAll = false;
            Refresh();
            return;
        });

        /// <summary>
        /// The base refresh runs first. The cascade then dereferences Parent and Opportunity
        /// without null checks.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Parent.Refresh();
            Opportunity.Refresh();
            App.Instance.ViewModel.Home.Refresh(); // there's so many different pages use this viewModel, hence we REALLY refresh on everything
        }

        public static async Task<bool> ConfirmOpportunityCancellationAsync()
        {
            // Awaited by CancelAllCommand before any state is touched. A false result aborts the
            // whole cancel.
            return await App.Instance.DisplayAlertAsync("Confirmation", "Are you sure you want to cancel your registration for this opportunity?", "Yes", "No");
        }

        [ManualUpdate]
        public Command RegisterForMoreCommand => new Command(() =>
        {
            // Passes this registration so the registration page opens in its context.
            Opportunity.OpenRegistrationPage(this);
        });

        public event EventHandler Loaded;

        protected virtual void OnLoaded()
        {
            // Handlers are queued to run on the UI thread, so they may touch views directly.
            Device.BeginInvokeOnMainThread(() => Loaded?.Invoke(this, System.EventArgs.Empty));
        }
    }
}
