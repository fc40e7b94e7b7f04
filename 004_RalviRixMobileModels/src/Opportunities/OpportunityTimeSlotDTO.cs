/*
 * A selectable slot on an opportunity's schedule that counts the people registered for it against
 * an optional cap.
 */
using RalviRix.Interfaces;
using System;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// A bookable slot; SlotCode names it when registering. Full follows from the capacity.
    /// </summary>
    public class OpportunityTimeSlotDTO : IProjectScheduleTimeSlotViewModel
    {
        public int ProjectId { get; set; }
        public int ProjectScheduleId { get; set; }
        public string SlotCode { get; set; }
        public string SlotDescription { get; set; }
        public DateTime SlotDate { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int? MaxPeople { get; set; }
        public int PeopleRegistered { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// With MaxPeople 10 and PeopleRegistered 10, Full is true; with MaxPeople null, Full is
        /// always false however many register.
        /// </summary>
        public bool Full => MaxPeople.HasValue && PeopleRegistered >= MaxPeople.Value;
    }
}
