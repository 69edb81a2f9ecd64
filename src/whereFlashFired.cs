/*
 * Builds a flash filter from an inner join to AgHarvestedExifMetadata, which drops images without
 * an exif row, and switches on the value rather than the operation.
 */
using System.Linq;

namespace LRDisplay
{
    class whereFlashFired
    {
        public string buildFlashFired(criterion workingCriterion) {
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images as ai join AgHarvestedExifMetadata as ex on ai.id_local = ex.image "
                    + "where ex.flashFired ";

            // "true" and "false" compare flashFired with the operation against '1' or '0'.
            switch (workingCriterion.value) {
                case "true":
                    filter += workingCriterion.operation + " '1'";
                    break;
                case "false":
                    filter += workingCriterion.operation + " '0'";
                    break;
                // Any other value becomes a null test: "is null" for "==" and "is not null" for
                // every other operation.
                default:
                    if (workingCriterion.operation == "==") {
                        filter = filter + "is null";
                    } else {
                        filter = filter + "is not null";
                    }

                    break;
            }
            return (filter);
        }
    }
}
