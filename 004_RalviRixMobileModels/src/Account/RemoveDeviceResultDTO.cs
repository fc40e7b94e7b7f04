namespace RalviRix.Mobile.Models.Account
{
    /// <summary>
    /// Built only through Success or Error; Success leaves ErrorMessage null.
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

        public static RemoveDeviceResultDTO Error(string error)
        {
            return new RemoveDeviceResultDTO()
            {
                IsSuccess = false,
                ErrorMessage = error
            };
        }

        public string ErrorMessage { get; private set; }
        public bool IsSuccess { get; private set; }
    }
}
