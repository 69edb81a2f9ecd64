/*
 * Builds a select of images by long edge, which is the width when width is at least the height and
 * the height otherwise. 'in' tests an inclusive range, and any other operation is a single
 * comparison. The operator and values are checked before being spliced in, and a failed check
 * returns 'error'.
 */
using System.Globalization;

namespace LRDisplay
{
    class whereLongEdge
    {
        public string buildLongEdge(criterion workingCriterion)
        {
            string whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where ";
            if (workingCriterion.operation == "in")
            {
                if (!isNumber(workingCriterion.value) || !isNumber(workingCriterion.value2))
                {
                    return "error";
                }
                // Example: an image 4000 wide and 6000 high fails the first group, so its height,
                // 6000, is tested against the range. A square image takes the first group.
                whereString = whereString + "((fileWidth >= fileHeight) and fileWidth >= " + workingCriterion.value + " and fileWidth <= " + workingCriterion.value2 + ") or ((fileWidth < fileHeight) and fileHeight >= " + workingCriterion.value + " and fileHeight <= " + workingCriterion.value2 + ")";
            }
            else
            {
                if (!isComparison(workingCriterion.operation) || !isNumber(workingCriterion.value))
                {
                    return "error";
                }
                whereString = whereString + "((fileWidth >= fileHeight) and fileWidth " + workingCriterion.operation + " " + workingCriterion.value + ") or ((fileWidth < fileHeight) and fileHeight " + workingCriterion.operation + " " + workingCriterion.value + ")";
            }
            return whereString;
        }

        private static bool isNumber(string text)
        {
            double number;
            // Accepts only finite numbers written in invariant culture, so the text spliced into
            // the SQL is numeric.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && !double.IsNaN(number) && !double.IsInfinity(number);
        }

        private static bool isComparison(string text)
        {
            // Accepts only a non-empty operator made of <>=! characters.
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
