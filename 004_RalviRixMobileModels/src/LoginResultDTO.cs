namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// Result defaults to Success; UserId holds the numeric user id as text.
    /// </summary>
    public class LoginResultDTO
    {
        public LoginResult Result { get; set; }
        public string AccessToken { get; set; }
        public int ExpiresIn { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string ErrorMessage { get; set; }
    }
}
