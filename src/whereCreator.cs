/*
 * Builds a select of image rows filtered on the IPTC creator name, left joining Adobe_images to
 * AgHarvestedIptcMetadata and AgInternedIptcCreator. The where clause follows the criterion's
 * operation. An unknown operation leaves the clause after "where" empty.
 */
using System;
using System.Linq;

namespace LRDisplay
{
    class whereCreator
    {
        public string buildCreator(criterion workingCriterion) {
            // Because both joins are left joins, images without creator metadata are kept with
            // cr.value null.
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai left join AgHarvestedIptcMetadata ip on ai.id_local = ip.image left join AgInternedIptcCreator cr on ip.creatorRef = cr.id_local "
                    + "where ";
            // Quotes are doubled as in the caption builder, and a null value makes the splitting
            // cases throw.
            string value = workingCriterion.value == null ? null : workingCriterion.value.Replace("'", "''");

            switch (workingCriterion.operation) {
                case "==":
                    // "==" and "!=" become "is" and "is not" against the quoted value.
                    filter = filter + "cr.value is '" + value + "'";
                    break;
                case "!=":
                    filter = filter + "cr.value is not '" + value + "'";
                    break;
                case "any":
                    filter = filter + "cr.value like '%" + value + "%'";
                    break;
                case "all":
                    // "Ann Lee" yields "cr.value like '%Ann%' and cr.value like '%Lee%' ", with
                    // "and " placed after every term except the last.
                    string[] thisCreator = value.Split(' ');
                    int thisCreatorCount = thisCreator.Length;
                    foreach (var thisTag in thisCreator) {
                        filter = filter + "cr.value like '%" + thisTag + "%' ";
                        if (thisCreatorCount != 1) {
                            filter = filter + "and ";
                            thisCreatorCount--;
                        }
                    }
                    break;
                case "words":
                    string[] theseCreators = value.Split(' ');
                    int theseCreatorsCount = theseCreators.Length;
                    foreach (var thisTag in theseCreators) {
                        // Each term must appear as a whole word somewhere in the name, or be the
                        // whole name.
                        filter = filter + "(cr.value like '% " + thisTag + " %' or cr.value like '" + thisTag + " %' or cr.value like '% " + thisTag + "' or cr.value = '" + thisTag + "')";
                        if (theseCreatorsCount != 1) {
                            filter = filter + "and ";
                            theseCreatorsCount--;
                        }
                    }
                    break;
                case "noneOf":
                    // Because "and" binds tighter than "or", "Smith Jones" reads as null or (not
                    // like Smith and not like Jones). This matches a missing creator or one
                    // containing neither term.
                    filter = filter + "cr.value is null or ";
                    string[] thoseCreators = value.Split(' ');
                    int thoseCreatorsCount = thoseCreators.Length;
                    foreach (var thisTag in thoseCreators) {
                        filter = filter + "not (cr.value like '%" + thisTag + "%')";
                        if (thoseCreatorsCount != 1) {
                            filter = filter + "and ";
                            thoseCreatorsCount--;
                        }
                    }
                    break;
                case "beginsWith":
                    // The four alternatives are joined by or without surrounding parentheses:
                    // start of name, or after a space, '&' or '('.
                    filter = filter + "cr.value like '" + value + "%' or cr.value like '% " + value + "%' or cr.value like '%&" + value + "%' or cr.value like '%(" + value + "%'";
                    break;
                case "endsWith":
                    // Matches the value at the end of the name or directly before a space, '&' or
                    // ')'.
                    filter = filter + "cr.value like '%" + value + "' or cr.value like '%" + value + " %' or cr.value like '%" + value + "&%' or cr.value like '%" + value + ")%'";
                    break;
                default:
                    break;
            }

            return (filter);
        }
    }
}
