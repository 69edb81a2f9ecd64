/*
 * Builds the list of pictures to show, either by querying the SQLite catalogue or by reading an
 * XML backup written earlier by storePictureData, and then hands out one picture at a time with
 * its caption. The constructor picks the source from the start mode and saved settings.
 * buildFromDatabase turns the chosen collection or selection into SQL, loads the rows into a
 * shared static table and may shuffle them. getNextPicture walks that table through
 * getPictureData, finds the largest preview file for each picture and returns it as an upright
 * bitmap. The table, row cursor and database handles are static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Linq;
using System.Reflection;

using ImageMagick;

using log4net;

using LRDisplay.Properties;

namespace LRDisplay
{
    public class pictureList
    {
        private const String backupFileDelimiter = "\0";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static SQLiteConnection sql_con;
        private static SQLiteCommand sql_cmd;
        private static DataSet catalogSet = new DataSet();
        /// <summary>
        /// shuffleRows and buildFromBackup assign a new table to this field, so it need not be the
        /// table held in catalogSet.
        /// </summary>
        private static DataTable catalogData = new DataTable();
        /// <summary>
        /// Index of the row last handed out; -1 before the first call, so the first getPictureData
        /// returns row 0. It is static and not reset by the constructor.
        /// </summary>
        private static int catalogRow = -1;
        private FileInfo previewFileInfo;
        private string id_global;
        private string orientation;
        private bool isSmartCollection;
        /// <summary>
        /// Set when the catalogue reports Busy; read by isLocked and by noBackup to choose its
        /// message.
        /// </summary>
        private bool isDatabaseLocked;
        /// <summary>
        /// Path of the XML backup, kept beside the per-user settings file.
        /// </summary>
        private string backupFile;

        /// <summary>
        /// Row last picked by getNextPicture; it is set even when that picture is then skipped.
        /// </summary>
        public DataRow pictureForDisplay { get; set; }

        public pictureList( String startMode )
        {
            catalogSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            catalogData.Locale = System.Globalization.CultureInfo.InvariantCulture;
            // get the location of the user-specific settings file
            Configuration config = ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.PerUserRoamingAndLocal );
            // Only the file name changes: the settings path with "user.config" swapped for the
            // configured backup name.
            backupFile = config.FilePath.Replace( "user.config", Settings.Default.backupPictureListName );

            // Modes "/i" and "/c" read only the database and ignore whether that worked; no backup
            // is tried.
            if ( startMode == "/i" || startMode == "/c" )
            {
              this.buildFromDatabase( startMode );
              return;
            }

            if ( Settings.Default.useDatabaseAlways ) 
            {
                if ( ! this.buildFromDatabase( startMode ) && Settings.Default.StandbyCatalogAvailable ) 
                { 
                    this.buildFromBackup();
                }
            }
            else {
                // When the database was last used today or later and a backup exists, the backup
                // is read first and the database only if that fails.
                if ( Settings.Default.databaseLastUsed.Date >= DateTime.Now.Date && Settings.Default.StandbyCatalogAvailable )
                {
                    if ( ! this.buildFromBackup() )
                    { 
                        this.buildFromDatabase( startMode );
                    }
                }
                else {
                    // A failed database read falls back to the backup when one exists. If that
                    // backup read also fails here, the list stays as it was, since buildFromBackup
                    // calls noBackup only when useDatabaseAlways is set.
                    if ( ! this.buildFromDatabase( startMode ) ) 
                    { 
                        if ( Settings.Default.StandbyCatalogAvailable ) 
                        {
                            this.buildFromBackup();
                        }
                        else {
                            this.noBackup();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the SQL for the chosen selection, runs it read-only and loads the rows into
        /// catalogData. Returns false when the SQL couldn't be built or SQLite raised an error, and
        /// true otherwise, including the deleted-collection cases that leave the list unchanged.
        /// Exceptions of other kinds are rethrown.
        /// </summary>
        private bool buildFromDatabase( String startMode)
        {
            this.isDatabaseLocked = false;
            // The list's SQL is kept here for the log, as the command is disposed before a catch.
            String commandText = "";

            try
            {
                SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();
                connectionStringBuilder.DataSource = Settings.Default.LRCatalogFile;
                connectionStringBuilder.PageSize = 4096;
                connectionStringBuilder.ReadOnly = true;
                connectionStringBuilder.CacheSize = 2000000;
                // With FailIfMissing, a wrong catalogue path fails at Open instead of creating an
                // empty database.
                connectionStringBuilder.FailIfMissing = true;
                connectionStringBuilder.DefaultTimeout = 5;  // seconds

                // The using blocks assign the static fields, so processCollection, called below,
                // runs its own queries on this same sql_cmd.
                using ( sql_con = new SQLiteConnection( connectionStringBuilder.ToString() ) )
                {
                    using ( sql_cmd = sql_con.CreateCommand() )
                    {
                        sql_con.Open();

                        // selectionType 1 shows one collection. Any other value shows all
                        // pictures, and value 2 adds the selected-pictures filter.
                        if ( Settings.Default.selectionType == 1 )
                        {
                            // process collection selected for display
                            Settings.Default.isRegularCollection = false;
                            this.isSmartCollection = false;
                            sql_cmd.CommandText = "select id_local, creationId, genealogy from AgLibraryCollection where id_local = @collectionId";
                            sql_cmd.Parameters.AddWithValue("@collectionId", Settings.Default.collectionsList);

                            SQLiteDataReader sql_reader = sql_cmd.ExecuteReader();
                            // For "/c" a deleted collection clears the saved choice and returns
                            // true with the list untouched. For "/s" the process exits. Any other
                            // mode returns true with the list untouched.
                            if (!sql_reader.HasRows)
                            {
                                switch (startMode)
                                {
                                    case "/s":
                                        // reportDeletedCollection ends the process, so the code
                                        // after this switch never runs for "/s".
                                        this.reportDeletedCollection();
                                        break;
                                    case "/c":
                                        Settings.Default.collectionsList = "";
                                        return true;
                                    default:
                                        return true;
                                }
                            }
                            // Only the first matching row is read.
                            sql_reader.Read();
                            String collectionId = sql_reader["id_local"].ToString();
                            String collectionType = sql_reader["creationId"].ToString();
                            String genealogy = sql_reader["genealogy"].ToString();
                            sql_reader.Close();
                            // Parameters are cleared because processCollection reuses sql_cmd and
                            // adds its own.
                            sql_cmd.Parameters.Clear();
                            // Besides returning the select text, processCollection sets
                            // isRegularCollection and isSmartCollection, which the tests below
                            // read, so it has to run first. For a group, isSmartCollection ends up
                            // true if any smart collection was met inside it.
                            sql_cmd.CommandText = processCollection(collectionId, collectionType, genealogy);

                            // append sort order suffix only when collection is not a regular collection
                            if (collectionType == "com.adobe.ag.library.smart_collection" || (collectionType == "com.adobe.ag.library.group" && this.isSmartCollection))
                            {
                                switch (Settings.Default.pictureDisplayOrder)
                                {
                                    case 1:
                                        sql_cmd.CommandText += " order by captureTime asc";
                                        break;
                                    case 2:
                                        sql_cmd.CommandText += " order by captureTime desc";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (collectionType == "com.adobe.ag.library.collection")
                            {
                                // A plain collection gets its stored position order whatever
                                // pictureDisplayOrder says, and its isRegularCollection flag also
                                // keeps it from being shuffled later.
                                sql_cmd.CommandText += " order by libim.positionInCollection";
                            }
                        }
                        else 
                        {
                            Settings.Default.isRegularCollection = false;
                            // display all or selected pictures - build SQL command 
                            allPicturesCommand allPictures = new allPicturesCommand();
                            // The all-pictures text is the base; with selectionType 2 the
                            // selected-pictures text is appended, then the optional ordering.
                            sql_cmd.CommandText = allPictures.getCommandText();
                            if (Settings.Default.selectionType == 2)
                            {
                                selectedPicturesCommand selectedPictures = new selectedPicturesCommand();
                                sql_cmd.CommandText += selectedPictures.getCommandText();
                            }

                            // Value 1 sorts by capture time ascending and 2 descending; 0 adds no
                            // order, and the rows are shuffled after loading.
                            switch (Settings.Default.pictureDisplayOrder)
                            {
                                case 1:
                                    sql_cmd.CommandText += " order by ai.captureTime asc";
                                    break;
                                case 2:
                                    sql_cmd.CommandText += " order by ai.captureTime desc";
                                    break;
                                default:
                                    break;
                            }
                        }

                        // The literal text "error" from the command builders is taken as failure.
                        if (sql_cmd.CommandText == "error")
                        {
                            log.Error("Unable to build SQL command to access catalogue");
                            return false;
                        }

                        // The set is emptied and catalogData put back in, so the set holds just
                        // the current table before it is loaded.
                        catalogSet.Tables.Clear();
                        catalogSet.Tables.Add(catalogData);
                        catalogSet.EnforceConstraints = false;
                        catalogData.Clear();
                        commandText = sql_cmd.CommandText;
                        catalogData.Load( sql_cmd.ExecuteReader() );
                        // Shuffling needs random order (0), at least one row, and a list that
                        // isn't a plain collection.
                        if (Settings.Default.pictureDisplayOrder == 0 && catalogData.Rows.Count != 0 && sql_cmd.CommandText != "error" && Settings.Default.isRegularCollection == false)
                        {
                            shuffleRows();
                        }

                        // Only "/s" and "/p" stamp databaseLastUsed, which the constructor
                        // compares with today when choosing the backup first.
                        if ( startMode == "/s" || startMode == "/p" )
                        {
                            Settings.Default.databaseLastUsed = DateTime.Now;
                            Settings.Default.Save();
                        }
                    }
                }
                return true;
            }
            catch (SQLiteException e)
            {
                // A Busy result is logged as info, not as an error, and marks the catalogue as
                // locked for isLocked and noBackup.
                if (e.ResultCode == SQLiteErrorCode.Busy)
                {
                    log.Info("Catalogue '" + Settings.Default.LRCatalogFile + "' is locked");
                    this.isDatabaseLocked = true;
                }
                else
                {
                    log.Error("Accessing catalogue '" + Settings.Default.LRCatalogFile + "'", e);
                    log.Error("SQL text was - " + commandText);
                }
                return false;
            }
            catch (Exception e)
            {
                log.Error("Non-SQL Exception when building picture list from database", e);
                throw;
            }
            finally
            {
                sql_cmd.Dispose();
                sql_con.Dispose();
            }
        }
        /// <summary>
        /// Replaces the list with the table and schema saved by storePictureData. Returns false on
        /// any failure; when useDatabaseAlways is set, that failure ends the process through
        /// noBackup.
        /// </summary>
        private bool buildFromBackup()
        {
            try
            {
                // The set is emptied first, so the table that ReadXml adds is index 0, the picture
                // list.
                catalogSet.Tables.Clear();
                catalogSet.ReadXml(this.backupFile);
                catalogData = catalogSet.Tables[0];
                if (Settings.Default.pictureDisplayOrder == 0 && Settings.Default.isRegularCollection == false)
                {
                    shuffleRows();
                }
                // Reading the backup also stamps today's date, so later starts on the same day
                // keep choosing the backup first.
                if ( Settings.Default.databaseLastUsed.Date != DateTime.Now.Date )
                {
                    Settings.Default.databaseLastUsed = DateTime.Now;
                    Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to access or shuffle backup file " + this.backupFile, e);
                if ( Settings.Default.useDatabaseAlways == true )
                {
                    this.noBackup();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// CopyToDataTable builds a new table, so afterwards catalogData is no longer the table
        /// inside catalogSet. CopyToDataTable throws when there are no rows; buildFromDatabase
        /// checks the row count before calling this.
        /// </summary>
        private void shuffleRows()
        {
            try
            {
                IEnumerable<DataRow> currentCollection = catalogData.Rows.OfType<DataRow>();
                IEnumerable<DataRow> shuffledCollection = currentCollection.Shuffle(new Random());
                catalogData = shuffledCollection.CopyToDataTable();
            }
            catch ( Exception e )
            {
                log.Error( "Exception whilst shuffling rows", e );
                throw;
            }

        }

        /// <summary>
        /// Chooses the message by isDatabaseLocked, then ends the process with exit code 0.
        /// </summary>
        private void noBackup()
        {
          log.Warn( "No backup is available" );
            if ( this.isDatabaseLocked )
            {
                MessageBox.Show("Catalogue '" + Settings.Default.LRCatalogFile + "' is locked and no backup is available. Please close Lightroom.", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                MessageBox.Show("Couldn't access the catalogue '" + Settings.Default.LRCatalogFile + "' and no backup is available. Please choose a different catalogue in the LRDisplay settings.", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// Ends the process after the message, so control never returns to the caller.
        /// </summary>
        private void reportDeletedCollection()
        {
            MessageBox.Show("The picture collection you selected for LRDisplay to show has been deleted in Lightroom. Please visit Settings to make an alternative selection.", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Environment.Exit(0);
        }

        /// <summary>
        /// Returns the select text for one collection. A plain collection uses its own command
        /// builder; a smart collection reads its stored criteria and converts them; a group
        /// recurses into the collections under it and joins their selects with union. An unknown
        /// type is logged and gives an empty string, which a group then leaves out.
        /// </summary>
        private string processCollection( string collectionId, string collectionType, string genealogy )
        {
            switch (collectionType)
            {
                case "com.adobe.ag.library.collection":
                    {
                        Settings.Default.isRegularCollection = true;
                        libraryCollectionCommand libraryCollection = new libraryCollectionCommand();
                        return libraryCollection.getCommandText(collectionId);
                    }
                case "com.adobe.ag.library.smart_collection":
                    {
                        Settings.Default.isRegularCollection = false;
                        this.isSmartCollection = true;
                        try
                        {
                            sql_cmd.CommandText = "select content from AgLibraryCollectionContent where collection = @collection and owningModule = 'ag.library.smart_collection'";
                            sql_cmd.Parameters.AddWithValue("@collection", collectionId);
                            // Reads the content column of the first matching row as the criteria
                            // text.
                            string smartCollectionCriteria = (string)sql_cmd.ExecuteScalar();
                            sql_cmd.Parameters.Clear();
                            smartCollectionCommand smartCollection = new smartCollectionCommand();
                            return smartCollection.getCommandText(smartCollectionCriteria);
                        }
                        catch (SQLiteException e)
                        {
                            log.Error("Fetching smart collection criteria from the catalogue", e);
                            throw;
                        }
                    }
                case "com.adobe.ag.library.group":
                    {
                        DataTable childCollectionContents = new DataTable();
                        childCollectionContents.Locale = CultureInfo.InvariantCulture;

                        try
                        {
                            // process combination of collections within library group
                            string groupCommandText = "";
                            // Matches collections whose genealogy begins with this group's and is
                            // exactly 8 characters longer; a 12-character genealogy matches only
                            // 20-character ones. The prefix goes in as a parameter, the length as
                            // number text.
                            sql_cmd.CommandText = "select creationID, id_local, genealogy from AgLibraryCollection where genealogy like @genealogy and length(genealogy) = " + (genealogy.Length + 8).ToString(CultureInfo.InvariantCulture);
                            sql_cmd.Parameters.AddWithValue("@genealogy", genealogy + "%");
                            childCollectionContents.Load(sql_cmd.ExecuteReader());
                            sql_cmd.Parameters.Clear();
                            foreach (DataRow myrow in childCollectionContents.Rows)
                            {
                                // Recursion flattens groups nested in groups into one chain of
                                // selects. Children that give empty text, such as unknown types or
                                // empty groups, are skipped.
                                string childCommandText = processCollection(myrow["id_local"].ToString(), myrow["creationID"].ToString(), myrow["genealogy"].ToString());
                                if (childCommandText.Length != 0)
                                {
                                    groupCommandText = groupCommandText + childCommandText + " union ";
                                }
                            }
                            if (groupCommandText.Length != 0)
                            {
                                // Drops the trailing " union ", which is 7 characters: "A union B
                                // union " becomes "A union B". An empty group returns "".
                                groupCommandText = groupCommandText.Substring(0, groupCommandText.Length - 7);
                            }
                            return groupCommandText;
                        }
                        catch (SQLiteException e)
                        {
                            log.Error("Couldn't access the catalogue while building list of collections for a library group", e);
                            throw;
                        }
                        catch (Exception e)
                        {
                            log.Error("Non-SQL Exception whilst processing a library group", e);
                            throw;
                        }
                    }
                default:
                    {
                        log.Error("Unknown collection type '" + collectionType + "' found.  It will be ignored");
                        return "";
                    }
            }
        }

        public Boolean isEmpty()
        {
            return (catalogData.Rows.Count == 0);
        }

        public Boolean isLocked() 
        {
            return ( this.isDatabaseLocked );
        }

        public int rowCount()
        {
            return (catalogData.Rows.Count);
        }

        /// <summary>
        /// Writes the current list and its schema as XML so buildFromBackup can read it back, and
        /// records whether that worked in StandbyCatalogAvailable; the setting is not saved here.
        /// </summary>
        public void storePictureData() 
        {
            try {
                catalogData.TableName = "backupPictureList";
                Directory.CreateDirectory(Path.GetDirectoryName(this.backupFile));
                catalogData.WriteXml(this.backupFile, XmlWriteMode.WriteSchema);
                Settings.Default.StandbyCatalogAvailable = true;
            }
            catch (Exception e)
            {
                log.Error("Couldn't save picture data to backup file '" + this.backupFile, e);
                Settings.Default.StandbyCatalogAvailable = false;
            }
        }
        /// <summary>
        /// Moves the shared row cursor and returns that row. With multiMonitor 1, only the primary
        /// screen moves it, so other screens get the row the primary last took, or row 0 before it
        /// has taken any; the primary wraps to 0 without reshuffling. Otherwise every call moves
        /// the cursor.
        /// </summary>
        public DataRow getPictureData(Screen currentScreen)
        {
            try
            {
                if (Settings.Default.multiMonitor == 1)
                {
                    if (currentScreen.Primary)
                    {
                        if ( catalogRow >= (catalogData.Rows.Count - 1)  )
                        {
                            catalogRow = 0;
                        }
                        else
                        {
                            catalogRow++;
                        }
                    } 
                    else 
                    {
                        if ( catalogRow == -1 ) 
                        {
                            catalogRow = 0;
                        }
                    }
                }
                else
                {
                    // With 5 rows the cursor runs from 0 to 4; the call after 4 reshuffles when
                    // order is random and returns row 0 of the new order.
                    if ( catalogRow >= (catalogData.Rows.Count - 1) )
                    {
                        if (Settings.Default.pictureDisplayOrder == 0 && Settings.Default.isRegularCollection == false )
                        {
                            shuffleRows();
                        }
                        catalogRow = 0;
                    }
                    else
                    {
                        catalogRow++;
                    }
                }
                return catalogData.Rows[catalogRow];
            }
            catch (Exception e)
            {
                log.Error("Exception while getting data for the next picture to display for screen" + currentScreen.ToString(), e);
                throw;
            }
        }
        /// <summary>
        /// Returns the next usable picture as a bitmap with its caption text, or null. The chosen
        /// preview's JPG is loaded, given an sRGB profile, turned by the row's orientation code and
        /// converted to a bitmap. ImageMagick errors give null, while other exceptions are
        /// rethrown.
        /// </summary>
        public Tuple<Image, String> getNextPicture( Screen currentScreen)
        {
            this.previewFileInfo = null;
            String fileQuality = null;
            // Skips pictures until one has a preview file of "final" or "standard" quality. If no
            // picture qualifies in one pass through the list, null is returned.
            int picturesTried = 0;
            do
            {
                pictureForDisplay = this.getPictureData(currentScreen);
                this.id_global = pictureForDisplay["id_global"].ToString();
                this.orientation = pictureForDisplay["Orientation"].ToString();

                try
                {
                    // Previews sit under LRDataFolder in a folder named by the first character of
                    // id_global and a subfolder named by its first four; an id starting "A1B2" is
                    // looked up in LRDataFolder\A\A1B2\.
                    this.previewFileInfo = this.getLargestFileinDirectory(Settings.Default.LRDataFolder + @"\" + this.id_global.Substring(0, 1) + @"\" + this.id_global.Substring(0, 4) + @"\", this.id_global);
                }
                catch (Exception e)
                {
                    log.Error("Exception whilst getting the largest file in directory " + Settings.Default.LRDataFolder + " id_global = " + this.id_global, e);
                    throw;
                }

                if (this.previewFileInfo != null)
                {
                    try
                    {
                        fileQuality = previewFile.getFileQuality(this.previewFileInfo.FullName);
                        if (fileQuality != "final" && fileQuality != "standard")
                        {
                            this.previewFileInfo = null;
                        }
                    }
                    catch (IOException e)
                    {
                        // An IO failure leaves previewFileInfo set, so that file is still used.
                        log.Error("IO Exception while getting file quality for '" + this.previewFileInfo.FullName + "'", e);
                    }
                    catch (Exception e)
                    {
                        log.Error("Non-IO exception while getting file quality for '" + this.previewFileInfo.FullName + "'", e);
                        throw;
                    }
                }
            }
            while (this.previewFileInfo == null && ++picturesTried < catalogData.Rows.Count);

            if (this.previewFileInfo != null)
            {
                MagickImage magickImage = null;
                try
                {
                    magickImage = new MagickImage(previewFile.GetJPG(this.previewFileInfo.FullName));
                    magickImage.SetProfile(ImageMagick.ColorProfiles.SRGB);
                    try
                    {
                        // The two-letter code chooses a rotation and/or a mirror, Flop mirroring
                        // left to right and Flip top to bottom. "AB", "AC" and any code not listed
                        // leave the image as it is.
                        switch (this.orientation)
                        {
                            case "AB":
                            case "AC":
                                {
                                    break;
                                }
                            case "AD":
                                {
                                    magickImage.Rotate(-90d);
                                    magickImage.Flop();
                                    break;
                                }
                            case "BA":
                                {
                                    magickImage.Flop();
                                    break;
                                }
                            case "BC":
                                {
                                    magickImage.Rotate(90d);
                                    break;
                                }
                            case "CB":
                                {
                                    magickImage.Rotate(90d);
                                    magickImage.Flop();
                                    break;
                                }
                            case "CD":
                                {
                                    magickImage.Rotate(180d);
                                    break;
                                }
                            case "DA":
                                {
                                    magickImage.Rotate(-90d);
                                    break;
                                }
                            case "DC":
                                {
                                    magickImage.Flip();
                                    break;
                                }
                        }
                        caption newCaption = new caption(pictureForDisplay);
                        // ToBitmap creates a separate bitmap, so the MagickImage can be disposed
                        // in finally after this return. The caption comes from the same row as the
                        // picture.
                        return new Tuple<Image, String>(magickImage.ToBitmap(ImageFormat.Jpeg), newCaption.captionString);
                    }
                    catch (MagickException)
                    {
                        // A failure while rotating or converting is logged without the exception
                        // and gives null.
                        log.Error("Couldn't rotate preview file '" + this.previewFileInfo.FullName + "'. It's orientation is " + this.orientation + ".");
                        return null;
                    }
                    finally
                    {
                        if (!(magickImage is null))
                        {
                            magickImage.Dispose();
                        }
                    }
                }
                catch (MagickException e)
                {
                    // A failure reading the JPG or setting the profile also gives null.
                    log.Error("Couldn't access preview file '" + this.previewFileInfo.FullName + "' - it will be ignored.", e);
                    return null;
                }
                catch (Exception e)
                {
                    log.Error("Non-Magick Exception whilst accessing JPG, adding colour profile or rotating image", e);
                    throw;
                }
                finally
                {
                    if (!(magickImage is null))
                    {
                        magickImage.Dispose();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the largest file in the folder whose name begins with fileStub, or null when
        /// none match, the folder is missing or the scan fails. On a tie the first file found is
        /// kept, because only a strictly larger one replaces it.
        /// </summary>
        private FileInfo getLargestFileinDirectory(String directoryName, String fileStub)
        {
            try
            {
                DirectoryInfo workingDirectoryInfo = new DirectoryInfo(directoryName);
                FileInfo[] fileInfoArray = workingDirectoryInfo.GetFiles(fileStub + "*.*");
                FileInfo largestFile = null;
                foreach (FileInfo fileInfo in fileInfoArray)
                {
                    if (largestFile == null)
                    {
                        largestFile = fileInfo;
                    }
                    else if (largestFile.Length < fileInfo.Length)
                    {
                        largestFile = fileInfo;
                    }
                }
                return largestFile;
            }
            catch ( DirectoryNotFoundException ) 
            {
                return null;
            }
            catch ( Exception e )
            {
                log.Error("Problem scanning directory '" + directoryName + "' for largest file. Directory will be ignored.", e);
                return null;
            }
        }
    }

    /// <summary>
    /// Declares a scalar SQL function getTitle taking one argument, whose text is passed to
    /// xmpMetadata.getTitle.
    /// </summary>
    [SQLiteFunction(Name = "getTitle", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class SQLiteGetTitle : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return xmpMetadata.getTitle(args[0].ToString());
        }
    }

    /// <summary>
    /// Builds a select over all images whose size in millions of pixels, rounded to one decimal,
    /// meets a megapixel criterion.
    /// </summary>
    internal class whereMegapixels
    {
        /// <summary>
        /// Only these operators are placed into the SQL text; any other is rejected with
        /// ArgumentException before the text is built. "in" is handled on its own.
        /// </summary>
        private static readonly string[] comparisonOperators = { "==", "!=", "=", "<>", "<", ">", "<=", ">=" };

        /// <summary>
        /// Parses the value as an invariant-culture number and writes it back in round-trip form,
        /// so only a number reaches the SQL text; "12.50" becomes "12.5", and non-numeric text
        /// throws FormatException.
        /// </summary>
        private static string numberText(object value)
        {
            double number = double.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
            return number.ToString("R", CultureInfo.InvariantCulture);
        }

        public string buildMegapixels(criterion workingCriterion)
        {
            string sqlText = "";

            if (workingCriterion.operation == "in")
            {
                // For "in", value and value2 are inclusive lower and upper bounds; with 10 and 20,
                // a 12.3 megapixel picture matches.
                sqlText = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where round((fileWidth * fileHeight) / 1000000, 1) >= " + numberText(workingCriterion.value) + " and round((fileWidth * fileHeight) / 1000000, 1) <= " + numberText(workingCriterion.value2);
            }
            else
            {
                string operation = Convert.ToString(workingCriterion.operation, CultureInfo.InvariantCulture);
                if (!comparisonOperators.Contains(operation))
                {
                    throw new ArgumentException("Unsupported megapixel operation '" + operation + "'");
                }
                sqlText = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai where round((fileWidth * fileHeight) / 1000000, 1) " + operation + " " + numberText(workingCriterion.value);
            }

            return sqlText;
        }
    }

    /// <summary>
    /// Builds a select over images joined to their lens name. The left joins keep images without a
    /// lens, whose ln.value is then null, and the operation chooses the WHERE clause.
    /// </summary>
    internal class whereLens
    {
        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal, for example
        /// "it's" becoming "it''s"; null stays null.
        /// </summary>
        private static string quoteSafe(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

        public string buildLens(criterion workingCriterion)
        {
            string sqlText = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai left join AgHarvestedExifMetadata ex on ai.id_local = ex.image left join AgInternedExifLens ln on ex.lensRef = ln.id_local where ";
            string lensValue = quoteSafe(workingCriterion.value);
            string[] words;
            int noOfWords = 0;
            switch (workingCriterion.operation)
            {
                case "==":
                    {
                        sqlText = sqlText + "ln.value is '" + lensValue + "'";
                        break;
                    }
                case "!=":
                    {
                        // "is not" also counts images with no lens as different, since a null
                        // value is not equal to the text.
                        sqlText = sqlText + "ln.value is not '" + lensValue + "'";
                        break;
                    }
                case "any":
                    {
                        sqlText = sqlText + "ln.value like '%" + lensValue + "%'";
                        break;
                    }
                case "all":
                    {
                        // Every space-separated word must appear somewhere in the name; "24 70"
                        // gives ln.value like '%24%' and ln.value like '%70%'. noOfWords counts
                        // down, so "and" goes between the words but not after the last.
                        words = lensValue.Split(' ');
                        noOfWords = words.Length;
                        foreach (string word in words)
                        {
                            sqlText = sqlText + "ln.value like '%" + word + "%' ";
                            if (noOfWords != 1)
                            {
                                sqlText = sqlText + "and ";
                                noOfWords -= 1;
                            }
                        }
                        break;
                    }
                case "words":
                    {
                        words = lensValue.Split(' ');
                        noOfWords = words.Length;
                        foreach (string word in words)
                        {
                            // Each word must stand as a whole word: between spaces, at the start,
                            // at the end, or as the entire name.
                            sqlText = sqlText + "(" + "ln.value like '% " + word + " %' or ln.value like '" + word + " %' or ln.value like '% " + word + "' or ln.value = '" + word + "')";
                            if (noOfWords != 1)
                            {
                                sqlText = sqlText + "and ";
                                noOfWords -= 1;
                            }
                        }
                        break;
                    }
                case "noneOf":
                    {
                        // Pictures with no lens match, and so do those missing all of the words.
                        // There are no brackets here; the ANDed terms bind before the OR.
                        sqlText = sqlText + "ln.value is null or ";
                        words = lensValue.Split(' ');
                        noOfWords = words.Length;
                        foreach (string word in words)
                        {
                            sqlText = sqlText + "not " + "(" + "ln.value like '%" + word + "%')";
                            if (noOfWords != 1)
                            {
                                sqlText = sqlText + "and ";
                                noOfWords -= 1;
                            }
                        }
                        break;
                    }
                case "beginsWith":
                    {
                        // The value must begin the name or follow a space, "&" or "(" inside it;
                        // "50" matches "EF 50mm".
                        sqlText = sqlText + "ln.value like '" + lensValue + "%' or ln.value like '% " + lensValue + "%' or ln.value like '%&" + lensValue + "%' or ln.value like '%(" + lensValue + "%'";
                        break;
                    }
                case "endsWith":
                    {
                        // The value must end the name or be followed by a space, "&" or ")" inside
                        // it.
                        sqlText = sqlText + "ln.value like '%" + lensValue + "' or ln.value like '%" + lensValue + " %' or ln.value like '%" + lensValue + "&%' or ln.value like '%" + lensValue + ")%'";
                        break;
                    }
            }

            return sqlText;
        }
    }
}
