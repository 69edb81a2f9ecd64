using System;
using System.Linq;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Manages rule terms with the copy name property
    /// </summary>
    class whereCopyname
    {
        /// <summary>
        /// Gets the SQL for the copy name selection term
        /// </summary>
        /// <param name="workingCriterion"></param>
        /// <returns></returns>
        public string buildCopyname(criterion workingCriterion)
        {
            // Generate the where clause
            // Determine which operation has been selected: any, all, noneOf, beginsWith, endsWith, empty, notEmpty
            string sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from " +
                "Adobe_images ai where ";
            string[] parameters;
            int itemNumber = 0;
            // Quotes are doubled before any text is added to the SQL below.
            string value = escapeValue(workingCriterion.value);
            // An unknown operation leaves the SQL ending in "where ".
            switch (workingCriterion.operation)
            {
                case "any":
                    sql = sql + "ai.copyName like '%" + value + "%'";
                    break;
                case "all":
                    // Words are separated by single spaces, and the countdown puts "and" only
                    // between terms.
                    parameters = value.Split(' ');
                    itemNumber = parameters.Length;
                    foreach (string parameter in parameters)
                    {
                        sql = sql + "ai.copyName like '%" + parameter + "%' ";
                        if (itemNumber != 1)
                        {
                            sql = sql + "and ";
                            itemNumber--;
                        } //if
                    } //foreach
                    break;
                case "noneOf":
                    // Images with no copy name always match. The NOT terms are joined by "and", so
                    // an image fails when it contains any word.
                    sql = sql + "ai.copyName is null or ";
                    parameters = value.Split(' ');
                    itemNumber = parameters.Length;
                    foreach (string parameter in parameters)
                    {
                        sql = sql + "not (ai.copyName like '%" + parameter + "%')";
                        if (itemNumber != 1)
                        {
                            sql = sql + "and ";
                            itemNumber--;
                        } //if
                    } //foreach
                    break;
                case "beginsWith":
                    // The match can start at the start of the value or after a space, an '&' or a
                    // '('.
                    sql = sql + "(ai.copyName like '" + value + "%') or (ai.copyName like '% " + value + "%') or (ai.copyName like '%&" +
                                  value + "%') or (ai.copyName like '%(" + value + "%')";
                    break;
                case "endsWith":
                    // The match can end at the end of the value or before a space, an '&' or a
                    // ')'.
                    sql = sql + "(ai.copyName like '%" + value + "') or (ai.copyName like '%" + value + " %') or (ai.copyName like '%"
                        + value + "&%') or (ai.copyName like '%" + value + ")%')";
                    break;
                case "empty":
                    // Both NULL and the empty string count as empty, so notEmpty must exclude
                    // both.
                    sql = sql + "ai.copyName is null or ai.copyName = ''";
                    break;
                case "notEmpty":
                    sql = sql + "(ai.copyName is not null) and (ai.copyName != '')";
                    break;
            } //Switch
            return sql;
        } // buildCopyname

        // Doubles single quotes so the value stays inside its SQL literal
        private static string escapeValue(string text)
        {
            // Null passes through, and Split then throws for the multi-word operations.
            return text == null ? null : text.Replace("'", "''");
        }
    } // class
} // namespace
