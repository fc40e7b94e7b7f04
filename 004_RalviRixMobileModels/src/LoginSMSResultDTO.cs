namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// On Success UserName names the account the texted code signs in to.
    /// </summary>
    public class LoginSMSResultDTO
    {
        public LoginSMSResult Result { get; set; }
        public string Message { get; set; }
        public string UserName { get; set; }
    }
}
