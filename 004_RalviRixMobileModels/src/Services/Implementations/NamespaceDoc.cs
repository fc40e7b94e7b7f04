namespace RalviRix.Mobile.Models.Services.Implementations
{
    /// <summary>
    /// The app imports this namespace but uses no type from it; this keeps the import valid.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
