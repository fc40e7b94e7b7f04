/*
 * Adds the family-member list to the shared user fields; the list has no initializer, so it may be
 * null.
 */
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Account
{
    public class UserProfileDTO: UserDTOBase
    {
        public IEnumerable<FamilyMemberDTO> FamilyMembers { get; set; }
    }
}
