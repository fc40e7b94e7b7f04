/*
 * Holds the user fields that a profile and its family members share: identity and contact details,
 * a family-management flag, passport details with nullable dates, a content-posting permission and
 * tags.
 */
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Account
{
    public class UserDTOBase
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PhotoUrl { get; set; }
        public DateTime? BirthDate { get; set; }
        public bool ManageFamily { get; set; }

        /// <summary>
        /// Reads as NotSpecified when no value is set, since that member is zero.
        /// </summary>
        public PassportStatus PassportStatus { get; set; }
        public string PassportCountry { get; set; }
        public string PassportNumber { get; set; }
        public string FirstNameOnPassport { get; set; }
        public string MiddleNameOnPassport { get; set; }
        public string LastNameOnPassport { get; set; }
        public DateTime? PassportDateOfBirth { get; set; }
        public string PassportPlaceOfBirth { get; set; }
        public string PassportSex { get; set; }
        public string PassportIssuedBy { get; set; }
        public DateTime? PassportIssued { get; set; }
        public DateTime? PassportExpires { get; set; }
        public string PassportImageUrl { get; set; }

        public bool AllowedContentPosting { get; set; }

        /// <summary>
        /// Starts as an empty list, so a user without tags yields an empty collection instead of
        /// null.
        /// </summary>
        public IEnumerable<BasicTagDTO> Tags { get; set; } = new List<BasicTagDTO>();
    }
}
