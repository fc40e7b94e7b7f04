/*
 * NotSpecified is the first member, so it is the default (0) value.
 */
namespace RalviRix.Mobile.Models.Account
{
    public enum PassportStatus
    {
        NotSpecified,
        Active,
        Renewing,
        Expired,
        DontHave
    }
}
