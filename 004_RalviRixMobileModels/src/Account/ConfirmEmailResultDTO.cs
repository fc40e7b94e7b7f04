/*
 * Adds nothing to SimpleApiResultDTO; it only gives email-confirmation results their own type.
 */
namespace RalviRix.Mobile.Models.Account
{
    public class ConfirmEmailResultDTO: SimpleApiResultDTO
    {
    }
}
