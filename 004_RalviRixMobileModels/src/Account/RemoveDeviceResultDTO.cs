/*
 * Reports whether a device removal worked, with a message on failure; unlike the registration
 * result, it carries no identifier.
 */
namespace RalviRix.Mobile.Models.Account
{
    /// <summary>
    /// Built through Success or Error; Success leaves ErrorMessage null.
    /// </summary>
    public class RemoveDeviceResultDTO
    {
        public static RemoveDeviceResultDTO Success()
        {
            return new RemoveDeviceResultDTO()
            {
                IsSuccess = true,
            };
        }

        /// <summary>
        /// Stores error exactly as given, so IsSuccess is the field that tells the outcome, even
        /// when error is null or empty.
        /// </summary>
        public static RemoveDeviceResultDTO Error(string error)
        {
            return new RemoveDeviceResultDTO()
            {
                IsSuccess = false,
                ErrorMessage = error
            };
        }

        public string ErrorMessage { get; set; }
        public bool IsSuccess { get; set; }
    }
}
