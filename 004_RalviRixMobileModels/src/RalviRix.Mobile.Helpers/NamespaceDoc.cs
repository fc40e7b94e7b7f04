namespace RalviRix.Mobile.Helpers
{
    /// <summary>
    /// The app imports this namespace but uses no type from it; this keeps the import valid.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
