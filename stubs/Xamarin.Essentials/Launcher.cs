// Stand-in for Xamarin.Essentials Launcher, PhoneDialer, Share, Clipboard and AppInfo: what the
// phone hands to another app is printed as one "[phone] ..." line, then the call returns.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        // new Uri rejects null, relative and malformed addresses as the real call does.
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("[phone] open " + uri.OriginalString);
            return Task.CompletedTask;
        }

        /// <summary>True when an app took the address; this phone has an app for every scheme.</summary>
        public static async Task<bool> TryOpenAsync(string uri)
        {
            await OpenAsync(uri);
            return true;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Console.WriteLine("[phone] dial " + number);
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest { Text = text, Title = title });

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (string.IsNullOrEmpty(request?.Text))
                throw new ArgumentException("There is no text to share.", nameof(request));
            Console.WriteLine("[phone] share text " + request.Text + (string.IsNullOrEmpty(request.Title) ? "" : " (title: " + request.Title + ")"));
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string value)
        {
            Console.WriteLine("[phone] clipboard " + value);
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => Console.WriteLine("[phone] open app settings");
    }
}
