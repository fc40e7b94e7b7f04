/*
 * Shows an opportunity's date and time summary as the label's formatted text, built from the
 * OpportunityViewModel set as BindingContext. Each binding context change rebuilds the text
 * through Update. If the view model's Model is still null, the label subscribes to that view
 * model's PropertyChanged and rebuilds once Model changes. The text depends on the project type:
 * fixed text for open enrollment, one line per schedule for sign-up, and otherwise a start and end
 * range in local time.
 */
using System;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models;
using ObreRo.ViewModels;
using System.Collections.Generic;
using System.Linq;
using RalviRix.Mobile.Models.Shared;
using RalviRix.Mobile.Models.Opportunities;
using static RalviRix.Mobile.Models.Shared.DateTimeModel;

namespace ObreRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityDateTimeLabel : Xamarin.Forms.Label
    {
        public OpportunityDateTimeLabel()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            Update();
        }

        /// <summary>
        /// Holds the only view model this label is subscribed to, and only while that view model's
        /// Model is null.
        /// </summary>
        OpportunityViewModel waitingOn;

        void Update()
        {
            // A view model still waited on is let go first, so a new BindingContext frees the old one.
            if (waitingOn != null)
                waitingOn.PropertyChanged -= Opportunity_PropertyChanged;
            waitingOn = null;
            if (this.BindingContext is OpportunityViewModel vm)
            {
                // With no Model there is nothing to format yet, so the label waits and leaves its
                // current FormattedText as it is.
                if (vm.Model == null)
                {
                    vm.PropertyChanged += Opportunity_PropertyChanged;
                    waitingOn = vm;
                    return;
                }
                else
                    vm.PropertyChanged -= Opportunity_PropertyChanged;

                var ret = new Xamarin.Forms.FormattedString();

                if (vm.Model.Type == ProjectType.OpenEnrollment)
                {
                    ret.Spans.Add(new Xamarin.Forms.Span() { Text = "Open Enrollment" });
                }
                else if (vm.Model.Type == ProjectType.SignUp)
                {
                    // A null Schedules collection becomes an empty list, so the span's text is
                    // then empty.
                    var schedules = vm.Model.Schedules?.ToList() ?? new List<OpportunityScheduleDTO>();

                    var text = "";

                    // Each schedule adds one line ending in a newline. With two schedules the text
                    // has two lines, and the Trim below removes the trailing newline after the
                    // last one.
                    foreach (var s in schedules)
                        text += s.LongDescription + " " +
                            s.StartTime.ToString("h:mm tt") + " - " +
                            s.EndTime.ToString("h:mm tt") + " " +
                            vm.TimeZoneAbbr + "\n";

                    ret.Spans.Add(new Xamarin.Forms.Span() { Text = text.Trim() });

                }
                else
                {
                    if (vm.Model.StartDate != null && vm.Model.EndDate != null)
                    {
                        var start = vm.Model.GetLocalStartDate().Value;
                        var end = vm.Model.GetLocalEndDate().Value;

                        // Compares the calendar days of the local times. When both fall on the
                        // same day, the date is written once and only the end time follows.
                        if (start.Date == end.Date)
                        {
                            ret.Spans.Add(new Xamarin.Forms.Span()
                            {
                                Text = start.ToString("ddd, MMM d, yyyy h:mm tt") + " - " +
                                    end.ToString("h:mm tt") + " " + vm.TimeZoneAbbr
                            });
                        }
                        else
                        {
                            ret.Spans.Add(new Xamarin.Forms.Span()
                            {
                                Text = start.ToString("ddd, MMM d, yyyy h:mm tt") + " - " +
                            end.ToString("ddd, MMM d, yyyy h:mm tt") + " " + vm.TimeZoneAbbr
                            });
                        }
                    }
                    else if (vm.Model.StartDate != null)
                    {
                        var start = vm.Model.GetLocalStartDate().Value;

                        // Unlike the other date branches, this one appends no time zone
                        // abbreviation.
                        ret.Spans.Add(new Xamarin.Forms.Span()
                        {
                            Text = start.ToString("ddd, MMM d, yyyy h:mm tt") ?? ""
                        });
                    }
                    else if (vm.Model.EndDate != null)
                    {
                        var end = vm.Model.GetLocalEndDate().Value;

                        ret.Spans.Add(new Xamarin.Forms.Span()
                        {
                            Text = end.ToString("ddd, MMM d, yyyy h:mm tt") + " " + vm.TimeZoneAbbr
                        });
                    }
                }

                // When neither date is set, the FormattedString stays empty and replaces any
                // earlier text.
                FormattedText = ret;
            }
        }

        void Opportunity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to Model triggers a rebuild. Update unsubscribes first and subscribes
            // again only if Model is still null.
            if (e.PropertyName == nameof(OpportunityViewModel.Model))
                Update();
        }
    }
}
