/*
 * Builds the where clause for the picture query from the selection settings. Each enabled
 * criterion appends a condition that starts with "and ", and at the end the leading "and" is
 * replaced by " where ". Text settings go through escapeQuotes, while numeric settings and the
 * rating operator are inserted as they are. If no criterion is enabled, the result is an empty
 * string.
 */
using System;
using System.Data.SQLite;
using System.Reflection;
using log4net;
namespace LRDisplay {
	class selectedPicturesCommand {
		/// <summary>
		/// Formatting with this culture writes doubles with a "." decimal separator, as the SQL
		/// text needs, whatever the machine's locale.
		/// </summary>
		System.Globalization.CultureInfo UKEnglish = new System.Globalization.CultureInfo("en-GB");
		string commandText = "";
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public string getCommandText() {
            //from which files does the user want to see a picture?
            //========================================================================================================================
            //Selection control flow
            //========================================================================================================================                
            //define Where clause using the set of different selection conditions selected
            double newValue;
            double oldValue;
            //additional clauses
            if(Properties.Settings.Default.selectRating) {
                // The literal "unrated" selects images with no rating. Any other value is compared
                // with the chosen operator, so operator ">=" and value "3" give "and ai.rating >=
                // 3 ".
                if (Properties.Settings.Default.selectRatingValue == "unrated") {
                    commandText += "and ai.rating is null ";
                } else {
                    commandText += "and ai.rating " + Properties.Settings.Default.selectRatingOperator + " " + Properties.Settings.Default.selectRatingValue + " ";
                }
            }
            if(Properties.Settings.Default.selectCamera) {
                commandText += "and cameraModel = '" + escapeQuotes(Properties.Settings.Default.selectCameraValue) + "' ";
            }
            if(Properties.Settings.Default.selectLens) {
                commandText += "and lens = '" + escapeQuotes(Properties.Settings.Default.selectLensValue) + "' ";
            }
            if(Properties.Settings.Default.selectShutterSpeed) {
                try {
                    // A minimum of "30+" adds only an upper bound, taken from the converted value
                    // of "30".
                    if (Properties.Settings.Default.selectShutterSpeedMin == "30+") {
                        oldValue = shutterSpeed.toApex("30");
                        commandText += "and shutterSpeed <= " + oldValue.ToString(UKEnglish)+ " ";
                    } else {
                        // The converted minimum becomes the upper bound (<=) and the converted
                        // maximum the lower bound (>=). If the minimum fails to parse, the outer
                        // FormatException handler drops the whole criterion. If only the maximum
                        // fails, toApex throws before the append, so the inner handler leaves
                        // nothing added.
                        oldValue = shutterSpeed.toApex(Properties.Settings.Default.selectShutterSpeedMin);
                        try {
                            if (Properties.Settings.Default.selectShutterSpeedMax == "30+") {
                                commandText += "and shutterSpeed <= " +  oldValue.ToString(UKEnglish) + " ";
                            } else {
                                newValue = shutterSpeed.toApex(Properties.Settings.Default.selectShutterSpeedMax);
                                commandText += "and shutterSpeed <= " +  oldValue.ToString(UKEnglish) + " and " +  "shutterSpeed >= " + newValue.ToString(UKEnglish) + " ";
                            }
                        } catch (FormatException) {
                        }
                    }
                } catch (FormatException) {
                    //do nothing for this criterion
                } catch (Exception e) {
                    // Any non-format failure is logged and then rethrown, so the caller still sees
                    // it.
                    log.Error("Non-format exception occurred while setting up selected pictures command and calculating shutter speeds", e);
                    throw;
                }
            }
            // Minimum and maximum are inserted unconverted and form an inclusive range.
            if (Properties.Settings.Default.selectFocalLength) {
                commandText += "and focalLength >= " + Properties.Settings.Default.selectFocalLengthMin + " and focalLength <= " +  Properties.Settings.Default.selectFocalLengthMax + " ";
            }
            if (Properties.Settings.Default.selectISO) {
                commandText += "and ISOSpeedRating = " + Properties.Settings.Default.selectISONumber + " ";
            }
            if (Properties.Settings.Default.selectAperture) {
                // Drops the first character of the list entry and compares against 2·log2 of the
                // f-number, rounded to six places. For example "f4" gives 4 and "f8" gives 6.
                commandText += "and aperture = " +  Convert.ToString(Math.Round(2 * Math.Log(Convert.ToDouble(Properties.Settings.Default.selectApertureList.Substring(1), UKEnglish), 2),6),UKEnglish) + " ";
            }
            if (Properties.Settings.Default.selectFlash) {
                commandText += "and flashFired = " + Properties.Settings.Default.selectFlashFired + " ";
            }
            if (Properties.Settings.Default.selectCity) {
                commandText += "and city = '" + escapeQuotes(Properties.Settings.Default.selectCityList) + "' ";
            }            
            if (Properties.Settings.Default.selectCountry) {
                commandText += "and country = '" + escapeQuotes(Properties.Settings.Default.selectCountryList) + "' ";
            }            
            if (Properties.Settings.Default.selectLocation) {
                commandText += "and location = '" + escapeQuotes(Properties.Settings.Default.selectLocationList) + "' ";
            }
            //clip off the initial and so that it will be valid            
            if (commandText.Length !=0) {
                // Every clause begins with "and ", so Substring(4) removes it. For example "and
                // lens = 'x' " becomes " where lens = 'x' ".
                commandText = " where " + commandText.Substring(4);
            }
            return commandText;
		}

        //double any single quotes so the value stays inside its SQL string literal
        private static string escapeQuotes(string text) {
            // For example "it's" becomes "it''s". Null stays null, and string concatenation then
            // writes it as nothing.
            return text == null ? null : text.Replace("'", "''");
        }
	}
}
