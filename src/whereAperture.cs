using System;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// For image Aperture
    /// </summary>
    class whereAperture
    {
        /* PUBLIC METHODS */
        #region Public Methods

        /// <summary>
        /// Gets the SQL for the Aperture selection term
        /// </summary>
        /// <param name="workingCriterion"></param>
        /// <returns></returns>
        public string buildAperture(criterion workingCriterion)
        {
            // Generate where clause
            // Switch on whether or not this is a 'between' operation
            string sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from " +
                "Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image where aperture ";
            // The value is converted with InvariantCulture, so input must use '.' as the decimal
            // point. A bad value throws FormatException.
            switch (workingCriterion.operation)
            {
                case "in":
                    // The bounds are inclusive on both ends and rounded to 6 decimal places. For
                    // example, 2.8 to 5.6 gives ">= 2.8 and aperture <= 5.6".
                    sql = sql + ">= " + Math.Round(Convert.ToDecimal(workingCriterion.value,
                                  CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture) + " and aperture <= " + Math.Round(Convert.ToDecimal(workingCriterion.value2,
                                  CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture) + " ";
                    break;
                default:
                    // The operation text is placed into the SQL as the comparison operator itself,
                    // so it must be a valid SQL operator.
                    sql = sql + workingCriterion.operation + " " + Math.Round(Convert.ToDecimal(workingCriterion.value,
                                  CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture) + " ";
                    break;
            } //switch
            return sql;
        } // buildAperture
        #endregion Public Methods
    } // class
} // namespace
