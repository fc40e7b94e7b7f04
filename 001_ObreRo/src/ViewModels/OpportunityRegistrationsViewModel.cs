/*
 * Loads one opportunity's registrations for the signed-in user and their family members, wraps
 * each in a child view model, and reports the earliest registration or schedule whose check-in
 * window is open now. Refresh hands FetchAsync to a thread-pool task. That task detaches Loaded
 * handlers from the old children, builds the member id list from the local profile, calls the API
 * client and attaches handlers to the new children. Its finally block resets status, raises
 * property updates on this model and the parent opportunity, and fires OnFinishedLoading, which
 * each child's Loaded event also triggers.
 */
using RedCorners.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObreRo.DataSources;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models.Account;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class OpportunityRegistrationsViewModel : RedCorners.Forms.BindableModel
    {
        public event EventHandler OnFinishedLoading;

        /// <summary>
        /// True when at least one child registration reports content; an empty list gives false.
        /// </summary>
        public bool HasContent => Registrations.Any(x => x.HasContent);
        public OpportunityViewModel Opportunity { get; set; }
        /// <summary>
        /// Flattens the schedules of all registrations and keeps those whose check-in is open at
        /// the current UTC time. It then picks the one with the earliest CheckInStart, or null when
        /// none qualifies.
        /// </summary>
        public OpportunityRegistrationScheduleViewModel CurrentCheckInRegistrationSchedule => Registrations?.SelectMany(r => r.Schedules)?.Where(x => x.Schedule != null && CheckInExtensions.CheckInAvailable(x.Schedule, DateTime.UtcNow))?.OrderBy(r => r.Schedule.CheckInStart)?.FirstOrDefault();
        public OpportunityRegistrationViewModel CurrentCheckInRegistration => Registrations?.Where(x => x.Model != null && CheckInExtensions.CheckInAvailable(x.Model, DateTime.UtcNow))?.OrderBy(r => r.Model.CheckInStart)?.FirstOrDefault();
        public List<OpportunityRegistrationViewModel> Registrations { get; set; } = new List<OpportunityRegistrationViewModel>();

        public OpportunityRegistrationsViewModel(OpportunityViewModel opportunity)
        {
            Opportunity = opportunity;
            Status = TaskStatuses.Ready;
        }

        public override void Refresh()
        {
            Task.Run(FetchAsync);
        }

        private async Task FetchAsync() 
        {
            try
            {
                Status = TaskStatuses.Running;
                UpdateProperties();

                if (Registrations != null)
                {
                    foreach (var registration in Registrations)
                    {
                        // Handlers come off the old children before the list is replaced, so
                        // children that are dropped can no longer raise OnFinishedLoading on this
                        // model.
                        registration.Loaded -= Registration_Loaded;
                    }
                }

                var profile = await ProfileDataSource.Instance.GetLocalAsync();

                List<int> memberIds = null;
                // memberIds stays null when there is no local profile or no family list.
                if (profile != null && profile.FamilyMembers != null)
                {
                    // Union removes duplicates, so for user 7 with family members 8 and 7 the list
                    // becomes [7, 8].
                    memberIds = new[] { profile.UserId }.Union(profile.FamilyMembers.Select(x => x.UserId))?.ToList();
                }

                var registrations = await App.Instance.Client.GetOpportunityRegistrationsAsync(Opportunity.Model.OpportunityId, memberIds);
                if (registrations == null)
                {
                    Registrations = new List<OpportunityRegistrationViewModel>();
                }
                else
                {
                    Registrations = registrations.Select(x => new OpportunityRegistrationViewModel(x, this)).ToList();
                    foreach (var registration in Registrations)
                        registration.Loaded += Registration_Loaded;
                }
            }
            finally
            {
                // Runs on success and on failure, so listeners always hear that loading ended.
                Status = TaskStatuses.Ready;
                UpdateProperties();
                Opportunity.UpdateProperties();
                OnFinishedLoading?.Invoke(this, null);
            }
        }

        private void Registration_Loaded(object sender, EventArgs e)
        {
            OnFinishedLoading?.Invoke(this, null);
        }
    }
}
