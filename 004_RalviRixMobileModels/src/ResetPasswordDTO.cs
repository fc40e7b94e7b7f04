/*
 * Holds a reset Code together with the NewPassword to set.
 */
namespace RalviRix.Mobile.Models
{
    public class ResetPasswordDTO
    {
        public string Code { get; set; }
        public string NewPassword { get; set; }
    }
}
