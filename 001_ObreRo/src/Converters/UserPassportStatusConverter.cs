/*
 * Maps passport status enum values to fixed user-facing sentences and back again; Convert looks
 * the value up in one static table, and ConvertBack searches that same table by exact text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using RalviRix.Interfaces.Enums;


namespace ObreRo.Converters
{
    public class UserPassportStatusConverter : IValueConverter
    {
        /// <summary>
        /// One display string per status; any status Convert may receive needs an entry, because
        /// lookup uses the indexer.
        /// </summary>
        private static readonly Dictionary<UserPassportStatus, string> titles = new Dictionary<UserPassportStatus, string>()
        {
            {UserPassportStatus.NotSpecified,                   "Not Specified"},
            {UserPassportStatus.HaveActivePassport,             "I currently have a passport"},
            {UserPassportStatus.WaitingRenewal,                 "Renewing"},
            {UserPassportStatus.HaveExpired,                    "My passport is expired and I need to renew"},
            {UserPassportStatus.NoPassportWaitingApplication,   "I don't have a passport and need to apply as soon as possible"}
        };
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is UserPassportStatus userPassportStatus)
            {
                // The indexer throws KeyNotFoundException for a status value that is not in the
                // table.
                return titles[userPassportStatus];
            }

            // Non-status input, null included, produces diagnostic text naming the converter
            // instead of throwing.
            return $"Invalid {nameof(UserPassportStatusConverter)} Conversion from {value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Linear scan over the entries; == compares ordinally and case-sensitively, so text
            // differing only in case or spacing matches nothing.
            foreach (var pair in titles)
            {
                if (pair.Value == value?.ToString())
                {
                    return pair.Key;
                }
            }

            // Null or unmatched text maps back to NotSpecified.
            return UserPassportStatus.NotSpecified;
        }
    }
}
