/*
 * Converts shutter speeds between the APEX time value and display text. fromApex treats a value v
 * as an exposure of 1/2^v seconds, falls back to "1/1000" on extreme, infinite, zero or
 * overflowing intermediate values, and formats through stringFormatting.smartRoundingString.
 * toApex goes the other way, returning -log2 of the exposure time rounded to 6 places; on
 * unparsable input it logs, shows a message box and rethrows.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    public static class shutterSpeed
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Worked example: "8" gives 2^8 = 256, so the exposure is 1/256 s and the text is "1/"
        /// plus the rounded 256 plus " sec"; "-1" gives 2^-1 = 0.5, an exposure of 2 s, and the
        /// rounded 2 plus " secs".
        /// </summary>
        public static string fromApex(string apexValue)
        {
            try

            {
                decimal apexValueNumeric;
                double timeValueNumeric, convertedTime;
                // convert the apex value into a 'common' shutter speed value.
                apexValueNumeric = decimal.Parse(apexValue, CultureInfo.InvariantCulture);

                // guard against the extreme values
                if ((apexValueNumeric == decimal.MinValue || apexValueNumeric == decimal.MaxValue))
                {
                    return "1/1000";
                }

                timeValueNumeric = Convert.ToDouble(apexValueNumeric, CultureInfo.InvariantCulture);
                if (timeValueNumeric == double.NegativeInfinity || timeValueNumeric == double.PositiveInfinity)
                {
                    return "1/1000";
                }

                // Very negative values underflow Math.Pow to 0, which would otherwise leave
                // nothing to divide by.
                convertedTime = Math.Pow(2, timeValueNumeric);
                if (convertedTime == 0)
                {
                    return "1/1000";
                }

                // The cast to decimal throws OverflowException when the power exceeds the decimal
                // range, which the catch below maps to "1/1000".
                decimal workingShutter = 1 / (decimal)convertedTime;
                string strWorkingShutter;

                // Exposures of one second or longer are shown as seconds, shorter ones as a
                // fraction with numerator 1.
                if (workingShutter >= new decimal(1))
                {
                    if (workingShutter == new decimal(1))
                    {
                        return "1 sec";
                    }

                    strWorkingShutter = stringFormatting.smartRoundingString(workingShutter.ToString(CultureInfo.InvariantCulture)) +
                                        " secs";
                }
                else
                {
                    decimal denominator = 1 / workingShutter;
                    if (denominator == new decimal(0))
                    {
                        return "1/1000";
                    }

                    strWorkingShutter = "1/" + stringFormatting.smartRoundingString(((1 / workingShutter).ToString(CultureInfo.InvariantCulture))) + " sec";
                }

                return (strWorkingShutter);

            }
            catch (OverflowException)
            {
                return ("1/1000");
            }
        }

        public static double toApex(string shutterNormal)
        {
            // "30+" is treated as 30, giving -log2(30) = -4.906891.
            if (shutterNormal == "30+") { shutterNormal = "30"; }
            int indexOfDivisionSign = shutterNormal.IndexOf("/", StringComparison.Ordinal);

            try
            {
                // Whole or decimal seconds: "2" gives -log2(2) = -1.
                if (indexOfDivisionSign == -1)
                {
                    return (Math.Round(-1 * Math.Log(Convert.ToDouble(shutterNormal, CultureInfo.InvariantCulture)) / Math.Log(2), 6));
                }

                // Only the text after the slash is read, so the numerator is taken as 1: "1/250"
                // gives -log2(1/250) = 7.965784.
                return (Math.Round(-1 * Math.Log(1 / Convert.ToDouble(shutterNormal.Substring(indexOfDivisionSign + 1), CultureInfo.InvariantCulture)) / Math.Log(2), 6));
            }

            // Extremely unlikely but catch it in a 'pretty' way
            catch (FormatException)
            {
                log.Error("Tried to convert a shutter speed to Apex format but the shutter speed '" + shutterNormal + "' was in an invalid format");
                MessageBox.Show("Apologies, there was a problem converting the selected shutter speed into the 'Apex' format that Lightroom uses" + Environment.NewLine + Environment.NewLine +
                                "Please report this as a possible fault quoting 'invalid shutter speed  " + shutterNormal + " supplied to shutterSpeed.toApex'" + Environment.NewLine + Environment.NewLine +
                                "Sorry for the inconvenience.  In the meantime things should still work if you avoid selecting this shutter speed", "Error", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                throw;
            }
            catch (Exception eGeneral)
            {
                log.Error("Non-format exception occurred whilst converting a shutter speed to Apex format. Original shutter speed was " + shutterNormal, eGeneral);
                throw;
            }
        }
    }
}
