using System.Data.SQLite;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// For Image Aspect Ratio term
    /// </summary>
    class whereAspectRatio
    {
        /* PUBLIC METHODS */
        #region Public Methods

        /// <summary>
        /// Gets the SQL for the Image Aspect Ratio selection term
        /// </summary>
        /// <param name="workingCriterion"></param>
        /// <returns></returns>
        public string buildAspectRatio(criterion workingCriterion)
        {
            // Generate where clause
            string sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from " +
                "Adobe_images ai where aspectRatioCache ";
            // Only "==" is tested, so any other operation takes the negated branch.
            if (workingCriterion.operation == "==")
            {
                // The aspect ratio is width over height. Values below 1 are portrait, above 1
                // landscape, and anything else is treated as square, exactly 1.
                switch (workingCriterion.value)
                {
                    case "portrait":
                        sql = sql + "< 1";
                        break;
                    case "landscape":
                        sql = sql + "> 1";
                        break;
                    default:
                        sql = sql + "= 1";
                        break;
                } //switch
            } //If criteria are ==
            else
            {
                switch (workingCriterion.value)
                {
                    case "portrait":
                        // These are the exact complements of the "==" cases, so "not portrait"
                        // includes square images.
                        sql = sql + ">= 1";
                        break;
                    case "landscape":
                        sql = sql + "<= 1";
                        break;
                    default:
                        sql = sql + "!= 1";
                        break;
                }
            } //Criteria are != 
            return sql;
        }// buildAspectRatio

        #endregion Public Methods
    } // class
} // namespace
