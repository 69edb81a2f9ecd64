/*
 * Builds a select of image rows filtered on the IPTC job identifier. It left joins Adobe_images to
 * AgHarvestedIptcMetadata and then AgInternedIptcJobIdentifier through jobIdentifierRef. The
 * joined table keeps the alias cr, so every clause tests cr.value. Images without a job identifier
 * stay in the result with cr.value null. An unknown operation leaves nothing after "where".
 */
using System;
using System.Linq;

namespace LRDisplay
{
    class whereJobIdentifier
    {
        public string buildJobIdentifier(criterion workingCriterion) {
            string filter = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from "
                    + "Adobe_images ai left join AgHarvestedIptcMetadata ip on ai.id_local = ip.image left join AgInternedIptcJobIdentifier cr on ip.jobIdentifierRef = cr.id_local "
                    + "where ";
            // Single quotes are doubled so a value such as O'Brien stays inside its literal. A
            // null value makes the splitting cases below throw.
            string value = workingCriterion.value == null ? null : workingCriterion.value.Replace("'", "''");

            switch (workingCriterion.operation) {
                case "==":
                    // "==" and "!=" map to "is" and "is not" with the quoted value.
                    filter = filter + "cr.value is '" + value + "'";
                    break;
                case "!=":
                    filter = filter + "cr.value is not '" + value + "'";
                    break;
                case "any":
                    // Substring match anywhere in the identifier.
                    filter = filter + "cr.value like '%" + value + "%'";
                    break;
                case "all":
                    // "job 42" produces "cr.value like '%job%' and cr.value like '%42%' ". The
                    // count check keeps "and " off the last term.
                    string[] thisJobIdentifier = value.Split(' ');
                    int thisJobIdentifierCount = thisJobIdentifier.Length;
                    foreach (var thisTag in thisJobIdentifier) {
                        filter = filter + "cr.value like '%" + thisTag + "%' ";
                        if (thisJobIdentifierCount != 1) {
                            filter = filter + "and ";
                            thisJobIdentifierCount--;
                        }
                    }
                    break;
                case "words":
                    string[] theseJobIdentifiers = value.Split(' ');
                    int theseJobIdentifiersCount = theseJobIdentifiers.Length;
                    foreach (var thisTag in theseJobIdentifiers) {
                        // Each term must match as a whole word (bounded by spaces or the ends of
                        // the text) or equal the whole identifier. The per-term groups are joined
                        // as ")and (".
                        filter = filter + "(cr.value like '% " + thisTag + " %' or cr.value like '" + thisTag + " %' or cr.value like '% " + thisTag + "' or cr.value = '" + thisTag + "')";
                        if (theseJobIdentifiersCount != 1) {
                            filter = filter + "and ";
                            theseJobIdentifiersCount--;
                        }
                    }
                    break;
                // The null test is joined with or and the terms with and, which binds first, so
                // every term must be absent.
                case "noneOf":
                    filter = filter + "cr.value is null or ";
                    string[] thoseJobIdentifiers = value.Split(' ');
                    int thoseJobIdentifiersCount = thoseJobIdentifiers.Length;
                    foreach (var thisTag in thoseJobIdentifiers) {
                        filter = filter + "not (cr.value like '%" + thisTag + "%')";
                        if (thoseJobIdentifiersCount != 1) {
                            filter = filter + "and ";
                            thoseJobIdentifiersCount--;
                        }
                    }
                    break;
                case "beginsWith":
                    // Matches the value at the start of the identifier or right after a space, '&'
                    // or '('. The alternatives are joined with or and are not wrapped in
                    // parentheses.
                    filter = filter + "cr.value like '" + value + "%' or cr.value like '% " + value + "%' or cr.value like '%&" + value + "%' or cr.value like '%(" + value + "%'";
                    break;
                case "endsWith":
                    // Matches the value at the end of the identifier or right before a space, '&'
                    // or ')'.
                    filter = filter + "cr.value like '%" + value + "' or cr.value like '%" + value + " %' or cr.value like '%" + value + "&%' or cr.value like '%" + value + ")%'";
                    break;
                default:
                    break;
            }

            return (filter);
        }
    }
}
