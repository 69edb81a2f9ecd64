/*
 * Builds a select of images with develop settings filtered on croppedWidth: isTrue keeps values
 * other than 'uncropped' and nulls, and any other operation keeps only 'uncropped'.
 */
using System.Linq;

namespace LRDisplay
{
    class whereCropped
    {
        public string buildCropped(criterion workingCriterion)
        {
            string sqlCriterion = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                "from Adobe_images ai join Adobe_imageDevelopSettings ds on ai.id_local = ds.image where croppedWidth ";

            if (workingCriterion.operation == "isTrue")
                sqlCriterion += "!= 'uncropped' or croppedWidth is null";
            else
                sqlCriterion += "== 'uncropped'";

            return sqlCriterion;
        }
    }
}
