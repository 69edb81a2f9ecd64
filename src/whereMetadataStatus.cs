namespace LRDisplay
{
    class whereMetadataStatus
    {
        /// <summary>
        /// Each status maps to a fixed test on ai.sidecarStatus and am.externalXmpIsDirty. The
        /// inner join means images with no Adobe_AdditionalMetadata row never appear.
        /// </summary>
        public string buildMetadataStatus(criterion workingCriterion)
        {
            string whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai join Adobe_AdditionalMetadata am on ai.id_local = am.image where ";
            switch (workingCriterion.value)
            {
                case "hasBeenChanged":
                case "changedOnDisk":
                default:
                    /* If we make a selection in Lightroom (eg a rating) the metadata
                     * changes and the image id disappears from the Smart Collection.
                     * The user could wind up selecting the wrong image for processing
                     * or no image at all. So these statuses, like any unknown one,
                     * select no image.
                     */
                    whereString = whereString + "0";
                    // A condition of 0 is false for every row, yet the part is not empty, so it is
                    // kept rather than dropped.
                    break;
                case "unknown":
                    whereString = whereString + "((ai.sidecarStatus = 2) and (am.externalXmpIsDirty = 0))";
                    break;
                case "conflict":
                    whereString = whereString + "((ai.sidecarStatus = 1) and (am.externalXmpIsDirty = 1))";
                    break;
                case "upToDate":
                    whereString = whereString + "ai.sidecarStatus = 0";
                    break;
            }
            return whereString;
        }
    }
}
