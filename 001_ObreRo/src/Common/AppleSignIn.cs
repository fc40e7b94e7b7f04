/*
 * Declares the Apple sign-in contract: a platform service takes a web-auth URL and returns the
 * signed-in AppleAccount.
 */
using System.Threading.Tasks;

namespace OneAtATime.Common
{
    public interface IAppleSignInService
    {
        Task<AppleAccount> SignInAsync(string webAuthUrl);
    }

    public class AppleAccount
    {
        public string UserId { get; set; }
        public string AccessToken { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
