/*
 * Four strings: AppleId and Token, with Name and Email alongside them.
 */
namespace RalviRix.Mobile.Models
{
    public class LoginAppleDTO
    {
        public string AppleId { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
