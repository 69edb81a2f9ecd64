/*
 * Builds an SQLite select over Adobe_images whose where clause tests the title returned by
 * getTitle on am.xmp, with Adobe_AdditionalMetadata left joined so images lacking that row give
 * null xmp. Word operations split the value on single spaces and chain one test per word with and,
 * using the same countdown as the camera serial builder; an operation outside the switch returns
 * the statement ending in "where ".
 */
namespace LRDisplay
{
    class whereTitle
    {
        public string buildTitle(criterion workingCriterion)
        {
            
            string finalClause = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, " + 
                                 "rootFile, pick from Adobe_images ai left join Adobe_AdditionalMetadata am on ai.id_local = am.image where ";
            string[] wordArray;
            int wordCount= 0;
            
            switch (workingCriterion.operation)
            {
                case "any":
                    // Matches the whole value as a substring of the title.
                    finalClause += "getTitle(am.xmp) like '%" + sqlText.escape(workingCriterion.value) + "%'";
                    break;

                case "all":

                    wordArray = workingCriterion.value.Split(' ');
                    wordCount = wordArray.Length;

                    foreach (string aWord in wordArray )
                    {
                    	// For "red sky" this emits like '%red%' and like '%sky%', so each word may
                    	// sit anywhere in the title and in either order.
                    	finalClause += "getTitle(am.xmp) like '%" + sqlText.escape(aWord) + "%' ";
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
                        // The four patterns require each word to stand alone between spaces or at
                        // either end of the title; "sky" matches "red sky" but not "skyline".
                        finalClause += "(getTitle(am.xmp) like '% " + sqlText.escape(aWord) + " %' or getTitle(am.xmp) like '" + sqlText.escape(aWord) + " %' or " +
                                       "getTitle(am.xmp) like '% " + sqlText.escape(aWord) + "' or getTitle(am.xmp) = '" + sqlText.escape(aWord) + "')";
                        if (wordCount != 1)
                        {
                            finalClause += "and ";
                            wordCount -= 1;
                        }
                    }
                    break;


                case "noneOf":

                    // The and-chain binds before the or, so with two words a title passes only if
                    // it lacks both of them.
                    finalClause += "getTitle(am.xmp) is null or ";
                    wordArray = workingCriterion.value.Split(' ');
                    wordCount = wordArray.Length;

                    foreach (string aWord in wordArray)
                    {
                        finalClause += "not (getTitle(am.xmp) like '%" + sqlText.escape(aWord) + "%')";
                        if (wordCount != 1)
                        {
                            finalClause += "and ";
                            wordCount -= 1;
                        }
                    }
                    break;


                // Each alternative is in parentheses; the value may begin the title or follow a
                // space, &, comma or ( character.
                case "beginsWith":
                    finalClause += "(getTitle(am.xmp) like '" + sqlText.escape(workingCriterion.value) +
                                    "%') or (getTitle(am.xmp) like '% " + sqlText.escape(workingCriterion.value) +
                                    "%') or (getTitle(am.xmp) like '%&" + sqlText.escape(workingCriterion.value) +
                                    "%') or (getTitle(am.xmp) like '%," + sqlText.escape(workingCriterion.value) +
                                    "%') or (getTitle(am.xmp) like '%(" + sqlText.escape(workingCriterion.value) + "%')";
                    break;


                // Mirror of beginsWith: the value ends the title or precedes a space, &, comma or
                // ) character.
                case "endsWith":
                    finalClause += "(getTitle(am.xmp) like '%" + sqlText.escape(workingCriterion.value) +
                                    "') or (getTitle(am.xmp) like '%" + sqlText.escape(workingCriterion.value) +
                                    " %') or (getTitle(am.xmp) like '%" + sqlText.escape(workingCriterion.value) +
                                    "&%') or (getTitle(am.xmp) like '%" + sqlText.escape(workingCriterion.value) +
                                    ",%') or (getTitle(am.xmp) like '%" + sqlText.escape(workingCriterion.value) + ")%')";
                    break;


                case "empty":
                    // Treats a missing title and an empty string alike; notEmpty below is its
                    // exact negation.
                    finalClause += "getTitle(am.xmp) is null or getTitle(am.xmp) = ''";
                    break;


                case "notEmpty":
                    finalClause += "(getTitle(am.xmp) is not null) and (getTitle(am.xmp) != '')";
                    break;


                default:
                    break;
            }
            return finalClause;
        }
    }
}
