namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// Shared result shape; ErrorMessage explains a false IsSuccess.
    /// </summary>
    public class SimpleApiResultDTO
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
