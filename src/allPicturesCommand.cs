/*
 * Returns the SQL resource template with its ##### marker replaced by a select of every row of
 * Adobe_images.
 */
namespace LRDisplay
{
    class allPicturesCommand
    {
        public string getCommandText()
        {
            return Properties.Resources.SQLtemplate.Replace("#####", "select id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images");
        }
    }
}
