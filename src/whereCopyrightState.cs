namespace LRDisplay
{
    class whereCopyrightState
    {
        public string buildCopyrightState(criterion workingCriterion)
        {
            // The inner join leaves out images that have no harvested IPTC row, whatever the
            // value.
            string whereString = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai join AgHarvestedIPTCMetadata ip on ai.id_local = ip.image where ip.copyrightState ";
            switch (workingCriterion.value)
            {
                case "true":
                    if (workingCriterion.operation == "==")
                    {
                        whereString = whereString + "== 1";
                    }
                    else
                    {
                        whereString = whereString + "== 0 or ip.copyrightState is null";
                    }
                    break;
                case "false":
                    if (workingCriterion.operation == "==")
                    {
                        whereString = whereString + "== 0";
                    }
                    else
                    {
                        whereString = whereString + "== 1 or ip.copyrightState is null";
                    }
                    break;
                default:
                    if (workingCriterion.operation == "==")
                    {
                        whereString = whereString + "is null";
                    }
                    else
                    {
                        whereString = whereString + "== 0 or ip.copyrightState == 1";
                    }
                    break;
            }
            return whereString;
        }
    }
}
