/*
 * Reports the outcome of a device registration: Success sets IsSuccess and the returned
 * registration Guid, while Error sets IsSuccess to false, stores the message and leaves
 * RegistrationGuid at Guid.Empty.
 */
using System;

namespace RalviRix.Mobile.Models.Account
{
    /// <summary>
    /// Built through Success or Error; public setters let the client read the server's answer.
    /// </summary>
    public class RegisterDeviceResultDTO
    {
        public Guid RegistrationGuid { get; set; }
        
        public static RegisterDeviceResultDTO Success(Guid registrationGuid)
        {
            return new RegisterDeviceResultDTO()
            {
                RegistrationGuid = registrationGuid,
                IsSuccess = true
            };
        }

        public static RegisterDeviceResultDTO Error(string error)
        {
            return new RegisterDeviceResultDTO()
            {
                IsSuccess = false,
                ErrorMessage = error
            };
        }

        /// <summary>
        /// Stays null on results built through Success.
        /// </summary>
        public string ErrorMessage { get; set; }
        public bool IsSuccess { get; set; }
    }
}
