namespace RalviRix.Mobile.Models.Account
{
    /// <summary>
    /// A created account that is signed in at once when AccessToken is non-blank.
    /// </summary>
    public class CreateAccountAutologinResultDTO : CreateAccountResultDTO
    {
        public string AccessToken { get; set; }
        public int ExpiresIn { get; set; }
        public string UserName { get; set; }
        public int UserId { get; set; }
    }
}
