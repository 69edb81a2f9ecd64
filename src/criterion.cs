/*
 * Holds one selection criterion as five strings and fills it piece by piece from "key=value" text.
 * addCriterionValue picks the field from the text before the first "=" and slices out the rest.
 * For the value fields it also passes that text through trimQuotes. Parse errors are logged and
 * rethrown to the caller, while an unrecognised key is only logged and changes no field.
 */
using System.Reflection;

namespace LRDisplay
{
    /// <summary>
    /// Being a struct, addCriterionValue changes only the instance it is called on; calling it on a
    /// copy, such as one read through a list indexer, leaves the stored element unchanged.
    /// </summary>
    public struct criterion
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public string criteria;
        public string operation;
        public string value;
        public string value2;
        public string value_units;


        public criterion (string inCriteria, string inOperation, string inValue, string inValue2, string inValueUnits)
        {
            this.criteria = inCriteria;
            this.operation = inOperation;
            this.value = inValue;
            this.value2 = inValue2;
            this.value_units = inValueUnits;
        }

        /// <summary>
        /// The key must match exactly, with no spaces around the "=". Text without "=" makes
        /// Substring(0, -1) throw, and a null string throws too; both are logged and rethrown.
        /// </summary>
        public void addCriterionValue(string criterionString)
        {
            try
            {
                switch (criterionString.Substring(0, criterionString.IndexOf("=", System.StringComparison.CurrentCulture)))
                {
                    case "criteria":
                        // criteria, operation and value_units skip the "=" and the one character
                        // after it, and drop the last character. For example, criteria="lens"
                        // (length 15, "=" at index 8) gives Substring(10, 4), which is lens.
                        this.criteria = criterionString.Substring(criterionString.IndexOf("=", System.StringComparison.CurrentCulture) + 2,
                            criterionString.Length - criterionString.IndexOf("=", System.StringComparison.CurrentCulture) - 3);
                        break;
                    case "operation":
                        this.operation = criterionString.Substring(criterionString.IndexOf("=", System.StringComparison.CurrentCulture) + 2,
                            criterionString.Length - criterionString.IndexOf("=", System.StringComparison.CurrentCulture) - 3);
                        break;
                    case "value":
                        // value and value2 take everything after "=" and leave quote removal to
                        // trimQuotes, so both quoted text and bare text such as value=25 work.
                        this.value = criterionString.Substring(criterionString.IndexOf("=", System.StringComparison.CurrentCulture) + 1,
                            criterionString.Length - criterionString.IndexOf("=", System.StringComparison.CurrentCulture) - 1);
                        this.value = this.trimQuotes(this.value);
                        break;
                    case "value2":
                        this.value2 = criterionString.Substring(criterionString.IndexOf("=", System.StringComparison.CurrentCulture) + 1,
                            criterionString.Length - criterionString.IndexOf("=", System.StringComparison.CurrentCulture) - 1);
                        this.value2 = this.trimQuotes(this.value2);
                        break;
                    case "value_units":
                        this.value_units = criterionString.Substring(criterionString.IndexOf("=", System.StringComparison.CurrentCulture) + 2,
                            criterionString.Length - criterionString.IndexOf("=", System.StringComparison.CurrentCulture) - 3);
                        this.value_units = this.trimQuotes(this.value_units);
                        break;
                    default:
                        log.Error("An unknown criterion value '" +
                            criterionString.Substring(0, criterionString.IndexOf("=", System.StringComparison.CurrentCulture)) +
                            "' was found while parsing the Smart criterion string '" + criterionString + "'");
                         break;
                }

            }
            catch (System.Exception e)
            {
                log.Error("Exception whilst adding a criterion value - criterionString = " + criterionString, e);
                throw;
            }

        }

        /// <summary>
        /// Removes at most one leading and one trailing double quote. A quoted 5 becomes 5, a lone
        /// quote becomes empty, and quotes inside the text stay.
        /// </summary>
        private string trimQuotes(string value)
        {
            try
            {
                string tidiedUpString = value;
                if (tidiedUpString.StartsWith("\""))
                {
                    tidiedUpString = tidiedUpString.Substring(1, tidiedUpString.Length - 1);
                }
                if (tidiedUpString.EndsWith("\""))
                {
                    tidiedUpString = tidiedUpString.Substring(0, tidiedUpString.Length - 1);
                }
                return tidiedUpString;
            }
            catch (System.Exception e)
            {
                log.Error("Exception whilst trimming quotes.  Value being trimmed = " + value, e);
                throw;
            }
        }

    }
}
