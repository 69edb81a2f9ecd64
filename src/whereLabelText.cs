using System;
using System.Data.SQLite;
using System.Drawing.Imaging;
using System.Windows.Forms;
using log4net;
namespace LRDisplay {
	/// <summary>
	/// Builds a complete select over Adobe_images filtered on the color label of the given
	/// criterion.
	/// </summary>
	class whereLabelText {
        public string buildLabelText(criterion workingCriterion) {
			//use the selection to restrict the list of files in the SQLlite db
            string whereText;
            //what field does this criterion apply to?
            switch (workingCriterion.operation) {
                // The empty and notEmpty cases compare against the empty string and ignore the
                // criterion value.
                case "notEmpty":
                    whereText = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images where ";
                    whereText +="colorlabels !='' ";
                    return whereText;
                case "empty":
                    whereText = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images where ";
                    whereText +="colorLabels == '' ";
                    return whereText;
                default:
                    whereText = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images where ";
                    // Any other operation is pasted in as the SQL comparison operator, so it must
                    // be one SQLite accepts between a column and a string literal.
                    whereText +="colorLabels " + workingCriterion.operation + " '" + escapeQuotes(workingCriterion.value) + "' ";
                    return whereText;
            }
		}

        //double any single quotes so the value stays inside its SQL string literal
        private static string escapeQuotes(string text) {
            return text == null ? null : text.Replace("'", "''");
        }
	}
}
