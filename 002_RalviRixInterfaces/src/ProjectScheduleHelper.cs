/*
 * Computes a check-in window opening 30 minutes before a start and closing 60 minutes after an
 * end.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Interfaces
{
    public static class ProjectScheduleHelper
    {
        public static (DateTime StartTime, DateTime EndTime) CalculateCheckInWindow(DateTime startDate, DateTime endDate)
        {
            // For 10:00 to 12:00 this gives 9:30 to 13:00; AddMinutes keeps each input's Kind.
            return (startDate.AddMinutes(-30), endDate.AddMinutes(60));
        }

        public static (DateTime StartTime, DateTime EndTime) CalculateCheckInWindow(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            // Both offsets go to UTC first, so the result has Kind Utc whatever offsets the inputs
            // carried.
            return CalculateCheckInWindow(startTime.UtcDateTime, endTime.UtcDateTime);
        }
    }
}
