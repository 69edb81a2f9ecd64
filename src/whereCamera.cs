/*
 * Builds a complete SELECT over Adobe_images, left-joined to the harvested EXIF rows and the
 * camera model table. Its where clause tests the model name cm.value according to the criterion's
 * operation. Multi-word values are split on single spaces after quote doubling, and each word
 * becomes its own LIKE test, joined with "and ". An unrecognised operation leaves the query ending
 * in "where " with no condition.
 */
using System;
using System.Data.SQLite;
using System.Drawing.Imaging;
using System.Windows.Forms;
using log4net;
namespace LRDisplay {
	class whereCamera {
        public string buildCamera(criterion workingCriterion) {
            //use the selection to restrict the list of files in the SQLlite db
            String wherePhotoText;
            int words;
            int i;

            //start with the root query into the Adobe librbary table
            wherePhotoText = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image left join AgInternedExifCameraModel cm on ex.cameraModelRef = cm.id_local where ";
            //and the specific criterion
            switch (workingCriterion.operation) {
                // SQLite's "is" compares null as a value instead of yielding null. So an image
                // without a camera model is never matched here, yet it is matched by "is not"
                // below.
                case "==":
                    wherePhotoText += "cm.value is '" + escapeQuotes(workingCriterion.value) + "'";
                    break;
                case "!=":
                    wherePhotoText += "cm.value is not '" + escapeQuotes(workingCriterion.value) + "'";
                    break;
                case "any":
                    // Matches the value anywhere in the model name. SQLite's LIKE ignores ASCII
                    // case by default.
                    wherePhotoText += "cm.value like '%" + escapeQuotes(workingCriterion.value) + "%'";
                    break;
                case "all":
                    string[] allArray = escapeQuotes(workingCriterion.value).Split(' ');
                    // words counts down so that "and " goes between the tests but not after the
                    // last. For example "EOS 5D" gives "cm.value like '%EOS%' and cm.value like
                    // '%5D%' ". Two spaces in a row produce an empty word, whose '%%' pattern
                    // matches any non-null model.
                    words=allArray.Length;
                    i=0;
                    while (i < allArray.Length) {
                        wherePhotoText += "cm.value like '%" + allArray[i] + "%' ";
                        if (words !=1) {
                            wherePhotoText +="and ";
                            words--;
                        }
                        i++;
                    }
                    break;
                case "words":
                    string[] wordArray = escapeQuotes(workingCriterion.value).Split(' ');
                    words=wordArray.Length;
                    i=0;
                    while(i < wordArray.Length) {
                        // The four patterns match the word as a whole space-delimited token: in
                        // the middle, at the start, at the end, or as the entire name. For example
                        // "5D" matches "EOS 5D" but not "EOS 5DS".
                        wherePhotoText +="(cm.value like '% " + wordArray[i] + " %'";
                        wherePhotoText +=" or cm.value like '" + wordArray[i] + " %'";
                        wherePhotoText +=" or cm.value like '% " + wordArray[i] + "'";
                        wherePhotoText +=" or cm.value = '" + wordArray[i] + "'";
                        wherePhotoText +=")";
                        if (words !=1) {
                            wherePhotoText +="and ";
                            words--;
                        }
                        i++;
                    }
                    break;
                case "noneOf":
                    // Images without a camera model are kept, and the "and" chain excludes a model
                    // that contains any listed word.
                    wherePhotoText +="cm.value is null or ";
                    string[] noneArray = escapeQuotes(workingCriterion.value).Split(' ');
                    words=noneArray.Length;
                    i=0;
                    while(i < noneArray.Length) {
                        // The not clause is followed directly by "and " without a space, written as
                        // ")and ".
                        wherePhotoText +="not (cm.value like '%" + noneArray[i] + "%')";
                        if (words !=1) {
                            wherePhotoText +="and ";
                            words--;
                        }
                        i++;
                    }
                    break;
                case "beginsWith":
                    // Matches the value at the start of the name or at the start of a word inside
                    // it, where a word may follow a space, "&" or "(". For example "EOS" matches
                    // "Canon EOS 5D".
                    wherePhotoText += "cm.value like '" + escapeQuotes(workingCriterion.value) + "%' or cm.value like '% " + escapeQuotes(workingCriterion.value) + "%' or cm.value like '%&" + escapeQuotes(workingCriterion.value) + "%' or cm.value like '%(" + escapeQuotes(workingCriterion.value) + "%'";
                    break;
                case "endsWith":
                    // Mirrors beginsWith: the value must end the name, or be followed by a space,
                    // "&" or ")".
                    wherePhotoText += "cm.value like '%" + escapeQuotes(workingCriterion.value) + "' or cm.value like '%" + escapeQuotes(workingCriterion.value) + " %' or cm.value like '%" + escapeQuotes(workingCriterion.value) + "&%' or cm.value like '%" + escapeQuotes(workingCriterion.value) + ")%'";
                    break;
                default:
                    break;
            }
            // The condition has no enclosing parentheses, so anything appended after it combines
            // with these or-terms by SQL operator precedence.
            return wherePhotoText;
        }

        //double any single quotes so the value stays inside its SQL string literal
        private static string escapeQuotes(string text) {
            // In the multi-word cases this runs before the split, so each word keeps its doubled
            // quotes.
            return text == null ? null : text.Replace("'", "''");
        }
	}
}
