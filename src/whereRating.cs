/*
 * Builds a SQLite select over Adobe_images that filters on the rating column, treating unrated
 * images, whose rating is null, as rating 0 in several operations. Values pass through
 * numericValue, so non-numeric text throws before any SQL is built.
 */
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data.SqlClient;
using RALVORIA.Security;
using log4net;
using ImageMagick;
using System.Drawing.Imaging;

namespace LRDisplay {
    class whereRating {
        public string buildRating(criterion workingCriterion) {

                    string where_Sql = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                        "from Adobe_images where rating ";

            switch (workingCriterion.operation) {
                    case ("=="):
                    case (">"):
                    case (">="):
                        // A value of 0 becomes "is null" for ==; ">= 0" adds the unrated images and
                        // "> 0" selects the rated ones.
                        if (workingCriterion.value == "0" && workingCriterion.operation == "==") {
                            where_Sql += "is null ";
                            break;
                        }

                        where_Sql += workingCriterion.operation + " " + numericValue(workingCriterion.value) + " ";
                        if (workingCriterion.value == "0" && workingCriterion.operation == ">=") {
                            where_Sql += "or rating is null ";
                        }
                        break;
                case ("!="):
                            // "is not" keeps null ratings, so unrated images are included unless
                            // the value is itself null.
                            where_Sql += "is not " + numericValue(workingCriterion.value) + " ";
                    break;
                    case ("<"):
                    case ("<="):
                        // Less-than operations always add unrated images.
                        where_Sql += workingCriterion.operation + " " + numericValue(workingCriterion.value) +
                            " or rating is null";
                        break;
                case ("in"):
                        // Inclusive range that leaves out null ratings even when the lower bound
                        // is 0.
                        where_Sql += ">= " + numericValue(workingCriterion.value) + " " + "and rating <= " +
                                numericValue(workingCriterion.value2) + " ";
                        break;

            }
            return where_Sql;

        }

        private static string numericValue(string text) {
            // Parses with invariant culture and re-emits the shortest round-trip form: "2.50"
            // becomes "2.5", and "abc" throws FormatException.
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
