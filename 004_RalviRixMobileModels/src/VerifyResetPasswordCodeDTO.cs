namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// Code is the six-character reset code sent by email.
    /// </summary>
    public class VerifyResetPasswordCodeDTO
    {
        public string Code { get; set; }
    }
}
