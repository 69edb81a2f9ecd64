/*
 * Builds a select of images filtered on bitDepth, using an inclusive range for 'in' and a single
 * comparison otherwise. The operator and the values are spliced into the SQL as text, so both are
 * checked first, and a failed check returns 'error' instead of SQL.
 */
using System.Globalization;

namespace LRDisplay
{
    class whereBitDepth
    {
        public string buildBitDepth(criterion workingCriterion)
        {
            string whereString = "";
            if (workingCriterion.operation == "in")
            {
                /* In the Smart Collection panel, this will appear as two fields with >= op => in the second.
                 */
                if (!isNumber(workingCriterion.value) || !isNumber(workingCriterion.value2))
                {
                    return "error";
                }
                // Example: value 8 and value2 16 give 'bitDepth >= 8 and bitDepth <= 16'. The
                // values are inserted as their original text, not as the parsed number.
                whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where bitDepth >= " + workingCriterion.value + " and bitDepth <= " + workingCriterion.value2; 
            }
            else
            {
                if (!isComparison(workingCriterion.operation) || !isNumber(workingCriterion.value))
                {
                    return "error";
                }
                whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where bitDepth " + workingCriterion.operation + " " + workingCriterion.value;
            }
            return whereString;
        }

        private static bool isNumber(string text)
        {
            double number;
            // Invariant culture with NumberStyles.Float accepts '8', '8.5' and '1e3' but rejects
            // '8,5'. NaN and infinity parse successfully, so they are refused separately.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && !double.IsNaN(number) && !double.IsInfinity(number);
        }

        private static bool isComparison(string text)
        {
            // Only characters from <>=! pass, so words such as like never reach the SQL. The order
            // of the characters is not checked.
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
