/*
 * Builds an SQLite select over Adobe_images that compares fileFormat with the escaped value,
 * placing the criterion's operation text directly between them.
 */
namespace LRDisplay
{
    class whereFileFormat
    {
        public string buildFileFormat(criterion workingCriterion)
        {
            string finalClause = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, " +
                "rootFile, pick from Adobe_images where ";
            finalClause = finalClause + "fileFormat " + workingCriterion.operation + " '" + sqlText.escape(workingCriterion.value) + "' ";
            return finalClause;
        }
    }
}
