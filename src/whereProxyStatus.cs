namespace LRDisplay
{
    /// <summary>
    /// Builds the select for the proxy-status criterion. Any operation other than "isTrue" selects
    /// pictures without a DNG proxy.
    /// </summary>
    class whereProxyStatus
    {
        // ***********************
        // *** buildProxyStatus ***
        // ***********************
        public string buildProxyStatus(criterion workingCriterion)
        // Returns the 'where' proxy status clause
        {
            // Sets up a 'where' clause based on item having or not having a proxy

            string workingWhere = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai, AGLibraryFile lf";
            if (workingCriterion.operation == "isTrue")
            {
                // The inner join keeps only images whose root file's id_global appears as a
                // fileUUID in the proxy table.
                workingWhere = workingWhere + ", AgDNGProxyInfo dng where ai.rootFile = lf.id_local and lf.id_global = dng.fileUUID";            
            }
            else
            {
                workingWhere = workingWhere + " where ai.rootfile = lf.id_local and lf.id_global not in (select fileUUID from AgDNGProxyInfo)";
            }
            return workingWhere;
        }
        // *************
        // *** Class ***
        // *************
        public whereProxyStatus()
		{
			// Default constructor
		}
    }
}
