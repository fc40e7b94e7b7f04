/*
 * Works out whether the signed-in user can check in to an opportunity now, whether they already
 * have, and a title and subtitle for the slot. The constructor clears the flags and then calls
 * Update. Update reads the wrapped view model's Model and branches on search result versus full
 * opportunity, then on scheduled versus other project types. It writes all four properties
 * together at the end. The command opens a modal check-in page bound to a new users view model.
 */
using System;
using RedCorners.Forms;
using System.Linq;
using ObreRo.Views;
using RalviRix.Mobile.Api.Client;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Opportunities;

namespace ObreRo.ViewModels
{
    public class OpportunityCheckinViewModel : BindableModel
    {
        private OpportunityViewModel opportunity;

        public bool CheckInIsAvailable { get; set; }
        public bool IsCheckedIn { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }

        public OpportunityCheckinViewModel(OpportunityViewModel opportunity)
        {
            this.opportunity = opportunity;
            Clear();
            Update();
        }
        
        [ManualUpdate]
        public Xamarin.Forms.Command CheckInCommand
        {
            get => new Xamarin.Forms.Command(() =>
            {
                OpenCheckInPage();
            });
        }

        public void Clear()
        {
            CheckInIsAvailable = false;
            IsCheckedIn = false;
        }

        public void Update()
        {
            // Outputs start false or empty. A null model, a logged-out user or a DTO of another
            // type therefore clears all four properties.
            bool isAvailable = false;
            bool isCheckedIn = false;

            string title = "";
            string subtitle = "";

            var dto = opportunity?.Model;
            if (dto != null && App.Instance.IsLoggedIn)
            {
                // A single UTC time is used for every slot test, so the available and checked-in
                // results agree.
                var now = DateTime.UtcNow;
                if (dto is OpportunitySearchResultDTO search)
                {
                    if (dto.Type == ProjectType.Schedule)
                    {
                        // Available if check-in is allowed and any upcoming registered slot is
                        // open now. Checked in only if some slot that is open now is also checked
                        // in. Example: one open slot not checked in and one closed slot checked in
                        // gives available true and checked in false.
                        isAvailable = dto.CanCheckIn && search.RegisterdForUpcomingTimeSlots != null && search.RegisterdForUpcomingTimeSlots.Any(r => r.CheckInAvailable(now));
                        isCheckedIn = isAvailable && search.RegisterdForUpcomingTimeSlots != null && search.RegisterdForUpcomingTimeSlots.Any(r => r.CheckInAvailable(now) && r.CheckedIn);
                    }
                    else
                    {
                        isAvailable = dto.CanCheckIn && search.CheckInAvailable(now);
                        isCheckedIn = isAvailable && search.CheckedIn == true;
                    }
                }
                else if (dto is OpportunityDTO opp)
                {
                    // Full opportunities rely on the view model's MyRegistrations. Search results
                    // never set a title or subtitle.
                    var regs = opportunity.MyRegistrations;
                    if (dto.Type == ProjectType.Schedule)
                    {
                        isAvailable = opp.CanCheckIn == true && regs?.CurrentCheckInRegistrationSchedule != null;
                        isCheckedIn = isAvailable && regs?.CurrentCheckInRegistrationSchedule?.Schedule?.CheckedIn == true;
                        
                        if(isAvailable)
                        {
                            title = regs.CurrentCheckInRegistrationSchedule.Title;
                            subtitle = regs.CurrentCheckInRegistrationSchedule.Subtitle;
                        }
                    }
                    else
                    {
                        isAvailable = opp.CanCheckIn == true && regs?.CurrentCheckInRegistration != null;
                        isCheckedIn = isAvailable && regs?.CurrentCheckInRegistration?.Model?.CheckedIn == true;

                        if (isAvailable)
                        {
                            // Non-scheduled opportunities use the opportunity's own date and time
                            // text as title and subtitle.
                            title = opportunity.LongDateText;
                            subtitle = opportunity.TimePeriodText;
                        }
                    }
                }
            }

            CheckInIsAvailable = isAvailable;
            IsCheckedIn = isCheckedIn;

            Title = title;
            SubTitle = subtitle;

            UpdateProperties();
        }

        public async void OpenCheckInPage()
        {
            // Uses the flag from the last Update call and returns silently when check-in is not
            // available.
            if (!CheckInIsAvailable)
                return;

            var model = new OpportunityCheckinUsersViewModel(opportunity);
            var page = new CheckInUsersPage();
            page.BindingContext = model; 
            await App.Instance.ShowModalPageAsync(page);
        }
    }
}
