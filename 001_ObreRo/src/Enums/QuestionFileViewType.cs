/*
 * Whether a question attachment is shown as an image or as a file.
 */
namespace ObreRo.Enums
{
    public enum QuestionFileViewType
    {
        Image,
        File,
    }
}
