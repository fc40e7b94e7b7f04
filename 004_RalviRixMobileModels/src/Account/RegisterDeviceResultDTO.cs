using System;

namespace RalviRix.Mobile.Models.Account
{
    /// <summary>
    /// Built only through Success or Error, since every setter is private.
    /// </summary>
    public class RegisterDeviceResultDTO
    {
        public Guid RegistrationGuid { get; private set; }
        
        /// <summary>
        /// On success ErrorMessage stays null.
        /// </summary>
        public static RegisterDeviceResultDTO Success(Guid registrationGuid)
        {
            return new RegisterDeviceResultDTO()
            {
                RegistrationGuid = registrationGuid,
                IsSuccess = true
            };
        }

        /// <summary>
        /// On failure RegistrationGuid stays Guid.Empty.
        /// </summary>
        public static RegisterDeviceResultDTO Error(string error)
        {
            return new RegisterDeviceResultDTO()
            {
                IsSuccess = false,
                ErrorMessage = error
            };
        }

        public string ErrorMessage { get; private set; }
        public bool IsSuccess { get; private set; }
    }
}
