using System.Data.SQLite;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// For proof selection term
    /// </summary>
    class whereIsProof
    {
        /* PUBLIC METHODS */
        #region Public Methods

        /// <summary>
        /// Gets the SQL for the isProof selection term
        /// </summary>
        /// <param name="workingCriterion"></param>
        /// <returns></returns>
        public string buildIsProof(criterion workingCriterion)
        {
            // Generate where clause
            string sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                "from Adobe_images ai " +
                "where copyReason ";
            // Any operation other than "isTrue" is treated as the negation.
            if (workingCriterion.operation == "isTrue")   // Image is a soft proof
            {
                sql = sql + "== 'soft proofing'";
            }
            else // Image is not a soft proof
            {
                // The null test is needed because != never matches NULL. Without it, images with
                // no copy reason would drop out.
                sql = sql + "!= 'soft proofing' or copyReason is null";
            }
            return sql;
        } // buildIsProof
        #endregion Public Methods
    } // class
} // namespace
