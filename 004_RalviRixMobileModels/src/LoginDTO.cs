namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// GrantType is used only by the token endpoint.
    /// </summary>
    public class LoginDTO
    {
        public string GrantType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
