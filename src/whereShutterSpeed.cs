using System;
using System.Globalization;
using System.Linq;

namespace LRDisplay
{
    /// <summary>
    /// Builds a shutter speed query; the value is parsed and written with the invariant culture, so
    /// a decimal point is expected and written whatever the user locale.
    /// </summary>
    class whereShutterSpeed
    {
        public string buildShutterSpeed(criterion workingCriterion) {
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image "
                    + "where shutterSpeed ";

            switch (workingCriterion.operation) {
                case "==":
                case "!=":
                    filter = filter + workingCriterion.operation + " " + Math.Round(Convert.ToDecimal(workingCriterion.value, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture) + " ";
                    break;
                // Comparisons are inverted, so asking for a speed faster than a value becomes a
                // smaller stored number, per the storage note below.
                case ">":   // have to reverse logic due to storage as 1/x sec = decimal
                    filter = filter + "<" + " " + Math.Round(Convert.ToDecimal(workingCriterion.value, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture);
                    break;
                case ">=":      // have to reverse logic due to storage as 1/x sec = decimal
                    filter = filter + "<=" + " " + Math.Round(Convert.ToDecimal(workingCriterion.value, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture);
                    break;
                case "<":       // have to reverse logic due to storage as 1/x sec = decimal
                    filter = filter + ">" + " " + Math.Round(Convert.ToDecimal(workingCriterion.value, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture);
                    break;
                case "<=":      // have to reverse logic due to storage as 1/x sec = decimal
                    filter = filter + ">=" + " " + Math.Round(Convert.ToDecimal(workingCriterion.value, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture);
                    break;
                // For "in", value is the upper bound and value2 the lower bound of the stored
                // number, both inclusive.
                case "in":
                    filter = filter + "<= " + Math.Round(Convert.ToDecimal(workingCriterion.value, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture) + " and shutterSpeed >= " + Math.Round(Convert.ToDecimal(workingCriterion.value2, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture) + " ";
                    break;
                // An unknown operation leaves the query ending in "where shutterSpeed ", which is
                // not a complete condition.
                default:
                    break;
            }
            return (filter);
        }
    }
}
