/*
 * Builds the SQLite select for a focal-length criterion, comparing each picture's EXIF focalLength
 * with numbers re-rendered by numericValue.
 */
using System;
using System.Linq;

namespace LRDisplay
{
    class whereFocalLength
    {
        public String buildFocalLength(criterion workingCriterion)
        {
            // The left join keeps pictures without harvested EXIF data, whose focalLength is null.
            string pictureQuery = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image where focalLength ";
            string value = numericValue(workingCriterion.value);
            string value2 = numericValue(workingCriterion.value2);
            switch (workingCriterion.operation)
            {
                case ("=="):
                    {
                        // Only the exact text "0" becomes is null and selects pictures with no
                        // recorded focal length. Other == values compare normally, so 50 gives
                        // focalLength == 50.
                        if (workingCriterion.value == "0")
                        {
                            pictureQuery = pictureQuery + "is null ";
                        }
                        else
                        {
                            pictureQuery = pictureQuery + workingCriterion.operation + " " + value + " ";
                        }
                        break;
                    }
                case (">"):
                    {
                        pictureQuery = pictureQuery + workingCriterion.operation + " " + value + " ";
                        break;
                    }
                case (">="):
                    {
                        pictureQuery = pictureQuery + workingCriterion.operation + " " + value + " ";
                        break;
                    }
                case ("!="):
                    {
                        pictureQuery = pictureQuery + "!= " + value + " ";
                        break;
                    }
                case ("<"):
                    {
                        pictureQuery = pictureQuery + workingCriterion.operation + " " + value;
                        break;
                    }
                case ("<="):
                    {
                        pictureQuery = pictureQuery + workingCriterion.operation + " " + value + " ";
                        break;
                    }
                case ("in"):
                    {
                        // The range is inclusive: 24 and 70 give focalLength >= 24 and focalLength
                        // <= 70.
                        pictureQuery = pictureQuery + ">= " + value + " and focalLength <= " + value2 + " ";
                        break;
                    }
            }

            return (pictureQuery);
        }

        /// <summary>
        /// Same conversion as in whereWidthCropped, but internal. It returns invariant-culture
        /// decimal text, or the SQL literal null when the text is null or unparsable, and a
        /// comparison with null matches no rows.
        /// </summary>
        internal static string numericValue(string text)
        {
            decimal number;
            if (text != null && Decimal.TryParse(text.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "null";
        }



    }
}
