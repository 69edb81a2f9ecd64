/*
 * Builds a select of images filtered on the indexed file name, reached by an inner join from
 * Adobe_images.rootFile to AgLibraryFile. Only images with a matching file row can be returned. It
 * handles any, all, noneOf, beginsWith and endsWith; any other operation leaves a bare "where ".
 */
using System;
using System.Linq;

namespace LRDisplay
{
    class whereFilename
    {
        public string buildFilename(criterion workingCriterion) {
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai join AgLibraryFile lf on ai.rootFile = lf.id_local "
                    + "where ";
            // Quotes are doubled; a null value makes the all and noneOf splits throw.
            string value = workingCriterion.value == null ? null : workingCriterion.value.Replace("'", "''");

            switch (workingCriterion.operation) {
                case "any":
                    // Substring match anywhere in idx_filename.
                    filter = filter + "lf.idx_filename like '%" + value + "%'";
                    break;
                case "all":
                    // "img 2020" yields two like clauses joined by "and ", so both fragments must
                    // occur.
                    string[] theseFilenames = value.Split(' ');
                    int theseFilenamesCount = theseFilenames.Length;
                    foreach (var thisTag in theseFilenames) {
                        filter = filter + "lf.idx_filename like '%" + thisTag + "%' ";
                        if (theseFilenamesCount != 1) {
                            filter = filter + "and ";
                            theseFilenamesCount--;
                        }
                    }
                    break;
                // The null test is joined with or, and the terms with and, so every term must be
                // absent to match.
                case "noneOf":
                    filter = filter + "lf.idx_filename is null or ";
                    string[] thoseFilenames = value.Split(' ');
                    int thoseFilenamesCount = thoseFilenames.Length;
                    foreach (var thisTag in thoseFilenames) {
                        // The terms are joined as "')and not (" with no space, which SQL still
                        // parses.
                        filter = filter + "not (lf.idx_filename like '%" + thisTag + "%')";
                        if (thoseFilenamesCount != 1) {
                            filter = filter + "and ";
                            thoseFilenamesCount--;
                        }
                    }
                    break;
                case "beginsWith":
                    // Matches the value at the start of the name or directly after a space, '&' or
                    // '('.
                    filter = filter + "(lf.idx_filename like '" + value + "%') or (lf.idx_filename like '% " + value + "%') or (lf.idx_filename like '%&" + value + "%') or (lf.idx_filename like '%(" + value + "%')";
                    break;
                case "endsWith":
                    // Matches the value at the end of the name or directly before a space, '&' or
                    // ')'.
                    filter = filter + "(lf.idx_filename like '%" + value + "') or (lf.idx_filename like '%" + value + " %') or (lf.idx_filename like '%" + value + "&%') or (lf.idx_filename like '%" + value + ")%')";
                    break;
                default:
                    break;
            }

            return (filter);
        }
    }
}
