/*
 * Holds a photo filename plus two forms for its content: base64 text and raw bytes.
 */
namespace RalviRix.Mobile.Models.Account
{
    public class UpdateProfilePhotoDTO
    {
        public string PhotoFilename { get; set; }
        public string ProfilePhotoBase64 { get; set; }
        public byte[] ProfilePhotoBytes { get; set; }
    }
}
