/*
 * Adds nothing, so IsSuccess and ErrorMessage from SimpleApiResultDTO carry the outcome.
 */
namespace RalviRix.Mobile.Models
{
    public class VerifyResetPasswordCodeResultDTO : SimpleApiResultDTO
    {
    }
}
