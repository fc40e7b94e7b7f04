namespace OneAtATime.Common.BackgroundTasks
{
    public interface IBackgroundTaskService
    {
        /// <summary>WorkManager tag and unique-work name of the story job.</summary>
        const string Tag = "CreateOrUpdateStory";

        /// <summary>Files are local paths or stock media ids.</summary>
        void DoCreateOrUpdateStoryRequest(int? storyId, string title, string message, int? projectId, string[] files);
    }
}
