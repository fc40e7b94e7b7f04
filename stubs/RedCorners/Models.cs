// Stand-in for the RedCorners library: the task states of a model, and namespaces the app imports.
namespace RedCorners.Models
{
    /// <summary>
    /// States of a model's work. Inited is the state before any work; Busy, Working, Running, Loading,
    /// Fetching, Processing and Waiting mean work is under way; Error, Failed and Failure mean it
    /// failed; the rest mean it has ended.
    /// </summary>
    public enum TaskStatuses
    {
        Inited,
        Ready,
        Busy,
        Working,
        Running,
        Loading,
        Fetching,
        Processing,
        Waiting,
        Loaded,
        Fetched,
        Success,
        Complete,
        Completed,
        Done,
        Error,
        Failed,
        Failure,
    }
}

// Namespaces the app only imports; each needs a type for its using directive to compile.
namespace RedCorners.Startups { internal static class Namespace { } }
namespace RedCorners.Helpers { internal static class Namespace { } }
namespace RedCorners.Common { internal static class Namespace { } }
