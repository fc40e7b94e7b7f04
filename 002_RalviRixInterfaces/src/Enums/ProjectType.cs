/*
 * Six project kinds valued 0 to 5, plus aliases; five names map to RepeatingSchedule, so parsing
 * any of them yields 3.
 */
namespace RalviRix.Interfaces.Enums
{
	public enum ProjectType
	{
		FixedDate = 0,
		Ongoing = 1,
		LimitedRegistration = 2,
		RepeatingSchedule = 3,
		LongTerm = 4,
		Trip = 5,
		Fixed = FixedDate,
		OpenEnrollment = Ongoing,
		Repeating = RepeatingSchedule,
		RepeatingTimeSlot = RepeatingSchedule,
		Recurring = RepeatingSchedule,
		Schedule = RepeatingSchedule,
		SignUp = RepeatingSchedule
	}
}
