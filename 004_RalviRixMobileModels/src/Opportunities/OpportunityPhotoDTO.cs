/*
 * One photo of an opportunity: the file's URL and its filename.
 */
namespace RalviRix.Mobile.Models.Opportunities
{
    public class OpportunityPhotoDTO
    {
        public string FileUrl { get; set; }
        public string Filename { get; set; }
    }
}
