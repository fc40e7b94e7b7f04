/*
 * Runs story creation and updates as WorkManager background jobs. DoCreateOrUpdateStoryRequest
 * packs the story fields into WorkManager input data and enqueues a one-time StoryBackgroundWorker
 * under the shared service tag. The worker reads the same keys back in its constructor. DoWork
 * chooses a post or an update from the story id, uploads or resolves each media entry and calls
 * the API client. It reports the outcome through toast messages on the event aggregator rather
 * than returning anything to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Work;
using OneAtATime.Common.BackgroundTasks;
using ObreRo.Enums;
using ObreRo.Interfaces;
using ObreRo.Models;
using ObreRo.Services;
using RalviRix.Mobile.Models.Stories;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ObreRo.Android.Services.BackgroundTaskServiceAndroid))]

namespace ObreRo.Android.Services
{
    public class BackgroundTaskServiceAndroid : IBackgroundTaskService
    {
        /// <summary>
        /// Null ids are stored as 0, and the worker treats a story id of 0 or less as a new story,
        /// so a null storyId means create. Example: storyId null and projectId 7 give STORY_ID 0
        /// and PROJECT_ID 7, which leads to a post.
        /// </summary>
        public void DoCreateOrUpdateStoryRequest(int? storyId, string title, string message, int? projectId, string[] files)
        {
            var storyData = new Data.Builder()
                .PutString("TITLE", title)
                .PutString("MESSAGE", message)
                .PutInt("PROJECT_ID", projectId.GetValueOrDefault())
                .PutInt("STORY_ID", storyId.GetValueOrDefault())
                .PutStringArray("FILES", files).Build();
            
            OneTimeWorkRequest storyWorkRequest = new OneTimeWorkRequest.Builder(typeof(StoryBackgroundWorker))
                .AddTag(IBackgroundTaskService.Tag)
                .SetInputData(storyData)
                .Build();
                      
            // Unique work with Append means that while one story job is still pending or running, a
            // new request under the same tag is queued after it rather than dropped.
            WorkManager.Instance.BeginUniqueWork(IBackgroundTaskService.Tag, ExistingWorkPolicy.Append, storyWorkRequest).Enqueue();

        }
    }

    /// <summary>
    /// WorkManager constructs this worker itself, so all its state comes from the input data built
    /// in DoCreateOrUpdateStoryRequest.
    /// </summary>
    public class StoryBackgroundWorker : Worker
    {
        private readonly int storyId;
        private readonly string title;
        private readonly string message;
        private readonly int projectId;
        private readonly string[] files;
        
        /// <summary>
        /// The key strings must match the builder's exactly. Missing ints default to 0, and missing
        /// strings or the file array come back as null.
        /// </summary>
        public StoryBackgroundWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
            storyId = workerParams.InputData.GetInt("STORY_ID", 0);
            title = workerParams.InputData.GetString("TITLE");
            message = workerParams.InputData.GetString("MESSAGE");
            projectId = workerParams.InputData.GetInt("PROJECT_ID", 0);
            files = workerParams.InputData.GetStringArray("FILES");
        }

        /// <summary>
        /// Blocks on the async requests because DoWork is synchronous and WorkManager runs it off
        /// the main thread. Any exception, such as a failed upload or a stock media entry that
        /// isn't a number, sends the error toast and ends the job with Failure. A null reply from
        /// the API sends only its own error toast, and the job still ends with Success.
        /// </summary>
        public override Result DoWork()
        {
            try
            {
                if (storyId <= 0)
                {
                    DoPostStoryRequest(title, message, projectId, files).GetAwaiter().GetResult();
                }
                else
                {
                    DoUpdateStoryRequest(storyId, title, message, files).GetAwaiter().GetResult();
                }
            }
            catch (Exception)
            {
                EventAggregatorService.Instance.SendMessage(new ToastEventModel{ Title = storyId <= 0 ? "Story could not be submitted" : "Story could not be updated", Description = "An error occurred. Please try again or contact the administrator.", Type = ToastType.Error, Icon = "times.png"});
                return new ListenableWorker.Result.Failure();
            }

            // The work waits for the uploads and the story request, so WorkManager keeps it running
            // until they end; their results reach the user through the toast messages.
            return new ListenableWorker.Result.Success();
        }

        /// <summary>
        /// The project id arrives as 0 when none was given, because the input data stored it with
        /// GetValueOrDefault.
        /// </summary>
        private async Task DoPostStoryRequest(string title, string message, int? projectId, string[] files)
        {
            var mediaArray = await UploadMedia(files);
            
            var app = App.Instance;
            
            var storyDTO = await app.Client.PostNewStoryAsync(title, message, projectId, mediaArray);

            if (storyDTO != null)
            {
                EventAggregatorService.Instance.SendMessage(new ToastEventModel{ Title = "Story successfully submitted", Description = "Story posted to your organization.", Type = ToastType.Success, Icon = "check.png"});
            }
            else
            {
                EventAggregatorService.Instance.SendMessage(new ToastEventModel{ Title = "Story could not be submitted", Description = "An error occurred. Please try again or contact the administrator.", Type = ToastType.Error, Icon = "times.png"});
            }
        }
        
        private async Task DoUpdateStoryRequest(int storyId, string title, string message, string[] files)
        {
            var mediaArray = await UploadMedia(files);
            
            var app = App.Instance;
            
            var storyDTO = await app.Client.UpdateStoryAsync(storyId, title, message, mediaArray);
            
            if (storyDTO != null)
            {
                EventAggregatorService.Instance.SendMessage(new ToastEventModel{ Title = "Story successfully updated", Description = "Story posted to your organization.", Type = ToastType.Success, Icon = "check.png"});
            }
            else
            {
                EventAggregatorService.Instance.SendMessage(new ToastEventModel{ Title = "Story could not be updated", Description = "An error occurred. Please try again or contact the administrator.", Type = ToastType.Error, Icon = "times.png"});
            }
        }

        /// <summary>
        /// Resolves each entry to a media object and keeps input order. An absolute path to an
        /// existing file is uploaded; anything else is parsed as the numeric id of stock media.
        /// Example: ["/sdcard/a.jpg", "42"] gives the uploaded image, then an object with MediaID
        /// 42. A non-numeric entry throws FormatException, which fails the job.
        /// </summary>
        private async Task<List<StoryImageDTO>> UploadMedia(string[] files)
        {
            var fileUploadTasks = files.Select(async file =>
            {
                if (file.StartsWith("/") && File.Exists(file))
                {
                    // upload new media
                    var result = await App.Instance.Client.PostNewStoryImageAsync(file);
                    
                    // A failed upload gives null, which must not be posted as a story without it.
                    return result ?? throw new InvalidOperationException("The image could not be uploaded.");
                }

                // stock media
                var stockStoryImage = new StoryImageDTO
                {
                    MediaID = int.Parse(file)
                };

                return await Task.FromResult(stockStoryImage);
            }).ToList();
            
            
            // The uploads run concurrently. WhenAll rethrows if any task failed, so the loop below
            // runs only when every task succeeded, and awaiting each task there just reads the
            // results in input order.
            await Task.WhenAll(fileUploadTasks);

            var mediaArray = new List<StoryImageDTO>();
            
            foreach (var task in fileUploadTasks)
            {
                var result = await task;
                
                mediaArray.Add(result);
            }

            return mediaArray;
        }
    }
}
