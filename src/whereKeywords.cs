/*
 * Builds an image select filtered on keywords. For the empty and notEmpty operations the filter is
 * a subquery on the keyword-image table, and a text operation with no value keeps every image.
 * Otherwise it reads every image-keyword pair from the catalog in image order, feeds the keywords
 * of each image in turn to a keywordChecker and writes the ids it accepts into an in list; for
 * noneOf the images with no keywords at all are added from a second query.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using System.Globalization;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    class whereKeywords
    {
        /// <summary>
        /// Filled by getPicturesWithKeywords with one string row per image and keyword. Its columns
        /// are added on each load, so an instance can load only once, since adding the same column
        /// names again throws.
        /// </summary>
        DataTable pictureList = new DataTable();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string buildKeywords(criterion workingCriterion)
        {
            pictureList.Locale = System.Globalization.CultureInfo.InvariantCulture;

            // We have to look up every keyword, and note the images they're attached to.  Only then will we be able to 
            // determine which images, or index of image refs should be included or excluded.
            string sqlCriterion = "select distinct ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick ";
            string lastId;
            try
            {
                switch (workingCriterion.operation)
                {
                    case "any":
                    case "all":
                    case "words":
                    case "noneOf":
                    case "beginsWith":
                    case "endsWith":
                        // Since there is nothing to compare, we don't need to query for keyword ids - it will lead to a massive list.
                        if (workingCriterion.value == null || workingCriterion.value.Length == 0)
                        { sqlCriterion += "from Adobe_images as ai"; }
                        else
                        {
                            // The ids are written as quoted strings, each followed by a comma, and
                            // the last comma is trimmed before the list is closed.
                            sqlCriterion += "from Adobe_images as ai where ai.id_local in (";
                            // If the checker counts no usable terms, no rows are loaded and the in
                            // list closes empty.
                            keywordChecker keywords = new keywordChecker(workingCriterion.value, workingCriterion.operation);
                            // We need to make sure we return more than zero rows, otherwise this will return all pictures that have keywords.
                            if (keywords.adjustedParameterCount() > 0)
                            {
                                getPicturesWithKeywords();
                                lastId = "";
                                // Rows come sorted by image, so each image's keywords are
                                // contiguous and a change of id means the previous image's pool is
                                // complete. For rows 5, 5, 8 the pool for 5 is judged when 8
                                // arrives, and 8 after the loop.
                                for (int i = 0; i < pictureList.Rows.Count; i++)
                                {
                                    // The inner if belongs to this one: on the first row lastId is
                                    // empty, so no image is judged before any keyword was pooled.
                                    if (pictureList.Rows[i].Field<string>("image") != lastId)
                                        if (lastId.Length > 0)
                                        {
                                            // There is another image Id to process
                                            if (keywords.isFound())
                                            {
                                                sqlCriterion += "'" + lastId + "',";
                                            }
                                            // Emptied whether or not the image matched, so
                                            // keywords never carry over to the next image.
                                            keywords.emptyKeywordPool();
                                        }
                                    keywords.addToKeywordPool(pictureList.Rows[i].Field<string>("genealogy"),
                                            pictureList.Rows[i].Field<string>("name"),
                                            pictureList.Rows[i].Field<string>("keywordId"));
                                    lastId = pictureList.Rows[i].Field<string>("image");
                                }
                                // This section is for the noneOf operator.  It will fail with null values included in the string, because
                                // there would need to be some way to join two different SQLite statements properly.
                                if (workingCriterion.operation == "noneOf")
                                {
                                    // We use "all the pictures" minus "the pictures with one of our desired tags."  This 
                                    // should be a proper subset.
                                    sqlCriterion += getPicturesWithoutKeywords();
                                }

                                // This last image will not yet have been added to the string
                                if (keywords.isFound())
                                {
                                    // Judged after the loop because the last image has no
                                    // following row to trigger it; if noneOf appended the ids of
                                    // images without keywords, their trailing comma separates them
                                    // from this one.
                                    sqlCriterion += "'" + lastId + "'";
                                }
                            }
                            // TrimEnd removes the comma left after the last id, so "in ('5','8',"
                            // becomes "in ('5','8')".
                            sqlCriterion = sqlCriterion.TrimEnd(',') + ")";
                        }
                        break;

                    // empty and notEmpty ignore the value and test only for a row in the
                    // keyword-image table.
                    case "empty":
                        // All pictures minus those with keywords
                        sqlCriterion += "from Adobe_images as ai where ai.id_local not in " +
                                    "(select image from AgLibraryKeywordImage)";
                        break;

                    case "notEmpty":
                        sqlCriterion += "from Adobe_images as ai where ai.id_local in " +
                            "(select image from AgLibraryKeywordImage)";
                        break;
                }
            }
            catch (SQLiteException e)
            {
                // Only SQLite errors are logged here and they are rethrown; other exceptions pass
                // straight through.
                log.Error("Database error while creating a list of images and their keywords", e);
                throw;
            }
            return sqlCriterion;
        }

        /// <summary>
        /// Reads every distinct image and keyword pair, with the keyword's genealogy, lc_name and
        /// id, into pictureList, ordered by image so the caller's grouping loop sees each image's
        /// rows together.
        /// </summary>
        private void getPicturesWithKeywords()
        {
            pictureList.Columns.Add("image", typeof(string));
            pictureList.Columns.Add("genealogy", typeof(string));
            pictureList.Columns.Add("name", typeof(string));
            pictureList.Columns.Add("keywordId", typeof(string));
            // The catalog is opened read-only, and FailIfMissing makes a missing file raise an
            // error instead of creating an empty database.
            SQLiteConnectionStringBuilder LRDatabase = new SQLiteConnectionStringBuilder();
            LRDatabase.DataSource = Properties.Settings.Default.LRCatalogFile;
            LRDatabase.PageSize = 4096;
            LRDatabase.ReadOnly = true;
            LRDatabase.CacheSize = 2000000;
            LRDatabase.FailIfMissing = true;
            LRDatabase.DefaultTimeout = 5;
            SQLiteConnection LrCat = new SQLiteConnection(LRDatabase.ToString());
            try
            {
                using (var sqlCommand = LrCat.CreateCommand())
                {
                    // join with the match in the where clause acts as an inner join, so only
                    // keywords attached to an image are read.
                    sqlCommand.CommandText = "select distinct image, genealogy, lc_name, tag from AgLibraryKeywordImage as lki join AgLibraryKeyword as lk " +
                        "where lki.tag = lk.id_local order by lki.image";
                    LrCat.Open();
                    using (SQLiteDataReader dr = sqlCommand.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            DataRow newRow = pictureList.NewRow();
                            // Every value is stored as text, so ids are compared as strings in the
                            // caller's loop; a database null becomes an empty string.
                            newRow["image"] = dr["image"].ToString();
                            newRow["genealogy"] = dr["genealogy"].ToString();
                            newRow["name"] = dr["lc_name"].ToString();
                            newRow["keywordId"] = dr["tag"].ToString();
                            pictureList.Rows.Add(newRow);
                        }
                    }
                    LrCat.Close();
                }
            }
            catch (SQLiteException e)
            {
                log.Error("Database error while creating a list of images and their keywords", e);
                throw;
            }
            finally
            {
                // Disposed in finally so the connection is released even when opening or reading
                // throws.
                LrCat.Dispose();
            }
        }

        /// <summary>
        /// Returns the ids of images with no keyword rows as quoted, comma-terminated text such as
        /// "'12','15',", or an empty string when there are none.
        /// </summary>
        private string getPicturesWithoutKeywords()
        {
            string subset = "";
            SQLiteConnectionStringBuilder LRDatabase = new SQLiteConnectionStringBuilder();
            LRDatabase.DataSource = Properties.Settings.Default.LRCatalogFile;
            LRDatabase.PageSize = 4096;
            LRDatabase.ReadOnly = true;
            LRDatabase.CacheSize = 2000000;
            LRDatabase.FailIfMissing = true;
            LRDatabase.DefaultTimeout = 5;
            SQLiteConnection LrCat = new SQLiteConnection(LRDatabase.ToString());
            try
            {
                using (var sqlCommand = LrCat.CreateCommand())
                {
                    // The left join keeps images without a match, and aki.image is null selects
                    // exactly those.
                    sqlCommand.CommandText = "select ai.id_local from Adobe_images ai left join AgLibraryKeywordImage aki " +
                                "on ai.id_local = aki.image where aki.image is null";
                    LrCat.Open();
                    using (SQLiteDataReader dr = sqlCommand.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            subset += "'" + dr["id_local"].ToString() + "',";
                        }
                    }
                    LrCat.Close();
                    return subset;
                }
            }
            catch (SQLiteException e)
            {
                log.Error("Database error while creating a list of images with no keywords", e);
                throw;
            }
            finally
            {
                LrCat.Dispose();
            }
        }
    }
}
