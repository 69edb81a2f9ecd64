/*
 * Turns one caption criterion into a complete SQL select over Adobe_images joined to
 * AgLibraryIptc, with the where clause chosen by the criterion's operation. The value has its
 * single quotes doubled and is placed inside string literals. Multi-term operations split the
 * value on single spaces and emit one clause per term. An unknown operation leaves nothing after
 * "where".
 */
using System;
using System.Linq;
using log4net;

namespace LRDisplay
{
    class whereCaption
    {
        public string buildCaption(criterion workingCriterion) {
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai join AgLibraryIptc ip on ai.id_local = ip.image "
                    + "where ";
            // Doubling quotes keeps the value inside its literal; "O'Neil" becomes 'O''Neil'. A
            // null value stays null and makes the Split calls below throw.
            string value = workingCriterion.value == null ? null : workingCriterion.value.Replace("'", "''");

            switch (workingCriterion.operation) {
                case "any":
                    // LIKE wildcards in the value, such as '%' and '_', keep their SQL meaning
                    // here and in the other cases.
                    filter = filter + "ip.caption like '%" + value + "%'";
                    break;
                case "all":
                    // Splitting "red car" gives "ip.caption like '%red%' and ip.caption like
                    // '%car%' ". The counter adds "and " after every term but the last. Double
                    // spaces yield an empty term whose '%%' matches any non-null caption.
                    string[] thisCaption = value.Split(' ');
                    int thisCaptionCount = thisCaption.Length;
                    foreach (var thisTag in thisCaption) {
                        filter = filter + "ip.caption like '%" + thisTag + "%' ";
                        if (thisCaptionCount != 1) {
                            filter = filter + "and ";
                            thisCaptionCount--;
                        }
                    }
                    break;
                case "words":
                    string[] theseCaptions = value.Split(' ');
                    int theseCaptionsCount = theseCaptions.Length;
                    foreach (var thisTag in theseCaptions) {
                        // A term matches only as a whole word: between spaces, at the start, at
                        // the end, or as the entire caption.
                        filter = filter + "(ip.caption like '% " + thisTag + " %' or ip.caption like '" + thisTag + " %' or ip.caption like '% " + thisTag + "' or ip.caption = '" + thisTag + "')";
                        if (theseCaptionsCount != 1) {
                            filter = filter + "and ";
                            theseCaptionsCount--;
                        }
                    }
                    break;
                // A null caption always matches, and so does any caption missing every term.
                case "noneOf":
                    filter = filter + "ip.caption is null or ";
                    string[] thoseCaptions = value.Split(' ');
                    int thoseCaptionsCount = thoseCaptions.Length;
                    foreach (var thisTag in thoseCaptions) {
                        filter = filter + "not (ip.caption like '%" + thisTag + "%')";
                        if (thoseCaptionsCount != 1) {
                            filter = filter + "and ";
                            thoseCaptionsCount--;
                        }
                    }
                    break;
                case "beginsWith":
                    // Matches the value at the start of the caption or directly after a space, '&'
                    // or '('.
                    filter = filter + "(ip.caption like '" + value + "%') or (ip.caption like '% " + value + "%') or (ip.caption like '%&" + value + "%') or (ip.caption like '%(" + value + "%')";
                    break;
                case "endsWith":
                    // Mirror of beginsWith: the value at the end of the caption or directly before
                    // a space, '&' or ')'.
                    filter = filter + "(ip.caption like '%" + value + "') or (ip.caption like '%" + value + " %') or (ip.caption like '%" + value + "&%') or (ip.caption like '%" + value + ")%')";
                    break;
                case "empty":
                    // Treats a missing caption and an empty one alike.
                    filter = filter + "ip.caption is null or ip.caption = ''";
                    break;
                case "notEmpty":
                    filter = filter + "(ip.caption is not null) and (ip.caption != '')";
                    break;
                default:
                    break;
            }
            return (filter);
        }
    }
}
