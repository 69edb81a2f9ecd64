/*
 * Builds a SQLite select over Adobe_images that keeps rows whose captureTime meets one criterion,
 * so only the where clause changes between operations. captureTime is compared as text. Exact-day
 * tests use like with a trailing %, and range tests compare its first 10, 7 or 4 characters as
 * strings. Typed values are quoted with escapeValue, and relative cutoffs come from the local
 * clock. An operation that matches no case returns the query ending in "where ".
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data.SqlClient;
using RALVORIA.Security;
using log4net;
using ImageMagick;
using System.Drawing.Imaging;
using System.Globalization;

namespace LRDisplay {
    class whereCaptureTime {
        public string buildCaptureTime(criterion workingCriterion) {

            string where_Sql = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                        "from Adobe_images where ";
            DateTime cutoffDate;

            String dateString = "";
            switch (workingCriterion.operation) {
                case ("=="):
                    // Prefix match, so a partial value such as a year-month matches every capture
                    // in that month.
                    where_Sql += "captureTime like '" + escapeValue(workingCriterion.value) + "%'";
                    break;
                case ("!="):
                    // Null captureTime rows are added explicitly because not like on null yields
                    // null, which where treats as false.
                    where_Sql += "(captureTime not like '" + escapeValue(workingCriterion.value) + "%') " +
                        "or (captureTime is null)";
                    break;
                case (">"):
                case ("<"):
                    // Plain string comparison of the date part, which orders correctly only when
                    // the value has the same zero-padded year-month-day form.
                    where_Sql += "substr(captureTime,1,10) " + workingCriterion.operation + " '" +
                        escapeValue(workingCriterion.value) + "' ";
                    break;
                case ("inLast"):
                    where_Sql += "substr(captureTime,1,10) >= ";
                    // Units other than these four leave dateString empty, and the Substring on the
                    // line after the switch then throws ArgumentOutOfRangeException.
                    switch (workingCriterion.value_units) {
                        case ("days"):
                            // Days and weeks parse as double, so fractional counts work: "1.5"
                            // days moves the cutoff back 36 hours.
                            cutoffDate = DateTime.Now.AddDays(-Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture));
                            // The "s" sortable pattern starts with yyyy-MM-dd, so the first 10
                            // characters taken below are the cutoff date.
                            dateString = cutoffDate.ToString("s");
                            break;
                        case ("weeks"):
                            cutoffDate = DateTime.Now.AddDays(-(Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture) * 7));
                            dateString = cutoffDate.ToString("s");
                            break;
                        case ("months"):
                            // Months and years go through Convert.ToInt16, so the value must be
                            // whole-number text within the short range; "2.5" throws
                            // FormatException.
                            cutoffDate = DateTime.Now.AddMonths(-Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture));
                            dateString = cutoffDate.ToString("s");
                            break;
                        case ("years"):
                            cutoffDate = DateTime.Now.AddYears(-Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture));
                            dateString = cutoffDate.ToString("s");
                            break;
                    }
                    // Only the date of the cutoff is kept, so the whole cutoff day counts: "7
                    // days" run at any hour includes everything from the same weekday a week
                    // earlier.
                    where_Sql += "'" + dateString.Substring(0, 10) + "' ";
                    break;
                case ("notInLast"):
                    // Strict less-than, so the cutoff day itself is excluded here and included by
                    // inLast; null captureTime rows fall out of both.
                    where_Sql += "substr(captureTime,1,10) < ";
                    switch (workingCriterion.value_units) {
                        case ("days"):
                            cutoffDate = DateTime.Now.AddDays(-Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture));
                            dateString = cutoffDate.ToString("s");
                            break;
                        case ("weeks"):
                            cutoffDate = DateTime.Now.AddDays(-(Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture) * 7));
                            dateString = cutoffDate.ToString("s");
                            break;
                        case ("months"):
                            cutoffDate = DateTime.Now.AddMonths(-Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture));
                            dateString = cutoffDate.ToString("s");
                            break;
                        case ("years"):
                            cutoffDate = DateTime.Now.AddYears(-Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture));
                            dateString = cutoffDate.ToString("s");
                            break;
                    }
                    where_Sql += "'" + dateString.Substring(0, 10) + "'";
                    break;
                case ("in"):
                    // Inclusive at both ends by day, so value and value2 both count.
                    where_Sql += "substr(captureTime,1,10) >= '" + escapeValue(workingCriterion.value) +
                        "' and substr(captureTime,1,10) <= '" + escapeValue(workingCriterion.value2) + "'";
                    break;
                case ("today"):
                    // Uses the local date, unlike thisWeek, which relies on SQLite's date('now').
                    where_Sql += "captureTime like '" + DateTime.Today.ToString("yyyy-MM-dd") + "%'";
                    break;
                case ("yesterday"):
                    where_Sql += "captureTime like '" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "%'";
                    break;
                case ("thisWeek"):
                    // SQLite's date() goes back 6 days and then forward to the next Sunday, which
                    // gives the start of the current Sunday-based week in UTC, today on a Sunday.
                    where_Sql += "substr(captureTime,1,10) >= date('now','-6 days','weekday 0')";
                    break;
                case ("thisMonth"):
                    // Year and month only: the first 7 characters must equal the current local
                    // yyyy-MM.
                    where_Sql += "substr(captureTime,1,7) == '" +
                        DateTime.Today.ToString("yyyy-MM") + "'";
                    break;
                case ("thisYear"):
                    where_Sql += "substr(captureTime,1,4) == '" +
                        DateTime.Today.ToString("yyyy") + "'";
                    break;

            }
            return where_Sql;

        }

        /// <summary>
        /// Doubling single quotes keeps the value inside its SQL literal; null is returned
        /// unchanged and concatenates as nothing.
        /// </summary>
        private static string escapeValue(string text) {
            return text == null ? text : text.Replace("'", "''");
        }
    }
}
