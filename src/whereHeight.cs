using System.Linq;

namespace LRDisplay
{
    class whereHeight
    {
        public string buildHeight(criterion workingCriterion)
        {
            string sqlCriterion = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where ";
            switch (workingCriterion.operation)
            {
                case "==":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight = " + workingCriterion.value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth = " + workingCriterion.value + ")";
                    break;

                case "!=":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight != " + workingCriterion.value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth != " + workingCriterion.value + ")";
                    break;

                case ">":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight > " + workingCriterion.value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth > " + workingCriterion.value + ")";
                    break;

                case "<":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight < " + workingCriterion.value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth < " + workingCriterion.value + ")";
                    break;

                case ">=":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight >= " + workingCriterion.value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth >= " + workingCriterion.value + ")";
                    break;

                case "<=":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight <= " + workingCriterion.value + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth <= " + workingCriterion.value + ")";
                    break;

                case "in":
                    sqlCriterion += "((orientation == 'AB' or orientation == 'CD') and fileHeight >= " + workingCriterion.value + " and fileHeight <= " + workingCriterion.value2 + ") " +
                            "or ((orientation == 'BC' or orientation == 'DA' )and fileWidth >= " + workingCriterion.value + " and fileWidth <= " + workingCriterion.value2 + ")";
                    break;
            }

            return sqlCriterion;
        }

    }
}
