/*
 * Parses a catalogue date-time string made of fixed-width fields into year, month, day, hour,
 * minute and second, then renders it for display at the precision the string carried. The
 * constructor reads the parts in order and stops at the first one the string lacks, leaving the
 * rest at 0. ToString then picks a format by which parts are 0, so a zero field is read as an
 * absent one.
 */
using System;
using System.Reflection;

using log4net;

namespace LRDisplay
{
    class lightroomDateTime
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int month;
        private int day;
        private int hour;
        private int minute;
        private int second;
        /// <summary>
        /// Year is kept as text so a year-only value comes back exactly as given; it is converted
        /// to a number only when a DateTime is built.
        /// </summary>
        private String year = "";
        private String[] months = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        /// <summary>
        /// Set only for an empty input string, and then ToString returns an empty string.
        /// </summary>
        public Boolean isNull;

        public lightroomDateTime(String lightroomDateTimeString)
        {
            try
            {
                if ( lightroomDateTimeString.Length == 0 )
                {
                    log.Error("The string supplied to lightRoomDateTime was empty");
                    this.isNull = true;
                    return;
                }

                // After the year, each field is two digits that follow one separator character.
                // For example "2015-03-07T14:25:09" gives year "2015"; Substring(5) leaves
                // "03-07T14:25:09", so month 3; then "07T14:25:09", so day 7; then hour 14, minute
                // 25 and second 9.
                year = lightroomDateTimeString.Substring(0, 4);
                // Each length test checks whether anything follows the field just read; if nothing
                // does, the later parts stay 0.
                if (lightroomDateTimeString.Length > 4)
                {
                    lightroomDateTimeString = lightroomDateTimeString.Substring(5);
                    month = Convert.ToInt32(lightroomDateTimeString.Substring(0, 2));
                    if (lightroomDateTimeString.Length > 2)
                    {
                        lightroomDateTimeString = lightroomDateTimeString.Substring(3);
                        day = Convert.ToInt32(lightroomDateTimeString.Substring(0, 2));
                        if (lightroomDateTimeString.Length > 2)
                        {
                            lightroomDateTimeString = lightroomDateTimeString.Substring(3);
                            hour = Convert.ToInt32(lightroomDateTimeString.Substring(0, 2));
                            if (lightroomDateTimeString.Length > 2)
                            {
                                lightroomDateTimeString = lightroomDateTimeString.Substring(3);
                                minute = Convert.ToInt32(lightroomDateTimeString.Substring(0, 2));
                                if (lightroomDateTimeString.Length > 2)
                                {
                                    lightroomDateTimeString = lightroomDateTimeString.Substring(3);
                                    second = Convert.ToInt32(lightroomDateTimeString.Substring(0, 2));
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception e)
            {
                // The string logged is the part still left unparsed at the point of failure, as
                // the variable is cut down step by step; the exception is then rethrown.
                log.Error("Exception whilst converting date/time " + lightroomDateTimeString + " into standard format", e);
                throw;
            }

        }

        public override String ToString()
        {
            try
            {
                if (this.isNull)
                {
                    return "";
                }
                else
                {
                    // A time that is all 0 is treated as absent, so midnight shows as a date
                    // only. Otherwise the time shows to the minute, with seconds when they are
                    // set.
                    if (month == 0)
                    {
                        // Without a month, only the year text is returned.
                        return year;
                    }
                    else
                    {
                        if (day == 0)
                        {
                            // Month is 1-based, so month 3 picks "March".
                            return months[month - 1] + " " + year;
                        }
                        else
                        {
                            if (hour == 0 && minute == 0 && second == 0)
                            {
                                DateTime onlyDate = new DateTime(Convert.ToInt32(year), month, day);
                                // "D" is the current culture's long date pattern.
                                return onlyDate.ToString("D");
                            }
                            if (minute == 0 && second == 0)
                            {
                                DateTime onlyMinute = new DateTime(Convert.ToInt32(year), month, day, hour, 0, 0);
                                // "f" gives the full date with hours and minutes, so an hour-only
                                // time shows zero minutes.
                                return onlyMinute.ToString("f");
                            }
                            if (second == 0)
                            {
                                DateTime onlySecond = new DateTime(Convert.ToInt32(year), month, day, hour, minute, 0);
                                return onlySecond.ToString("f");
                            }

                            DateTime completeTime = new DateTime(Convert.ToInt32(year), month, day, hour, minute, second);
                            // "F" is used only here, as it adds the seconds.
                            return completeTime.ToString("F");
                        }
                    }
                }
            }
            catch ( Exception e)
            {
                log.Error("Exception whilst returning a date formatted for display", e);
                throw;
            }
        }
    }
}
