/*
 * Compares ex.hasGPS with the criterion's operation against 1 when the value is exactly "true",
 * and against 0 otherwise, including null. The inner join drops images without an exif row.
 */
using System.Linq;

namespace LRDisplay
{
    class whereHasGPSData
    {
        public string buildHasGPSData(criterion workingCriterion) {
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai join AgHarvestedExifMetadata ex on ai.id_local = ex.image "
                    + "where ex.hasGPS " + workingCriterion.operation + " ";
            if (workingCriterion.value == "true") {
                filter += "1";
            } else {
                filter += "0";
            }
            return (filter);
        }
    }
}
