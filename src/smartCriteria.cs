using System;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Splits a saved smart-collection string into criterion sets one by one, with the combine
    /// operator as the last item.
    /// </summary>
    public class smartCriteria
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int nextCriteriaBreakpoint;
        private string fullCriteriaString = "";
        public bool endOfCriteria { get; set; }

        // create an instance that can just deal with a single set of criteria
        public smartCriteria(string criteriaString)
        {
            try
            {
                bool insideQuotation = false;
                bool forceThroughEscapeCharacter = false;

                // Spaces outside quotes are dropped too, so the clause parser below only ever sees
                // separators and quoted text.
                criteriaString = criteriaString.Replace("\n", "");
                criteriaString = criteriaString.Replace("\t", "");

                foreach (char nextChar in criteriaString)
                {
                    if (forceThroughEscapeCharacter)
                    {
                        // still reserving an escape character so do not interpret
                        fullCriteriaString = fullCriteriaString + nextChar;
                        forceThroughEscapeCharacter = false;
                        continue;
                    }

                    switch (nextChar.ToString())
                    {
                        case "\"":
                            insideQuotation = !insideQuotation;
                            fullCriteriaString = fullCriteriaString + nextChar;
                            break;

                        case "\\":
                            // forcing through an escape character e.g. escaping quotes
                            forceThroughEscapeCharacter = true;
                            fullCriteriaString = fullCriteriaString + nextChar;
                            break;

                        case " ":
                            if (insideQuotation)
                            {
                                fullCriteriaString = fullCriteriaString + nextChar;
                            }
                            break;

                        default:
                            fullCriteriaString = fullCriteriaString + nextChar;
                            break;
                    }

                }

                // remove  "s= and final " thats wrap the complete criteria string
                fullCriteriaString = fullCriteriaString.Substring(3, fullCriteriaString.Length - 5);
            }
            catch (Exception eGeneral)
            {
                log.Error("Exception whilst preparing a smart criterion string by stripping out control characters, spaces and s= wrapper", eGeneral);
                throw;
            }
        }


        // return the next criterion from a given smart criteria string or the 'combine' operator if there is one for the 'supset' or subsets
        public criterion nextCriterion()
        {
            try
            {
                criterion workingCriterion = new criterion("", "", "", "", "");

                // Each subset is a brace-enclosed list of comma-separated clauses, each added to
                // the same criterion.
                if (fullCriteriaString[0].ToString() == "{")
                {
                    // This is a subset - deconstruct it
                    fullCriteriaString = fullCriteriaString.Substring(1);

                    while (fullCriteriaString[0].ToString() != "}")
                    {

                        String nextClause = getNextCriterionClause(fullCriteriaString);
                        workingCriterion.addCriterionValue(nextClause);

                        // Skips the clause and the comma after it; nextCriteriaBreakpoint is the
                        // clause's length as set by getNextCriterionClause.
                        fullCriteriaString = fullCriteriaString.Substring(nextCriteriaBreakpoint + 1);
                    }

                    // set the string past the end of the subset and possibly have done
                    fullCriteriaString = fullCriteriaString.Substring(2);

                }
                else
                {
                    // This is clean out for the 'combine' dummy struct that allows the UI action type to be passed to the search methods
                    workingCriterion.criteria = "combine";
                    workingCriterion.operation = "=";

                    // trim off the 9 character wrapper
                    fullCriteriaString = fullCriteriaString.Substring(9);

                    // extract up until the next quotation mark
                    workingCriterion.value = fullCriteriaString.Substring(0, fullCriteriaString.IndexOf("\""));

                    endOfCriteria = true;
                }

                return workingCriterion;
            }

            catch (Exception eGeneral)
            {
                log.Error("Exception while extracting the next criterion from a smart criteria string. fullCriteriaString = " + fullCriteriaString +
                          " nextCriteriaBreakpoint = " + nextCriteriaBreakpoint, eGeneral);
                throw;
            }
        }

        // return the first smart criteria item from a criteria string, broken down into constituent clauses
        private string getNextCriterionClause(string criteriaString)
        {
            try
            {
                String workingString = "";
                bool insideQuotation = false;
                bool forceThroughEscapeCharacter = false;

                nextCriteriaBreakpoint = 0;
                foreach (char nextChar in criteriaString)
                {
                    if (forceThroughEscapeCharacter)
                    {
                        // still reserving an escape character so do not interpret
                        workingString = workingString + nextChar;
                        // Like the loop in the constructor, the character after a backslash is
                        // copied without being interpreted, so an escaped quote does not toggle
                        // quoting.
                        forceThroughEscapeCharacter = !forceThroughEscapeCharacter;
                        nextCriteriaBreakpoint += 1;
                        continue;
                    }

                    switch (nextChar)
                    {
                        case '\"':  // quotation marks
                            insideQuotation = !insideQuotation;
                            workingString = workingString + nextChar;
                            break;

                        case '\\':  // escape marks
                            forceThroughEscapeCharacter = true;
                            workingString = workingString + nextChar;
                            break;

                        case ',':
                            if (insideQuotation)
                            {
                                // append the char and ignore the delimiter                                
                                workingString = workingString + nextChar;
                            }
                            else
                            {
                                // return what you have got as this mark marks the end of the criterion
                                return (workingString);
                            }
                            break;

                        default:
                            // append character to the first criteria segment and then break out
                            workingString = workingString + nextChar;
                            break;
                    }

                    nextCriteriaBreakpoint += 1;
                }

                return (workingString);
            }

            catch (Exception eGeneral)
            {
                log.Error("Exception while extracting the next criterion clause from a smart criteria string. criteriaString = " + criteriaString, eGeneral);
                throw;
            }
        }

    }
}
