/*
 * Registration states 0 to 5, where WaitingApproval is the zero default; Pending and Canceled are
 * aliases.
 */
namespace RalviRix.Interfaces.Enums
{
	using System.ComponentModel.DataAnnotations;

	public enum RegistrationStatus
	{
		[Display(Name = "Awaiting Approval")]
		WaitingApproval = 0,
		Approved = 1,
		Cancelled = 2,
		Draft = 3,
		Declined = 4,
		Completed = 5,
		Pending = WaitingApproval,
		Canceled = Cancelled
}
}
