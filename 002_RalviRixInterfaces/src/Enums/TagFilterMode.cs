/*
 * Two tag-filter modes with implicit values, UserEngagement 0 and UserInterest 1.
 */
namespace RalviRix.Interfaces.Enums
{
	public enum TagFilterMode
	{
		UserEngagement,
		UserInterest
	}
}
