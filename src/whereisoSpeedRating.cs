/*
 * Builds a select of images filtered on the harvested EXIF isoSpeedRating, using an inclusive
 * range for 'in' and one comparison otherwise. It returns 'error' when the operator or a value
 * fails the checks that guard the text spliced into the SQL.
 */
using System.Globalization;

namespace LRDisplay
{
    class whereisoSpeedRating
    {
        public string buildIsoSpeedRating(criterion workingCriterion)
        {
            // The left join keeps images that have no EXIF row, but their isoSpeedRating is null.
            // A comparison with null is never true, so those images are not returned.
            string whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image where isoSpeedRating ";
            switch (workingCriterion.operation)
            {
                case "in":
                    /* In the Smart Collection panel, this will appear as two fields with >= op => in the second.
                     */
                    if (!isNumber(workingCriterion.value) || !isNumber(workingCriterion.value2))
                    {
                        return "error";
                    }
                    // Example: value 100 and value2 400 give 'isoSpeedRating >= 100 and
                    // isoSpeedRating <= 400 '.
                    whereString = whereString + ">= " + workingCriterion.value + " and isoSpeedRating <= " + workingCriterion.value2 + " ";
                    break;
                default:
                    if (!isComparison(workingCriterion.operation) || !isNumber(workingCriterion.value))
                    {
                        return "error";
                    }
                    whereString = whereString + workingCriterion.operation + " " + workingCriterion.value + " ";
                    break;
            }
            return whereString;
        }

        private static bool isNumber(string text)
        {
            double number;
            // Rejects text that does not parse in invariant culture, and also NaN and infinity,
            // which do parse.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && !double.IsNaN(number) && !double.IsInfinity(number);
        }

        private static bool isComparison(string text)
        {
            // Null, empty and any operator with a character outside <>=! return false.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char c in text)
            {
                if ("<>=!".IndexOf(c) < 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
