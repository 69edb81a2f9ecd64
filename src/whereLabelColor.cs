using System;
using System.Globalization;

namespace LRDisplay
{
    /// <summary>
    /// Builds the select for the colour-label criterion. value is "custom", "none", or a number
    /// from 1 to 5 choosing a colour by position.
    /// </summary>
    class whereLabelColor
    {
        // ************************
        // *** buildLabelColor ***
        // ************************
        public string buildLabelColor(criterion workingCriterion)
        // Returns the 'where' Label color clause
        {
            // Sets up a 'where' clause based on item having or not having a label color

            string workingWhere = "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images where ";
            switch (workingCriterion.value)
            {
                case "custom":
                    // Custom color - any color that is not one of those known by Lightroom
                    if (workingCriterion.operation == "==")
                    {
                        // "Custom" means any label outside the five standard names and blank.
                        // Operations other than "==" invert that set.
                        workingWhere = workingWhere + "colorlabels not in ('Red', 'Yellow', 'Green', 'Blue', 'Purple', '') ";
                    }
                    else
                    {
                        workingWhere = workingWhere + "colorlabels in ('Red', 'Yellow', 'Green', 'Blue', 'Purple', '') ";
                    }
                    break;
                case "none":
                    // None - table entry for color is blank (i.e. '')
                    workingWhere = workingWhere + "colorLabels " + workingCriterion.operation + " '' ";
                    break;
                default:
                    // Table entry for color holds the name of a valid color
                    string[] colors = { "Red", "Yellow", "Green", "Blue", "Purple" };
                    if (workingCriterion.operation == "==")
                    {
                        // value 1 to 5 maps to Red through Purple. Values outside that range throw
                        // IndexOutOfRangeException, and non-numeric text throws FormatException.
                        workingWhere = workingWhere + "colorLabels is '" + colors[Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture) - 1] + "' ";
                    }
                    else
                    {
                        workingWhere = workingWhere + "colorLabels is not '" + colors[Convert.ToInt16(workingCriterion.value, CultureInfo.InvariantCulture) - 1] + "' ";
                    }
                    break;
            }
            return workingWhere;
        }
        // *************
        // *** Class ***
        // *************
        public whereLabelColor()
		{
			// Default constructor
		}
    }
}
