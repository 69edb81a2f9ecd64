using System.Data.SQLite;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// For develop preset term
    /// </summary>
    class whereDevelopPreset
    {
        /* PUBLIC METHODS */
        #region Public Methods

        /// <summary>
        /// Gets the SQL for the Develop Preset selection term
        /// </summary>
        /// <param name="workingCriterion"></param>
        /// <returns></returns>
        public string buildDevelopPreset(criterion workingCriterion)
        {
            // Genetate the where clause for where the Develop Preset was selected 
            // Determine which operation has been selected: ==, !=
            // And then determin which Develop Preset was selected (default, custom, specified) and build query accordingly
            string sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from " +
                "Adobe_images ai join Adobe_imageDevelopSettings ds on ai.id_local = ds.image where settingsID ";

            // Determine which Develop Preset was selected
            switch (workingCriterion.value)
            {
                case "default":
                    if (workingCriterion.operation == "==")
                    {
                        sql = sql + "== 'default'";
                    } //if
                    else
                    {
                        // The null check keeps images without a preset in the not-equal result.
                        sql = sql + "!= 'default' or settingsID is null";
                    } //else
                    break;
                case "custom":
                    if (workingCriterion.operation == "==")
                    {
                        // "Custom" means no preset ID is recorded, so the inverse is any recorded
                        // ID, including 'default'.
                        sql = sql + "is null";
                    } //if
                    else
                    {
                        sql = sql + "is not null";
                    } //else
                    break;
                case "specified":
                    if (workingCriterion.operation == "==")
                    {
                        // "Specified" means a real preset ID other than 'default', and the "!="
                        // branch below is its exact complement.
                        sql = sql + "!= 'default' and settingsID is not null";
                    } //if
                    else
                    {
                        sql = sql + "== 'default' or settingsID is null";
                    }//else
                    break;
            } //Switch
            return sql;
        } // buildDevelopPreset
        #endregion Public Methods
    } // class
} // namespace
