/*
 * Builds an SQLite select over Adobe_images whose where clause filters on touchTime according to
 * one criterion, and supplies the quote-doubling helper that the builders in these files call
 * before placing a value in a string literal. Each branch turns touchTime, stored as seconds, into
 * a local yyyy-MM-dd string via datetime with 'unixepoch', 'localtime' and a fixed '+31 years'
 * shift, then compares that text. Because the format is zero-padded and year-first, text order
 * matches date order, so >, <, >= and like-prefix tests act as date tests.
 */
using System.Globalization;
using System;

namespace LRDisplay
{
    class whereTouchTime
    {
        /// <summary>
        /// Returns the full statement; an operation not in the switch leaves it ending in "where "
        /// with no condition.
        /// </summary>
        public string buildTouchTime(criterion workingCriterion)
        {
            string equalTo = "";
            string greaterThanEqual = "";

            string finalClause = "select id_local, captureTime, touchTime, orientation, rating, fileFormat," + 
                                 " colorLabels, rootFile, pick from Adobe_images where ";

            switch (workingCriterion.operation)
            {
                // The like with a trailing % makes the value a prefix, so a value of just year and
                // month matches every day in that month.
                case "==":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10)" + 
                        " like '" + sqlText.escape(workingCriterion.value) + "%'";
                    break;
                // Images with a null touchTime make the expression null, which fails not like, so
                // they are added back explicitly.
                case "!=":
                    finalClause += "(substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10)" + 
                        " not like '" + sqlText.escape(workingCriterion.value) + "%') or (touchTime is null)";
                    break;
                // Strict text comparison against the given date; rows whose touchTime is 0 are
                // excluded.
                case ">":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10)" + 
                        " " + workingCriterion.operation + " '" + sqlText.escape(workingCriterion.value) + "' and touchTime != 0";
                    break;
                case "<":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10)" + 
                        " " + workingCriterion.operation + " '" + sqlText.escape(workingCriterion.value) + "' and touchTime != 0";
                    break;
                // Keeps images touched on or after a cutoff date computed in C#: value 3 with
                // units weeks gives now minus 21 days. The value is parsed with the invariant
                // culture.
                case "inLast" :
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) >= ";

                    switch (workingCriterion.value_units)
                    {
                        case "days":
                            equalTo = System.DateTime.Now.AddDays(-(Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture))).ToString("s");
                            break;
                        case "weeks":
                            equalTo = System.DateTime.Now.AddDays(-(Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture) * 7)).ToString("s");
                            break;
                        case "months":
                            // Months and years go through Convert.ToInt16, so only whole numbers
                            // parse here, while days and weeks accept fractions.
                            equalTo = System.DateTime.Now.AddMonths((-(Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture)))).ToString("s");
                            break;
                        case "years":
                            equalTo = System.DateTime.Now.AddYears((-(Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture)))).ToString("s");
                            break;
                    }
                    // ToString("s") gives the sortable yyyy-MM-ddTHH:mm:ss form and its first 10
                    // characters are the date. A units value outside the four cases leaves the
                    // string empty, and Substring throws ArgumentOutOfRangeException.
                    finalClause += "'" + equalTo.Substring(0, 10) + "' "; 
                    break;

                // Mirror of inLast: strictly before the same cutoff, and rows whose touchTime is 0
                // are excluded.
                case "notInLast":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) < ";

                    switch (workingCriterion.value_units)
                    {
                        case "days":
                            greaterThanEqual = System.DateTime.Now.AddDays(-(Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture))).ToString("s");
                            break;
                        case "weeks":
                            greaterThanEqual = System.DateTime.Now.AddDays(-(Convert.ToDouble(workingCriterion.value, CultureInfo.InvariantCulture) * 7)).ToString("s");
                            break;
                        case "months":
                            greaterThanEqual = System.DateTime.Now.AddMonths((-(Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture)))).ToString("s");
                            break;
                        case "years":
                            greaterThanEqual = System.DateTime.Now.AddYears((-(Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture)))).ToString("s");
                            break;
                    }
                    finalClause += "'" + greaterThanEqual.Substring(0, 10) + "' and touchTime != 0"; 
                    break;

                // Inclusive range from value to value2, both compared as date text.
                case "in":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) >= '" + sqlText.escape(workingCriterion.value) +
                        "' and substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) <= '" + sqlText.escape(workingCriterion.value2) + "'";
                    break;
                case "today":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) " +
                        "like '" + System.DateTime.Today.ToString("yyyy-MM-dd") + "%'";
                    break;
                case "yesterday":
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) like '" +
                        System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "%'";
                    break;
                case "thisWeek":
                    // SQLite date() works in UTC here and rolls forward to the next Sunday from
                    // six days ago, giving the start of the current week (today on a Sunday).
                    finalClause += "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,10) >= date('now','-6 days','weekday 0')"; 
                    break;
                case "thisMonth":
                    // Compares only the first 7 characters, year and month, so any day in the
                    // current month matches; thisYear below does the same with 4 characters.
                    finalClause = finalClause + "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,7) == '" +
                        System.DateTime.Today.ToString("yyyy-MM") + "'";
                    break;
                case "thisYear":
                    finalClause = finalClause + "substr(datetime(touchTime,'unixepoch','localtime', '+31 years'),1,4) == '" + System.DateTime.Today.ToString("yyyy") + "'";
                    break;
                default:
                    break;
            }

            return finalClause;
        }
    }

    // double any single quotes so that a value can sit safely inside an SQL string literal
    static class sqlText
    {
        public static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
