/*
 * Pulls the text of the first rdf:li element after a dc:title tag out of an XMP string by plain
 * string search, returning an empty string when either tag is missing.
 */
using System;
using System.Linq;
using log4net;
using System.Reflection;

namespace LRDisplay
{
    static class xmpMetadata
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string getTitle(string xmpString)
        {
            try
            {
                int titlePosition = xmpString.IndexOf("<dc:title>", StringComparison.CurrentCulture);
                if (titlePosition > -1)
                {
                    // The search starts at dc:title, so an rdf:li earlier in the string is never
                    // used.
                    titlePosition = xmpString.IndexOf("<rdf:li", titlePosition, StringComparison.CurrentCulture);
                    if (titlePosition > -1)
                    {
                        string workingXmpString = xmpString.Substring(titlePosition);
                        titlePosition = workingXmpString.IndexOf(">", StringComparison.CurrentCulture);
                        // Skips past the > that closes the rdf:li tag, and the next steps keep the
                        // text up to the following <, so '<rdf:li
                        // xml:lang="x-default">Sunset</rdf:li>' gives Sunset.
                        workingXmpString = workingXmpString.Substring(titlePosition + 1);
                        titlePosition = workingXmpString.IndexOf("<", StringComparison.CurrentCulture);
                        workingXmpString = workingXmpString.Substring(0, titlePosition).Replace("\n", string.Empty).Trim();
                        // Some titles have &#xA; in them for some reason
                        workingXmpString = workingXmpString.Replace("&#xA;", "");
                        return workingXmpString;
                    }
                    return "";
                }
                else
                    return "";
            }
            catch (Exception e)
            {
                // The whole XMP string goes into the log. A null string, or a title with no <
                // after it, ends up here as an exception and is rethrown.
                log.Error("Exception while extracting a title from the xmp string '" + xmpString + "'", e);
                throw;
            }
        }
    }
}
