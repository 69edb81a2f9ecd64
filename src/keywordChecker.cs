using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Matches search terms against a picture's keyword pool. The catalogue keyword and synonym
    /// tables are loaded once per instance in the constructor; the pool is filled per picture
    /// through addToKeywordPool and cleared with emptyKeywordPool before the next picture.
    /// </summary>
    class keywordChecker
    {
        // Original input string
        // Converted to lowercase
        // Quotes converted to 2 single quotes
        // Backslashes removed
        private char[] keywordDelimiters = new char[] { ' ', ';', '|' };
        /// <summary>
        /// Holds only the terms that matched a catalogue keyword or synonym, with doubled quotes
        /// turned back to single ones. It can hold duplicates when the same phrase is found more
        /// than once.
        /// </summary>
        private StringCollection adjustedParameters;                    // Multiple versions of search parameter - original and with 1, 2, 3, etc words removed from end
        private int countAdjustedParameters;                            // Number of multiple versions filled above
        private string operationType;
        private StringCollection keywordPool = new StringCollection();  // Pool of keywords to match against
        private DataTable keywordNames = new DataTable();               // List of all keywords and ids from Lightroom catalogue
        /// <summary>
        /// Rows are keyword id and synonym name, so one keyword id can appear on several rows.
        /// </summary>
        private DataTable synonymNames = new DataTable();               // We only want synonyms for keywords with them. Use this table to get them.
        // *******************
        // *** Constructor ***
        // *******************
        public keywordChecker(string searchTermsString, string operation)
        {
            // Invariant culture keeps the like filters and comparisons in isKeyword from depending
            // on the user's regional settings.
            keywordNames.Locale = System.Globalization.CultureInfo.InvariantCulture;
            synonymNames.Locale = System.Globalization.CultureInfo.InvariantCulture;
            operationType = operation;                  // Evaluation type used - any, all, endsWith, etc.
            // Must run before evaluateParameters, because isKeyword filters these tables. Both
            // loads throw if the catalogue file is missing, since FailIfMissing is set.
            getKeywordNames();                          // Get all keyword names from Lightroom catalogue - used to check keywords passed
            getSynonyms();                              // Get all keyword synonyms from Lightroom catalogue - used to check keywords against
            // operationType must already be set, because isKeyword treats "words" differently.
            adjustedParameters = evaluateParameters(searchTermsString);     // Matching the input string against the keyword list
            countAdjustedParameters = adjustedParameters.Count;             // Number of keywords being checked against
        }
        // **********************
        // *** evaluateParameters ***
        // **********************
        private StringCollection evaluateParameters(string searchTermsString)
        // Evaluate passed parameters for keywordPool
        // Adjusted search parameters also created -
        // This is list of search terms, each with 1 word removed from the end.
        // Used to check things like '17-35 2.8' where '17-35' is a lens name
        {
            // This stays empty when no term matches. In that case "all", "beginsWith", "endsWith"
            // and "words" return true in isFound, because their loops never run.
            StringCollection returnCollection = new StringCollection();

            // Escape quotes break queries, so doube them up
            // Backslash adds to confusion, so totally remove them (there should be none)
            string searchTerms = searchTermsString.ToLower();
            searchTerms = searchTerms.Trim();
            // Quotes are doubled so the term can sit inside the quoted literal of a DataView
            // filter. They are undone before each term is stored.
            searchTerms = searchTerms.Replace("'", "''");
            searchTerms = searchTerms.Replace("\\", "");

            // Now remove any extra spaces and disregard terms that don't match a keyword

            // Start by assuming there is only one keyword (might use spaces)
            if (searchTerms.Contains(","))
            {
                // CSV string - discard any terms that don't match a keyword
                string[] keywordArray = searchTerms.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Each comma-separated term is kept whole or dropped. Unlike the space-separated
                // path, it is not split further into sub-phrases.
                foreach (string searchTerm in keywordArray)
                {
                    string suitablyFormattedKeyword = removeEmbeddedSpaces(searchTerm.Trim());
                    if (isKeyword(suitablyFormattedKeyword))
                    {
                        returnCollection.Add(suitablyFormattedKeyword.Replace("''", "'"));
                    }
                }
            }
            else
            {
                // A single keyword - could be space separated
                searchTerms = removeEmbeddedSpaces(searchTerms);
                // The whole string is tried first, so a multi-word keyword such as "new zealand"
                // is kept as one term rather than as its parts.
                if (isKeyword(searchTerms))
                {
                    // One keyword string
                    returnCollection.Add(searchTerms.Replace("''", "'"));
                }
                else
                {
                    // Multi-word string - might be multiple keywords
                    while (searchTerms.Length > 0)
                    {
                        // Keep removing one at a time from the end
                        // Add any keywords found on the way
                        // Stop when string has been emptied
                        for (string subPhrase = searchTerms; subPhrase.Length > 0; subPhrase = removeLastWord(subPhrase))
                        {
                            // Every leading and trailing sub-phrase is tried. For "17-35 2.8" the
                            // outer loop checks "17-35 2.8", then "17-35", then "2.8", so both a
                            // lens name and a shorter word can be added. The work grows with the
                            // square of the word count.
                            if (isKeyword(subPhrase))
                            {
                                returnCollection.Add(subPhrase.Replace("''", "'"));
                            }
                        }
                        // Remove the first word and start checking again
                        searchTerms = removeFirstWord(searchTerms);
                    }
                }
            }

            return returnCollection;
        }
        // *********************
        // *** removeFirstWord ***
        // *********************
        private string removeFirstWord(string stringForRemoval)
        // Remove the first word from stringForRemoval 
        {
            // Characters are dropped up to the first space. With no space, the result is an empty
            // string, which ends the caller's loop.
            while (stringForRemoval.Length > 0)
            {
                if (stringForRemoval.Substring(0, 1) == " ")
                {
                    break;
                }
                stringForRemoval = stringForRemoval.Substring(1, (stringForRemoval.Length - 1));
            }
            return stringForRemoval.TrimStart();
        }
        // ********************
        // *** removeLastWord ***
        // ********************
        private string removeLastWord(string stringForRemoval)
        // Remove the last word from stringForRemoval 
        {
            // Mirrors removeFirstWord from the end. A single word gives an empty string, which
            // stops the for loop in evaluateParameters.
            while (stringForRemoval.Length > 0)
            {
                if (stringForRemoval.Substring(stringForRemoval.Length - 1, 1) == " ")
                {
                    break;
                }
                stringForRemoval = stringForRemoval.Substring(0, (stringForRemoval.Length - 1));
            }
            return stringForRemoval.TrimEnd();
        }
        // **************************
        // *** removeEmbeddedSpaces ***
        // **************************
        private string removeEmbeddedSpaces(string keywords)
        // Remove duplicate spaces from the string (i.e. 'x  y' becomes 'x y'
        {
            // Only runs of spaces are collapsed. Leading and trailing single spaces remain, so
            // callers trim first where it matters.
            bool lastWasSpace = false;
            string returnString = "";
            foreach (char c in keywords)
            {
                if (c == ' ')
                {
                    if (!(lastWasSpace))
                    {
                        lastWasSpace = true;
                        returnString += c;
                    }
                }
                else
                {
                    lastWasSpace = false;
                    returnString += c;
                }
            }
            return returnString;
        }
        // ***************
        // *** isKeyword ***
        // ***************
        private bool isKeyword(string keyword)
        // Checks passed keyword against list of all keywords from the catalogue
        // Used to decide if passed search term is a keyword, and whether one-word-removed should be kept
        {
            // The like filter takes %, *, [ and ] as pattern characters, so each is bracketed to
            // match itself. Names are compared with the term's doubled quotes undone.
            string likeKeyword = System.Text.RegularExpressions.Regex.Replace(keyword, @"[\[\]%*]", "[$0]");
            string storedKeyword = keyword.Replace("''", "'");
            // Check keywords first
            DataView keywordView = new DataView(keywordNames, "name like '%" + likeKeyword + "%'", "", DataViewRowState.CurrentRows);
            // The like '%term%' filter is only a coarse substring prefilter. In "words" mode each
            // candidate is then checked for an exact whole-name or whole-word match.
            if (keywordView.Count > 0)
            {
                if (operationType == "words")
                {
                    // If matching whole words, they are also checked on individual words in the keyword
                    // If any keyword contains an individual word equal to the keyword, we consider it a match
                    foreach (DataRowView d in keywordView)
                    {
                        if (d.Row.Field<string>("name") == storedKeyword)
                        {
                            return true;
                        }
                        string[] items = d.Row.Field<string>("name").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string sub in items)
                        {
                            if (sub == storedKeyword)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // In modes other than "words", any substring hit on a keyword name counts as a
                    // match.
                    return true;
                }
            }
            // Now check synonyms
            DataView synonymView = new DataView(synonymNames, "name like '%" + likeKeyword + "%'", "", DataViewRowState.CurrentRows);
            if (synonymView.Count > 0)
            {
                if (operationType == "words")
                {
                    // If matching whole words, they are also checked on individual words in the keyword
                    // If any keyword contains an individual word equal to the keyword, we consider it a match
                    foreach (DataRowView d in synonymView)
                    {
                        if (d.Row.Field<string>("name") == storedKeyword)
                        {
                            return true;
                        }
                        string[] items = d.Row.Field<string>("name").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string sub in items)
                        {
                            if (sub == storedKeyword)
                            {
                                return true;
                            }
                        }
                    }
                    // In "words" mode, synonym rows that only contain the term as a substring do
                    // not count.
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        // *********************
        // *** addToKeywordPool ***
        // *********************
        public void addToKeywordPool(string genealogy, string keyword, string keywordId)
        // Adds passed keyword to collection representing the pool of keywords to match
        {
            // Synonyms are also dealt with, as matching stops at first find
            // I.e. if a named keyword has synonyms and no match is found on the named keyword, its 
            // synonyms might be matched against

            try
            {
                // Add keyword
                keywordPool.Add(removeEmbeddedSpaces(keyword));
                // Now add any synonyms
                if (keywordNames.Rows.Find(keywordId).Field<bool>("hasSynonyms"))
                {
                    // Rows.Find uses the id primary key. It returns null for an unknown keywordId,
                    // which would throw on Field rather than be caught below.
                    addSynonyms(keywordId);
                }
                // Now add all keywords in the genealogy tree
                if (genealogy.Length > 0)
                {
                    // Navigate the genealogy tree - keywords and ids separated by '/'
                    string[] items = splitGenealogyString(genealogy);
                    // Each ancestor id is looked up. Ids not in the table and ancestors with empty
                    // names are skipped, so they add nothing to the pool.
                    foreach (string singleItem in items)
                    {
                        DataRow keywordRow = keywordNames.Rows.Find(singleItem);
                        if ((keywordRow != null) && (keywordRow.Field<string>("name").Length > 0))
                        {
                            // Ancestor names are added as stored, while the picture's own keyword
                            // has its spaces collapsed first.
                            keywordPool.Add(keywordRow.Field<string>("name"));
                            if (keywordRow.Field<bool>("hasSynonyms"))
                            {
                                addSynonyms(singleItem);
                            }
                        }
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                // The whole pool is logged to help trace which keyword or genealogy caused the
                // failure. The exception is then rethrown unchanged.
                log.Error("Null exception in addToKeywordPool");
                log.Error("keyword = @" + keyword + "@");
                log.Error("genealogy = @" + genealogy + "@");
                foreach (string keywordPoolItem in keywordPool)
                {
                    log.Error("Keyword pool item: @" + keywordPoolItem + "@");
                }
                log.Error("Exception details: ", e);
                throw;
            }
        }
        // ***************************
        // *** splitGenealogyString ***
        // ***************************
        private string[] splitGenealogyString(string genealogy)
        // Splits the passed genealogy string into its individual keyword ids
        {
            // Each non-empty '/'-separated segment loses its first two characters, leaving just
            // the id. The last id is then dropped, because the caller adds that keyword directly.
            string[] items = genealogy.Split(new char[] { '/' });
            List<string> line = new List<string>();
            foreach (string item in items)
            {
                if (item.Length > 0)
                {
                    line.Add(item.Substring(2));
                }
            }
            // An empty genealogy of only slashes leaves the list empty, and RemoveAt(-1) then
            // throws ArgumentOutOfRangeException. The caller only calls this when the length is
            // above zero.
            line.RemoveAt(line.Count - 1);
            return line.ToArray();
        }
        // ******************
        // *** addSynonyms ***
        // ******************
        private void addSynonyms(string keywordId)
        // Processes the passed keyword id and adds all the synonyms
        {
            // The filter quotes the id as a string literal because the id column is typed as
            // string.
            DataView synonyms = new DataView(synonymNames, "id = '" + keywordId + "'", "id", DataViewRowState.CurrentRows);
            foreach (DataRowView item in synonyms)
            {
                keywordPool.Add(item.Row.Field<string>("name"));
            }
        }
        // **************************
        // *** emptyKeywordPool ***
        // **************************
        public void emptyKeywordPool()
        // Clear all contents from the keyword pool collection
        {
            keywordPool.Clear();
        }
        // ***********************
        // *** adjustedParameterCount ***
        // ***********************
        public int adjustedParameterCount()
        // Retrieve the number of adjusted search parameters - just getter for a variable
        {
            return countAdjustedParameters;
        }
        // **************
        // *** isFound ***
        // **************
        public bool isFound()
        // Uses keyword collection for match depending on operation requested
        {
            // Any operationType not listed below leaves found true, so every picture matches.
            bool found = true;
            bool localFound = false;
            string[] items;
            switch (operationType)
            {
                case "any":
                    found = false;
                    foreach (string searchTerm in adjustedParameters)
                    {
                        foreach (string poolKeyword in keywordPool)
                        {
                            // A substring test is used, so "zea" matches a pool entry of "new
                            // zealand".
                            if (poolKeyword.Contains(searchTerm))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                    break;
                case "noneOf":
                    found = true;
                    // An empty pool means the picture has no keywords, and "noneOf" then excludes
                    // it rather than accepting it.
                    if (keywordPool.Count > 0)
                    {
                        foreach (string searchTerm in adjustedParameters)
                        {
                            foreach (string poolKeyword in keywordPool)
                            {
                                if (poolKeyword.Contains(searchTerm))
                                {
                                    found = false;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                break;
                            }

                        }
                    }
                    else
                    {
                        found = false;
                    }
                    break;
                case "beginsWith":
                    found = true;
                    foreach (string searchTerm in adjustedParameters)
                    {
                        localFound = false;
                        foreach (string poolKeyword in keywordPool)
                        {
                            // Each search term must prefix either a whole pool entry or one word
                            // of it. All terms must succeed for a picture to match.
                            if (poolKeyword.StartsWith(searchTerm))
                            {
                                localFound = true;
                                break;
                            }
                            else
                            {
                                // Covers something like 'New Zealand' compared with 'new'
                                items = poolKeyword.Split(keywordDelimiters, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item in items)
                                {
                                    if (item.StartsWith(searchTerm))
                                    {
                                        localFound = true;
                                        break;
                                    }
                                }
                                if (localFound)
                                {
                                    break;
                                }
                            }
                        }
                        if (!localFound)
                        {
                            found = false;
                            break;
                        }
                    }
                    break;
                case "endsWith":
                    found = true;
                    foreach (string searchTerm in adjustedParameters)
                    {
                        localFound = false;
                        foreach (string poolKeyword in keywordPool)
                        {
                            if (poolKeyword.EndsWith(searchTerm))
                            {
                                localFound = true;
                                break;
                            }
                            else
                            {
                                // Covers something like 'New Zealand' compared with 'new'
                                items = poolKeyword.Split(keywordDelimiters, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item in items)
                                {
                                    if (item.EndsWith(searchTerm))
                                    {
                                        localFound = true;
                                        break;
                                    }
                                }
                                if (localFound)
                                {
                                    break;
                                }
                            }
                        }
                        if (!localFound)
                        {
                            found = false;
                            break;
                        }
                    }
                    break;
                case "all":
                    found = true;
                    foreach (string searchTerm in adjustedParameters)
                    {
                        localFound = false;
                        foreach (string poolKeyword in keywordPool)
                        {
                            if (poolKeyword.Contains(searchTerm))
                            {
                                localFound = true;
                                break;
                            }
                        }
                        if (!localFound)
                        {
                            found = false;
                            break;
                        }
                    }
                    break;
                case "words":
                    found = true;
                    foreach (string searchTerm in adjustedParameters)
                    {
                        localFound = false;
                        foreach (string poolKeyword in keywordPool)
                        {
                            // In this mode an exact equality is needed, so "zea" no longer matches
                            // "new zealand".
                            if (poolKeyword == searchTerm)
                            {
                                localFound = true;
                                break;
                            }
                            else
                            {
                                // Covers something like 'New Zealand' compared with 'new'
                                items = poolKeyword.Split(keywordDelimiters, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item in items)
                                {
                                    if (item == searchTerm)
                                    {
                                        localFound = true;
                                        break;
                                    }
                                }
                                if (localFound)
                                {
                                    break;
                                }
                            }
                        }
                        if (!localFound)
                        {
                            found = false;
                            break;
                        }
                    }
                    break;
            }
            return found;
        }
        // *************************
        // *** getKeywordNames ***
        // *************************
        private void getKeywordNames()
        // Get all keyword names from Lightroom catalogue
        {
            keywordNames.Columns.Add("id", typeof(string));
            keywordNames.Columns.Add("name", typeof(string));
            keywordNames.Columns.Add("hasSynonyms", typeof(Boolean));
            // Keywords without a synonym row keep false, so Field<bool> never meets a DBNull for
            // this column.
            keywordNames.Columns["hasSynonyms"].DefaultValue = false;

            // Needed as Lightroom keywords starting with '(' return as null
            keywordNames.Columns["name"].AllowDBNull = true;
            // Names are not unique, because the same keyword name can sit under different parents.
            // Only id is the key.
            keywordNames.Columns["name"].Unique = false;
            keywordNames.PrimaryKey = new DataColumn[] { keywordNames.Columns["id"] };

            SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
            sb.DataSource = LRDisplay.Properties.Settings.Default.LRCatalogFile;
            sb.PageSize = 4096;
            sb.ReadOnly = true;
            // The catalogue is opened read-only, so the slideshow cannot change it. A busy
            // database waits up to 5 seconds before failing.
            sb.CacheSize = 2000000;
            sb.FailIfMissing = true;
            sb.DefaultTimeout = 5;

            SQLiteConnection sql_con;
            sql_con = new SQLiteConnection(sb.ToString());

            // Get the names and Lightroom ids of the keywords first
            try
            {
                using (var sql_cmd = sql_con.CreateCommand())
                {
                    sql_cmd.CommandText = "select id_local, lc_name from AgLibraryKeyword";
                    sql_con.Open();
                    using (SQLiteDataReader sql_reader = sql_cmd.ExecuteReader())
                    {
                        while (sql_reader.Read())
                        {
                            DataRow keywordRow = keywordNames.NewRow();
                            // Ids are stored as strings, so later Find and filter calls must pass
                            // string ids.
                            keywordRow["id"] = sql_reader["id_local"].ToString();
                            // ToString turns a DBNull lc_name into an empty string. The non-empty
                            // name check in addToKeywordPool relies on that.
                            keywordRow["name"] = sql_reader["lc_name"].ToString();
                            keywordNames.Rows.Add(keywordRow);
                        }
                    }
                    sql_con.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is closed on an error too, and opened again below.
                sql_con.Close();
            }

            // Get the synonyms so we know which keywords to ignore in the keywordNames table
            try
            {
                using (var sql_cmd = sql_con.CreateCommand())
                {
                    sql_cmd.CommandText = "select keyword, lc_name from AgLibraryKeywordSynonym";
                    sql_con.Open();
                    using (SQLiteDataReader sql_reader = sql_cmd.ExecuteReader())
                    {
                        while (sql_reader.Read())
                        {
                            DataRow[] synonymKeywordRows = keywordNames.Select("id = '" + sql_reader["keyword"].ToString() + "'");
                            // This assumes every synonym row points at a loaded keyword id. If
                            // none matches, indexing [0] throws IndexOutOfRangeException.
                            synonymKeywordRows[0].SetField<bool>("hasSynonyms", true);
                        }
                    }
                    sql_con.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                sql_con.Dispose();
            }
        }
        // *************************
        // *** getSynonyms ***
        // *************************
        private void getSynonyms()
        // Get all synonyms from Lightroom catalogue
        {
            synonymNames.Columns.Add("id", typeof(string));
            synonymNames.Columns.Add("name", typeof(string));

            SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
            sb.DataSource = LRDisplay.Properties.Settings.Default.LRCatalogFile;
            sb.PageSize = 4096;
            sb.ReadOnly = true;
            sb.CacheSize = 2000000;
            sb.FailIfMissing = true;
            sb.DefaultTimeout = 5;

            SQLiteConnection sql_con;
            sql_con = new SQLiteConnection(sb.ToString());

            try
            {
                using (var sql_cmd = sql_con.CreateCommand())
                {
                    sql_cmd.CommandText = "select keyword, lc_name from AgLibraryKeywordSynonym";
                    sql_con.Open();
                    using (SQLiteDataReader sql_reader = sql_cmd.ExecuteReader())
                    {
                        while (sql_reader.Read())
                        {
                            DataRow keywordRow = synonymNames.NewRow();
                            keywordRow["id"] = sql_reader["keyword"].ToString();
                            keywordRow["name"] = sql_reader["lc_name"].ToString();
                            synonymNames.Rows.Add(keywordRow);
                        }
                    }
                    sql_con.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                sql_con.Dispose();
            }
        }
        // *********
        // *** log ***
        // *********
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
