// Stand-in for the RedCorners library (not served by any registry): string helpers the app and ApiClient call.
using System.Text.RegularExpressions;

namespace RedCorners
{
    public static class StringExtensions
    {
        /// <summary>The first <paramref name="length"/> characters of the text, or all of it when shorter.</summary>
        public static string Head(this string text, int length) =>
            text == null || text.Length <= length ? text : text.Substring(0, length);

        /// <summary>True when the text holds anything besides white space.</summary>
        public static bool HasValue(this string text) => !string.IsNullOrWhiteSpace(text);

        /// <summary>True when the text is null, empty or only white space.</summary>
        public static bool IsNW(this string text) => string.IsNullOrWhiteSpace(text);

        public static string CapitalizeFirstLetter(this string text) =>
            string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);

        /// <summary>One address: a local part, "@", and a domain with at least one dot.</summary>
        public static bool IsValidEmail(this string text) =>
            text != null && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
    }
}
