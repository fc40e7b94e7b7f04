/*
 * A model whose only member is one PhoneNumber string.
 */
namespace RalviRix.Mobile.Models
{
    public class LoginSMSDTO
    {
        public string PhoneNumber { get; set; }
    }
}
