/*
 * Builds an image select that compares each image's width with the criterion. For orientations AB
 * and CD the stored fileWidth is compared and for BC and DA the stored fileHeight, so the two
 * dimensions swap. An image with any other orientation value, including null, matches no branch
 * and is left out.
 */
using System.Linq;

namespace LRDisplay
{
    class whereWidth
    {
        public string buildWidth(criterion workingCriterion)
        {
            string sqlCriterion = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where ";
            // The values reach the SQL as numbers only, as in the focal length criterion.
            string value = whereFocalLength.numericValue(workingCriterion.value);
            string value2 = whereFocalLength.numericValue(workingCriterion.value2);
            // Each comparison case differs only in its operator; value2 is read only by in.
            switch (workingCriterion.operation)
            {
                case "==":
                    // For a value of 1000 this keeps an AB image whose fileWidth is 1000 and a BC
                    // image whose fileHeight is 1000.
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth = " + value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight = " + value + ")";
                    break;

                case "!=":
                    // != still needs one of the four orientations, so images with other values
                    // stay out here too.
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth != " + value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight != " + value + ")";
                    break;

                case ">":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth > " + value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight > " + value + ")";
                    break;

                case "<":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth < " + value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight < " + value + ")";
                    break;

                case ">=":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth >= " + value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight >= " + value + ")";
                    break;

                case "<=":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth <= " + value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight <= " + value + ")";
                    break;

                case "in":
                    // in takes both bounds inclusively: value 1000 and value2 2000 keep widths
                    // from 1000 to 2000, ends included.
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileWidth >= " + value + " and fileWidth <= " + value2 + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileHeight >= " + value + " and fileHeight <= " + value2 + ")";
                    break;
            }

            return sqlCriterion;
        }

    }
}
