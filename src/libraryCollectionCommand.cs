/*
 * Builds the SQL for every image in one collection, with file name, caption, camera and exposure
 * data, place names and the result of an SQL getTitle function on the xmp column.
 */
namespace LRDisplay
{
    class libraryCollectionCommand
    {
        /// <summary>
        /// Overwritten on each call; it only holds the last text returned.
        /// </summary>
        private string commandText = "";

        public string getCommandText(string collectionId)
        {
            // Single quotes are doubled so the id stays inside its quoted literal; a null id
            // concatenates as an empty string, giving id_local = ''.
            string safeCollectionId = collectionId == null ? null : collectionId.Replace("'", "''");
            // The filename joins baseName, a dot and extension with ||. The exif, camera, lens and
            // place tables are left joins, so missing data gives nulls, but the plain joins to
            // AgLibraryIPTC and Adobe_AdditionalMetadata leave out images without a row there.
            commandText = "select ai.id_local as id_local, ai.captureTime as captureTime, ai.touchTime as touchTime, " +
                "ai.orientation as orientation, ai.rating as rating, ai.fileFormat as fileFormat, ai.colorLabels as colorLabels, " +
                "lf.id_global as id_global, lf.baseName || '.' || lf.extension as filename, iptc.caption as caption, " +
                "cm.value as cameraModel, ln.value as lens, exif.focalLength as focalLength, exif.aperture as aperture, " +
                "exif.shutterSpeed as shutterSpeed, exif.isoSpeedRating as isoSpeedRating, exif.flashFired as flashFired, " +
                "cty.value as city, ctry.value as country, loc.value as location, getTitle(amd.xmp) as xmp " +
                "from AgLibraryCollection as lib left join AgLibraryCollectionImage as libim " +
                "on lib.id_local = libim.collection left join Adobe_images as ai on libim.image = ai.id_local left join AGLibraryFile as lf " +
                "on ai.rootFile = lf.id_local join AgLibraryIPTC as iptc on ai.id_local = iptc.image left join AgHarvestedExifMetadata as exif " +
                "on ai.id_local = exif.image left join AgInternedExifCameraModel as cm on exif.cameraModelRef = cm.id_local " +
                "left join AgInternedExifLens as ln on exif.lensRef = ln.id_local left join AgHarvestedIptcMetadata as iptcMeta " +
                "on ai.id_local = iptcMeta.image left join AgInternedIptcCity as cty on iptcMeta.cityRef = cty.id_local " +
                "left join AgInternedIptcCountry as ctry on iptcMeta.countryRef = ctry.id_local left join AgInternedIptcLocation as loc " +
                "on iptcMeta.locationRef = loc.id_local join Adobe_AdditionalMetadata as amd on ai.id_local = amd.image " +
                "where lib.id_local = '" + safeCollectionId + "' ";
            return commandText;
        }
    }
}
