/*
 * Carries the fields for a new account; Gender and Password have no Required attribute, and TagIds
 * starts as an empty list, so an object built in code without tags has an empty collection rather
 * than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Account
{
    public class CreateAccountDTO
    {
        [Required]
        public string FirstName { get; set; }

        [Required]
        public string LastName { get; set; }

        [Required]
        public DateTime Birthdate { get; set; }

        public string Gender { get; set; }

        [Required]
        public string EmailAddress { get; set; }

        [Required]
        public string MobileNumber { get; set; }

        [Required]
        public string Username { get; set; }

        public string Password { get; set; }

        public IEnumerable<int> TagIds { get; set; } = new List<int>();
    }
}
