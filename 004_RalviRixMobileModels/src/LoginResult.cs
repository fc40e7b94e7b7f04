/*
 * Lists login outcomes for password and SMS login; aliases share values, so ResetPassword equals
 * EmailUnconfirmed (2) in LoginResult but is its own value, 4, in LoginSMSResult.
 */
namespace RalviRix.Mobile.Models
{
    public enum LoginResult
    {
        Success,
        InvalidUsernameOrPassword,
        EmailUnconfirmed,
        AccountLocked,
        OtherError = 9,
        InvalidCredentials = InvalidUsernameOrPassword,
        ResetPassword = EmailUnconfirmed
    }

    public enum LoginSMSResult
    {
        Success,
        PhoneNumberNotFound,
        MoreThanOnePhoneNumberFound,
        InvalidAge,
        ResetPassword = 4,
        OtherError = 9,
        InvalidPhoneNumber = PhoneNumberNotFound
    }
}
