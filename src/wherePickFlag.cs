/*
 * Builds a select over Adobe_images alone, comparing pick with the criterion's operation and value
 * inserted unquoted, followed by a trailing space.
 */
using System.Linq;

namespace LRDisplay
{
    class wherePickFlag
    {
        public string buildPickFlag(criterion workingCriterion) {
            string filter = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images where ";

            filter = filter + @"pick " + workingCriterion.operation + " " + workingCriterion.value + " ";
            return (filter);
        }
    }
}
