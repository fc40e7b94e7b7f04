/*
 * Carries profile edits: names and email are required and length-capped, the email must be well
 * formed, and the phone number (up to 20 characters) and birth date are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Account
{
    public class UpdateProfileDTO
    {
        [StringLength(50), Required]
        public string FirstName { get; set; }

        [StringLength(50), Required]
        public string LastName { get; set; }

        [StringLength(200), Required, EmailAddress]
        public string Email { get; set; }

        [StringLength(20)]
        public string PhoneNumber { get; set; }

        [DataType(DataType.Date)]
        public DateTime? BirthDate { get; set; }
    }
}
