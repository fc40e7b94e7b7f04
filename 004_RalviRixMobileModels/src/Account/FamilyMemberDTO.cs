/*
 * Reuses every UserDTOBase field unchanged; UserProfileDTO lists family members with this type.
 */
namespace RalviRix.Mobile.Models.Account
{
    public class FamilyMemberDTO : UserDTOBase
    { }
}
