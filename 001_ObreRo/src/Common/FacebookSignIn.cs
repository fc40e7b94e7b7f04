/*
 * Declares the Facebook sign-in contract: SignInAsync yields a FacebookLoginResult that holds
 * either an account or an error message.
 */
using System.Threading.Tasks;

namespace OneAtATime.Common
{
    public interface IFacebookSignInService
    {
        Task<FacebookLoginResult> SignInAsync();
        void SignOut();
    }

    public class FacebookLoginResult
    {
        public FacebookAccount FacebookAccount { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The two factories fill exactly one field, so ErrorMessage is null on success and
        /// FacebookAccount is null on error.
        /// </summary>
        public static FacebookLoginResult SuccessResult(FacebookAccount account) => new FacebookLoginResult { FacebookAccount = account };

        public static FacebookLoginResult ErrorResult(string message) => new FacebookLoginResult { ErrorMessage = message };
    }

    /// <summary>
    /// Read from the Graph "me" response ("id"), plus the access token.
    /// </summary>
    public class FacebookAccount
    {
        public string Id { get; set; }
        public string Token { get; set; }
    }
}
