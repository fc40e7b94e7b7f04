/*
 * A model whose only member is one EmailAddress string.
 */
namespace RalviRix.Mobile.Models
{
    public class ForgotPasswordDTO
    {
        public string EmailAddress { get; set; }
    }
}
