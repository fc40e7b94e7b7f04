/*
 * Passport states implicitly numbered 0 to 4, NotSpecified being the default; the other four each
 * have one alias.
 */
namespace RalviRix.Interfaces.Enums
{
	public enum UserPassportStatus
	{
		NotSpecified,
		Active,
		Renewing,
		Expired,
		DontHave,
		HaveActivePassport = Active,
		WaitingRenewal = Renewing,
		HaveExpired = Expired,
		NoPassportWaitingApplication = DontHave
	}
}
