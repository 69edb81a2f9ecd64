/*
 * Builds a SQLite query that returns the image columns from Adobe_images, left-joined through the
 * IPTC metadata to the interned state name, and filters on that name in st.value. The criterion's
 * operation picks the shape of the where clause, and its value, with single quotes doubled,
 * supplies the text. The multi-word operations split the value on single spaces and join one
 * condition per word with and.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Resources;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Manages rule terms with the state/province/county property
    /// </summary>
    class whereState
    {
        // This method builds the where clause for the state choice
        /// <summary>
        /// For state/province method
        /// </summary>
        /// <param name="workingCriterion"></param>
        /// <returns></returns>
        public string buildState(criterion workingCriterion)
        {
            // Genetate the where clause
            // Determine which operation has been selected: ==, !=, any, all, words, noneOf, beginsWith, endsWith
            string sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from " +
                "Adobe_images ai left join AgHarvestedIptcMetadata ip on ai.id_local = ip.image left join AgInternedIptcState st " +
                "on ip.stateRef = st.id_local where ";
            string[] parameters;
            int itemNumber = 0;
            // Escaping happens before any split, so every word taken from the value keeps its
            // doubled quotes, turning d'Oise into d''Oise.
            string value = escapeValue(workingCriterion.value);
            switch (workingCriterion.operation)
            {
                case "==":
                    sql = sql + "st.value is '" + value + "'";
                    break;
                case "!=":
                    // Because the joins are left joins, images with no recorded state have a null
                    // st.value, and is not matches them where = would not.
                    sql = sql + "st.value is not '" + value + "'";
                    break;
                case "any":
                    sql = sql + "st.value like '%" + value + "%'";
                    break;
                case "all":
                    parameters = value.Split(' ');
                    // itemNumber counts down so that and is appended after every term but the
                    // last; for New South it gives two like terms joined by one and. Repeated
                    // spaces give empty words, whose '%%' pattern matches any non-null state.
                    itemNumber = parameters.Length;
                    foreach (string parameter in parameters)
                    {
                        sql = sql + "st.value like '%" + parameter + "%' ";
                        if (itemNumber != 1)
                        {
                            sql = sql + "and ";
                            itemNumber--;
                        } //if
                    } //foreach
                    break;
                case "words":
                    parameters = value.Split(' ');
                    itemNumber = parameters.Length;
                    foreach (string parameter in parameters)
                    {
                        // The four patterns accept the word in the middle, at the start, at the
                        // end, or as the whole value, so York matches New York but not Yorkshire.
                        sql = sql + "(" + "st.value like '% " + parameter + " %' or st.value like '" + parameter +
                            " %' or st.value like '% " + parameter + "' or st.value = '" + parameter + "')";
                        if (itemNumber != 1)
                        {
                            sql = sql + "and ";
                            itemNumber--;
                        }//if
                    } //foreach
                    break;
                case "noneOf":
                    // No parentheses are used: the AND terms bind before the OR. Images with no
                    // state always match.
                    sql = sql + "st.value is null or ";
                    parameters = value.Split(' ');
                    itemNumber = parameters.Length;
                    foreach (string parameter in parameters)
                    {
                        sql = sql + "not (" + "st.value like '%" + parameter + "%')";
                        if (itemNumber != 1)
                        {
                            sql = sql + "and ";
                            itemNumber--;
                        } //if
                    } //foreach
                    break;
                case "beginsWith":
                    // Matches the value at the start of the state or right after a space,
                    // ampersand or opening parenthesis, that is, at the start of any word in it.
                    sql = sql + "st.value like '" + value + "%' or st.value like '% " + value + "%' or st.value like '%&" +
                                  value + "%' or st.value like '%(" + value + "%'";
                    break;
                case "endsWith":
                    // Mirrors beginsWith by matching the value at the end of the state or before a
                    // space, ampersand or closing parenthesis.
                    sql = sql + "st.value like '%" + value + "' or st.value like '%" + value + " %' or st.value like '%"
                        + value + "&%' or st.value like '%" + value + ")%'";
                    break;
            } //Switch
            return sql;
        }

        // Doubles single quotes so the value stays inside its SQL literal
        private static string escapeValue(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

    }
}
