/*
 * Builds a select of images with DNG metadata whose hasFastLoadData is 1 for isTrue and 0 for any
 * other operation; the inner join leaves out images without a DNG metadata row.
 */
using System.Linq;

namespace LRDisplay
{
    class whereFastLoadDNG
    {
        public string buildFastLoadDNG(criterion workingCriterion)
        {
            string sqlCriterion = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                "from Adobe_images ai join AgHarvestedDNGMetadata dn on ai.id_local = dn.image where dn.hasFastLoadData = ";

            if (workingCriterion.operation == "isTrue")
                sqlCriterion += "1";
            else
                sqlCriterion += "0";

            return sqlCriterion;
        }
    }
}
