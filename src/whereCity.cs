/*
 * Builds an image select filtered on the IPTC city name, with the criterion's operation choosing
 * the form of the where clause. Images reach the city table through left joins, so those without
 * IPTC metadata or a city have a null value. The multi-word operations split the value on single
 * spaces and give one test per word, joined by and.
 */
using System;
using System.Linq;

namespace LRDisplay
{
    class whereCity
    {
        public string buildCity(criterion workingCriterion)
        {
            string sqlCriterion = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                "from Adobe_images ai left join AgHarvestedIptcMetadata ip on ai.id_local = ip.image left join AgInternedIptcCity ct " +
                "on ip.cityRef = ct.id_local where ";
            // Quotes are doubled to keep the value inside the literals. A null value stays null,
            // which the single-literal cases print as an empty literal, but all, words and noneOf
            // call Split on it and so need a value.
            string cityValue = workingCriterion.value == null ? null : workingCriterion.value.Replace("'", "''");
            string[] cityWords;
            int operationsLeft = 0;
            switch (workingCriterion.operation)
            {
                case "==":
                    // SQLite's is compares like = but treats two nulls as equal, so for != an
                    // image with no city passes, since null is not 'x' holds.
                    sqlCriterion += "ct.value is '" + cityValue + "'";
                    break;

                case "!=":
                    sqlCriterion += "ct.value is not '" + cityValue + "'";
                    break;

                case "any":
                    sqlCriterion += "ct.value like '%" + cityValue + "%'";
                    break;

                case "all":
                    // For "new york" this adds ct.value like '%new%' and ct.value like '%york%';
                    // the counter puts and between terms only. Two spaces in a row give an empty
                    // word, whose '%%' matches any non-null city.
                    cityWords = cityValue.Split(' ');
                    operationsLeft = cityWords.Length;
                    foreach (string cityWord in cityWords)
                    {
                        sqlCriterion += "ct.value like '%" + cityWord + "%' ";
                        if (operationsLeft != 1)
                        {
                            sqlCriterion += "and ";
                            operationsLeft--;
                        }
                    }
                    break;

                case "words":
                    // Each word must stand alone: "york" matches "new york" through '% york' but
                    // not "yorkshire".
                    cityWords = cityValue.Split(' ');
                    operationsLeft = cityWords.Length;
                    foreach (string cityWord in cityWords)
                    {
                        /* Can be 
                         * 1. The end of a sentence:  " <word>"
                         * 2. The whole sentence     "=<word>" OR "<word>"
                         * 3. The middle               " <word> "
                         * 4. The beginning of a sentence   "<word> "
                         * The last three are the two options above, with a space appended
                         */
                        sqlCriterion += "(ct.value like '% " + cityWord + " %' " +
                                        "or ct.value like '" + cityWord + " %' " +
                                        "or ct.value like '% " + cityWord + "' " +
                                        "or ct.value = '" + cityWord + "')";
                        if (operationsLeft != 1)
                        {
                            sqlCriterion += "and ";
                            operationsLeft--;
                        }
                    }
                    break;

                case "noneOf":
                    // Since and binds tighter than or, this reads as no city, or none of the words
                    // in it; for "paris rome" a city of "rome" fails both sides.
                    sqlCriterion += "ct.value is null or ";
                    cityWords = cityValue.Split(' ');
                    operationsLeft = cityWords.Length;
                    foreach (string cityWord in cityWords)
                    {
                        sqlCriterion += "not (ct.value like '%" + cityWord + "%')";
                        if (operationsLeft != 1)
                        {
                            sqlCriterion += "and ";
                            operationsLeft--;
                        }
                    }
                    break;

                case "beginsWith":
                    // The value may start the name or follow a space, & or (, so "york" matches
                    // "new york" and "(york)".
                    sqlCriterion += "ct.value like '" + cityValue + "%' " +
                                 "or ct.value like '% " + cityValue + "%' " +
                                 "or ct.value like '%&" + cityValue + "%' " +
                                 "or ct.value like '%(" + cityValue + "%'";
                    break;

                case "endsWith":
                    // The mirror of beginsWith: the value may end the name or come before a space,
                    // & or ).
                    sqlCriterion += "ct.value like '%" + cityValue + "' " +
                                 "or ct.value like '%" + cityValue + " %' " +
                                 "or ct.value like '%" + cityValue + "&%' " +
                                 "or ct.value like '%" + cityValue + ")%'";
                    break;
            }
            return sqlCriterion;
        }
    }
}
