using System;
using System.Data;
using System.Linq;

namespace LRDisplay
{
    #region Catalogue database
    /// <summary>
    /// Row shape shared by every where* builder: each select returns id_local, captureTime,
    /// touchTime, orientation, rating, fileFormat, colorLabels, rootFile and pick in that order.
    /// </summary>
    class catalogueListing
    {
        public string internalRoot { get; set; }                // id_local
        public string imagePath { get; set; }                   // absolutePath
        public int? rating { get; set; }                       // rating as displayed in star style counting from 0 to 5
        public int? pickStatus { get; set; }                   // -1 == rejected, 0 == unflagged, 1 == selected
        public int? orientation { get; set; }                  // 0 degrees, 90 degrees clockwise, etc
        public long touchTime { get; set; }                     // used to determine date added to library
        public long captureTime { get; set; }                   // used to determine date photographed default
        public string colour { get; set; }                      // colour of the label
        public string fileFormat { get; set; }                  // RAW, etc.
        /// <summary>
        /// Returns whichever of the two timestamps is larger, so an image touched after capture
        /// sorts by its touch time; equal values return touchTime.
        /// </summary>
        public long correctDate {                               // latest modified
            get {
                if (captureTime > touchTime) 
                    return captureTime;
                else 
                    return touchTime; 
            }
        }
    }
    #endregion

    #region Settings database
    class settingsDisplayed
    {
        public string imagePath { get; set; }
        public Int64 displayedDate { get; set; }
        public int displayedFreq { get; set; }
    }
    /// <summary>
    /// One row of display history per image path, used to remember when and how often a picture was
    /// shown.
    /// </summary>
    class settingsHistory
    {
        public string imagePath { get; set; }
        public Int64 previousDate { get; set; }
        public int previousFreq { get; set; }
        public int previousOrientation { get; set; }
        public enum Fields {
            imagePath,
            previousDate,
            previousFreq,
            previousOrientation
        }

        public settingsHistory() {
        }

        /// <summary>
        /// Column names come from the Fields enum via ToString, so renaming an enum member changes
        /// the column read; a DBNull in a numeric column makes Convert throw.
        /// </summary>
        public settingsHistory(IDataReader reader) {

            this.imagePath = Convert.ToString(reader[settingsHistory.Fields.imagePath.ToString()]);
            this.previousDate = Convert.ToInt64(reader[settingsHistory.Fields.previousDate.ToString()]);
            this.previousFreq = Convert.ToInt32(reader[settingsHistory.Fields.previousFreq.ToString()]);
            this.previousOrientation = Convert.ToInt32(reader[settingsHistory.Fields.previousOrientation.ToString()]);
        }
        public int? size { get; set; }                          // add new prop to store dimesions for comparison and size selection
        public Int32? width { get; set; }                       // add new prop to store dimesions for comparison and size selection
        public Int32? height { get; set; }                      // add new prop to store dimesions for comparison and size selection
        /// <summary>
        /// height / height is integer division, so width is kept unchanged, and a height of zero
        /// throws DivideByZeroException before anything is stored.
        /// </summary>
        public void loadVariableData(Int32 width, Int32 height) {
            this.width = width * (height / height);     // normalised sized retains aspect ration and avoids distortion.  sizes are set by the height.
            this.height = height;
            // size is the pixel count, for example 1920 by 1080 gives 2073600; very large
            // dimensions overflow Int32 silently in an unchecked build.
            size = width * height;
        }

    }
    #endregion

    #region Exif metadata database
    class exifMetadata
    {
        public string internalRoot { get; set; }                    // id_local
        public string internalRef { get; set; }                     // id_local from AgHarvestedExifMetadata for updating
        public decimal? latitude { get; set; }                          // derived from gpsLatitude
        public decimal? longitude { get; set; }                         // derived from gpsLongitude
        public decimal? shutterSpeed { get; set; }
    }
    #endregion

    #region IPTC metadata database
    class iptcMetadata
    {
        public string internalRoot { get; set; }                    // id_local
        public string caption { get; set; }                         // caption from AgLibraryiptc table
        public string jobIdentifier { get; set; }                   // jobidentifier from AgInternedIptcJobIdentifier table
        public string creator { get; set; }                         // creator from AgInternedIptcCreator table
    }
    #endregion

    #region Path database
    class pathMetadata
    {
        public string internalRoot { get; set; }                    // id_local
        public string fullFilePath { get;set; }                     // absolutePath
        public string filenameOriginal { get; set; }                // filename
        public string filenameIndexed { get; set; }                 // idx_filename
        public string fileExtension { get; set; }                   // extension
    }
    #endregion
}
