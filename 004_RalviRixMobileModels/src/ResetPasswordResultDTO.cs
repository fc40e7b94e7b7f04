namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// A non-blank AccessToken signs the member in after the reset.
    /// </summary>
    public class ResetPasswordResultDTO : SimpleApiResultDTO
    {
        public string AccessToken { get; set; }
        public int ExpiresIn { get; set; }
        public string UserName { get; set; }
    }
}
