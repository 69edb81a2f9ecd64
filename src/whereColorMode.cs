/*
 * Builds a select over Adobe_images filtered on colorMode, inserting the criterion's operation and
 * value into the where clause as given, unquoted.
 */
using System.Linq;

namespace LRDisplay
{
    class whereColorMode
    {
        public string buildColorMode(criterion workingCriterion) {
            string thisFilter = "";

            thisFilter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai where colorMode " + workingCriterion.operation + " " + workingCriterion.value;

            return (thisFilter);
        }
    }
}
