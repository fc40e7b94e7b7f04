/*
 * Holds a FacebookId and an AccessToken, both as plain strings.
 */
namespace RalviRix.Mobile.Models
{
    public class LoginFacebookDTO
    {
        public string FacebookId { get; set; }
        public string AccessToken { get; set; }
    }
}
