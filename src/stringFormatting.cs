/*
 * Rounds numeric text to one decimal place for display, returning the input text unchanged when it
 * can't be parsed.
 */
using System;

namespace LRDisplay
{
    public static class stringFormatting
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region general string functions
        /// <summary>
        /// Parses with the invariant culture, rounds half away from zero and drops a trailing ".0":
        /// "2.25" gives 2.3, "4.96" rounds to 5.0 and returns 5, and "3" stays 3. Errors, including
        /// null or exponent text, are logged and the input is returned unchanged.
        /// </summary>
        public static String smartRoundingString(String unroundedString)
        {
            try
            {
                decimal numericString = Decimal.Parse(unroundedString, System.Globalization.CultureInfo.InvariantCulture);
                String roundedUpString = Decimal.Round((numericString), 1, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (roundedUpString.Length >= 3 && roundedUpString.Substring(roundedUpString.Length - 2, 2) == ".0")
                {
                    roundedUpString = roundedUpString.Substring(0, roundedUpString.Length - 2);
                }
                unroundedString = roundedUpString;
            }
            catch (Exception e)
            {
                log.Error("Exception whilst rounding a string. Unrounded string = " + unroundedString, e);
            }
            return (unroundedString);
        }
        #endregion

    }
}
