/*
 * Toast severity; the story worker uses Success and Error.
 */
namespace ObreRo.Enums
{
    public enum ToastType
    {
        Success,
        Error,
        Warning,
        Info,
    }
}
