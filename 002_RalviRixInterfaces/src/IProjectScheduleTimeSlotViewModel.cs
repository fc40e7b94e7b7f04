/*
 * Contract for one time slot of a project schedule, with its times, capacity and registration
 * count.
 */
using System;

namespace RalviRix.Interfaces
{
    public interface IProjectScheduleTimeSlotViewModel
    {
        DateTime EndTime { get; set; }
        int? MaxPeople { get; set; }
        int PeopleRegistered { get; set; }
        int ProjectId { get; set; }
        int ProjectScheduleId { get; set; }
        bool Selected { get; set; }
        /// <summary>
        /// SlotCode, SlotDescription and Full are get-only, so implementers supply them and callers
        /// cannot set them.
        /// </summary>
        string SlotCode { get; }
        DateTime SlotDate { get; set; }
        string SlotDescription { get; }
        DateTime StartTime { get; set; }
        bool Full { get; }
    }
}
