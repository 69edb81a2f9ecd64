/*
 * Builds a select of images whose hasDevelopAdjustmentsEx equals 1 for isTrue; any other operation
 * uses != 1, which in SQL matches no row where the flag is null.
 */
using System.Linq;

namespace LRDisplay
{
    class whereHasAdjustments
    {
        public string buildHasAdjustments(criterion workingCriterion)
        {
            string sqlCriterion = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                "from Adobe_images ai join Adobe_imageDevelopSettings ds on ai.id_local = ds.image where hasDevelopAdjustmentsEx ";

            if (workingCriterion.operation == "isTrue")
                sqlCriterion += "== 1";
            else
                sqlCriterion += "!= 1";

            return sqlCriterion;
        }
    }
}
