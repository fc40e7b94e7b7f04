/*
 * Carries what is needed to add a family member: first name, last name and email are required and
 * length-capped, while the family-management flag and birth date are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Mobile.Models.Account
{
    public class AddFamilyMemberDTO
    {
        [StringLength(50), Required]
        public string FirstName { get; set; }

        [StringLength(50), Required]
        public string LastName { get; set; }

        [StringLength(200), Required, EmailAddress]
        public string Email { get; set; }

        public bool CanManageFamily { get; set; }
        
        [DataType(DataType.Date)]
        public DateTime? BirthDate { get; set; }
    }
}
