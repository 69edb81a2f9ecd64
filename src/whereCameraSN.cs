/*
 * Builds an SQLite select over Adobe_images that filters on the camera serial number, reached by
 * left joins through AgHarvestedExifMetadata to AgInternedExifCameraSN, so images without a serial
 * still appear with sn.value null. The operation picks the shape of the test, and multi-word
 * operations split the value on single spaces and join one test per word with and.
 */
namespace LRDisplay
{
    class whereCameraSN
    {
        public string buildCameraSN(criterion workingCriterion)
        {
            string finalClause = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, " +
                                 "rootFile, pick from Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image left join" + 
                                 " AgInternedExifCameraSN sn on ex.cameraSNRef = sn.id_local where ";
            string[] wordArray;
            int wordCount = 0;

            switch (workingCriterion.operation)
            {
                case "==":
                    // SQLite's is compares like = but treats null as a comparable value; with is
                    // not below, images whose serial is null pass the != test.
                    finalClause += "sn.value is '" + sqlText.escape(workingCriterion.value) + "'";
                    break;

                case "!=":
                    finalClause += "sn.value is not '" + sqlText.escape(workingCriterion.value) + "'";
                    break;

                case "any":
                    // Substring match of the whole value anywhere in the serial.
                    finalClause += "sn.value like '%" + sqlText.escape(workingCriterion.value) + "%'";
                    break;

                 case "all":

                    // Splitting on ' ' keeps empty entries, so two spaces in a row give an empty
                    // word and a test of like '%%'.
                    wordArray = workingCriterion.value.Split(' ');
                    wordCount = wordArray.Length;

                    foreach (string aWord in wordArray )
                    {
                    	finalClause += "sn.value like '%" + sqlText.escape(aWord) + "%' ";
                        // wordCount counts down so every word but the last is followed by and; for
                        // "AB CD" the result is like '%AB%' and like '%CD%'.
                        if (wordCount != 1)
                        {
                            finalClause += "and ";
                            wordCount -= 1;
                        }
                    }
                    break;


                case "words":

                    wordArray = workingCriterion.value.Split(' ');
                    wordCount = wordArray.Length;

                    foreach (string aWord in wordArray)
                    {
                        // The four patterns accept the word surrounded by spaces, at the start, at
                        // the end, or as the whole serial, so it must appear as a space-separated
                        // word.
                        finalClause += "(sn.value like '% " + sqlText.escape(aWord) + " %' or sn.value like '" + sqlText.escape(aWord) + " %' or " +
                                       "sn.value like '% " + sqlText.escape(aWord) + "' or sn.value = '" + sqlText.escape(aWord) + "')";
                        if (wordCount != 1)
                        {
                            finalClause += "and ";
                            wordCount -= 1;
                        }
                    }
                    break;


                case "noneOf":

                    // The "not like" terms are joined by and, which binds before the null test's
                    // or, so a serial passes only if every word is absent.
                    finalClause += "sn.value is null or ";
                    wordArray = workingCriterion.value.Split(' ');
                    wordCount = wordArray.Length;

                    foreach (string aWord in wordArray)
                    {
                        finalClause += "not (sn.value like '%" + sqlText.escape(aWord) + "%')";
                        if (wordCount != 1)
                        {
                            finalClause += "and ";
                            wordCount -= 1;
                        }
                    }
                    break;


                // Matches the value at the start of the serial or right after a space, & or (
                // character; the four tests are joined by or with no outer parentheses.
                case "beginsWith":
                    finalClause += "sn.value like '" + sqlText.escape(workingCriterion.value) +
                                    "%' or sn.value like '% " + sqlText.escape(workingCriterion.value) +
                                    "%' or sn.value like '%&" + sqlText.escape(workingCriterion.value) +
                                    "%' or sn.value like '%(" + sqlText.escape(workingCriterion.value) + "%'";
                    break;


                // Mirror of beginsWith: the value at the end of the serial or just before a space,
                // & or ) character.
                case "endsWith":
                    finalClause += "sn.value like '%" + sqlText.escape(workingCriterion.value) +
                                    "' or sn.value like '%" + sqlText.escape(workingCriterion.value) +
                                    " %' or sn.value like '%" + sqlText.escape(workingCriterion.value) +
                                    "&%' or sn.value like '%" + sqlText.escape(workingCriterion.value) + ")%'";
                    break;
            }
            return finalClause;
        }
    }
}
