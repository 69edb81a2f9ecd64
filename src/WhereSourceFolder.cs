/*
 * Builds a select of images whose full folder path matches the criterion value with LIKE, and
 * returns it for smartCollectionCommand to combine with other clauses. The full path is
 * rf.absolutePath followed by fo.pathFromRoot. The operation picks the pattern: the whole value as
 * one substring, every word as a substring, every word as a whole path word, none of the words, or
 * a folder name that starts or ends with the value. All user text goes through escapeLiteral
 * before it is spliced into a quoted literal.
 */
namespace LRDisplay
{
    class WhereSourceFolder
    {
        public string buildSourceFolder(criterion workingCriterion)
        {
            // The joins lead from each image through its root file to its folder and root folder,
            // so the two path pieces are available. The string ends in 'and ', and the chosen case
            // completes it with its condition.
            string whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai, AGLibraryFile lf join AgLibraryFolder fo on lf.folder = fo.id_local join AgLibraryRootFolder rf on fo.rootFolder = rf.id_local where ai.rootfile = lf.id_local and ";
            // Counts the words still to write; when it reaches 1, the current word is the last one
            // and gets no trailing ' and '.
            int criteriacount = 0;
            string[] generalFolderText;
            /* Values holding several words are split into individual words before testing.
             * "word1 word2 word3" becomes "/word1/%" or "/word1 %" or "% word1/%" or "% word1 %", "/word2/%" or "/word2 %" or "% word2/%" or "% word2 %", "/word3/%" or "/word3 %" or "% word3/%" or "% word3 %"
             * The tests for the individual words are joined with and.
             * Use slashes at the left and right to prevent the search matching the disk root name or a higher folder with the same leaf name.
             */
            switch (workingCriterion.operation)
            {
                case "any":
                    // The whole value, spaces included, is a single substring. Percent and
                    // underscore are not escaped, so they act as LIKE wildcards.
                    whereString = whereString + "rf.absolutePath || fo.pathFromRoot like '%" + escapeLiteral(workingCriterion.value) + "%'";
                    break;
                case "all":
                    // Example: 'city trip' splits into two words, so criteriacount starts at 2.
                    // The first word writes like '%city%' and, the count drops to 1, and the
                    // second word writes like '%trip%' with no joiner. Consecutive spaces give
                    // empty words and so the pattern '%%'.
                    generalFolderText = workingCriterion.value.Split(' ');
                    criteriacount = generalFolderText.Length;
                    foreach (string strVal in generalFolderText)
                    {
                        if (criteriacount == 1)
                        {
                            whereString = whereString + "rf.absolutePath || fo.pathFromRoot like '%" + escapeLiteral(strVal) + "%'";
                        }
                        else
                        {
                            whereString = whereString + "rf.absolutePath || fo.pathFromRoot like '%" + escapeLiteral(strVal) + "%' and ";
                            criteriacount--;
                        }
                    }
                    break;
                case "words":
                    generalFolderText = workingCriterion.value.Split(' ');
                    criteriacount = generalFolderText.Length;
                    foreach (string strVal in generalFolderText)
                    {
                        string safeVal = escapeLiteral(strVal);
                        if (criteriacount == 1)
                        {

                            // The parentheses keep the four or-ed patterns together, so the and
                            // between words applies to whole groups.
                            whereString = whereString + "(rf.absolutePath || fo.pathFromRoot like '%/" + safeVal + "/%' or rf.absolutePath || fo.pathFromRoot like '%/" + safeVal + " %' or rf.absolutePath || fo.pathFromRoot like '% " + safeVal + "/%' or rf.absolutePath || fo.pathFromRoot like '% " + safeVal+ " %')";
                        }
                        else
                        {
                            whereString = whereString + "(rf.absolutePath || fo.pathFromRoot like '%/" + safeVal + "/%' or rf.absolutePath || fo.pathFromRoot like '%/" + safeVal + " %' or rf.absolutePath || fo.pathFromRoot like '% " + safeVal + "/%' or rf.absolutePath || fo.pathFromRoot like '% " + safeVal + " %') and ";
                            criteriacount--;
                        }
                    }
                    break;
                case "noneOf":
                    generalFolderText = workingCriterion.value.Split(' ');
                    criteriacount = generalFolderText.Length;
                    foreach (string strVal in generalFolderText)
                    {
                        if (criteriacount == 1)
                        {
                            // Each word is negated on its own and the negations are joined with
                            // and, so a path is kept only if it contains none of the words.
                            whereString = whereString + "not (rf.absolutePath || fo.pathFromRoot like '%" + escapeLiteral(strVal) + "%')";
                        }
                        else
                        {
                            whereString = whereString + "not (rf.absolutePath || fo.pathFromRoot like '%" + escapeLiteral(strVal) + "%') and ";
                            criteriacount--;
                        }
                    }
                    break;
                case "beginsWith":
                    // The slash before the value ties the match to the start of some folder name
                    // in the path.
                    whereString = whereString + "rf.absolutePath || fo.pathFromRoot like '%/" + escapeLiteral(workingCriterion.value) + "%'";
                    break;
                case "endsWith":
                    // The slash after the value ties the match to the end of some folder name in
                    // the path.
                    whereString = whereString + "rf.absolutePath || fo.pathFromRoot like '%" + escapeLiteral(workingCriterion.value) + "/%'";
                    break;
            }
            return whereString;
        }

        private static string escapeLiteral(string text)
        {
            // Doubling single quotes keeps the value inside the SQL string literal, so it's
            // becomes it''s. A null value is returned as null.
            return text == null ? text : text.Replace("'", "''");
        }
    }
}
