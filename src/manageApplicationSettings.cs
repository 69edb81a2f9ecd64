/*
 * Decides whether the user settings can be used and fills them in on a first run or a version
 * change; every method reads and writes the shared Properties.Settings.Default.
 * checkSettingsAreCurrent first lets checkForUpgrade carry settings forward from a previous
 * version. Only if none had a version does initialiseSettings run: it locates a catalog from the
 * preferences file or the default My Pictures folder, reads that catalog read-only to seed empty
 * selection defaults with the most common values, then stamps the assembly version and saves.
 * startMode "/i" picks dialogs that let setup continue, while other modes show a message and end
 * the process.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data.Common;
using System.Management;
using RALVORIA.Security;


namespace LRDisplay
{
    public static class manageApplicationSettings
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region varification methods

        /// <summary>
        /// Returns true only when both the catalog file and the data folder settings are non-empty.
        /// Because &amp;&amp; stops at the first false operand, checkForUpgrade runs only when the
        /// stored DotNetVersion is empty, so a settings file that already has a version is neither
        /// upgraded nor reinitialised here.
        /// </summary>
        public static bool checkSettingsAreCurrent (bool showWarnings, String startMode)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.DotNetVersion) && checkForUpgrade() == false)
            {
                initialiseSettings (startMode);
            }
            // Checked after any initialisation so that paths just found count. When showWarnings
            // is true and startMode isn't "/i", showCatalogWarnings ends the process and false is
            // never returned.
            if (string.IsNullOrEmpty(Properties.Settings.Default.LRCatalogFile) || string.IsNullOrEmpty(Properties.Settings.Default.LRDataFolder))
            {
                if (showWarnings)
                {
                    showCatalogWarnings(startMode);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Order matters here. Catalog paths are found before the catalog is queried, and the
        /// version is saved before the picture list is built, so it is stored even if building the
        /// list throws something other than SQLiteException.
        /// </summary>
        private static void initialiseSettings(string startMode)
        {
            log.Info ("Initialising LRDisplay settings");            
            
            //Set the default LR files to the most current LR catalog
            if ( Properties.Settings.Default.LRCatalogFile.Length == 0 )
            {
                // Paths are searched only when no catalog is set, so a catalog the user already
                // chose is kept.
                getDefaultLightroomFiles();
            }

            //Determine the most popular string values from the catalog to be used as defaults for the selection criteria
            if (Properties.Settings.Default.LRCatalogFile.Length > 0)
            {
                // Names the query currently running so the Busy warning can say which default was
                // being looked up; it stays empty if opening the connection fails.
                String fieldDescription = "";
                SQLiteConnection connect = null;
                try
                {
                    SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
                    connectionString.DataSource = Properties.Settings.Default.LRCatalogFile;
                    connectionString.PageSize = 4096;
                    connectionString.ReadOnly = true;  //Force no inadvertent changes to catalogue
                    connectionString.CacheSize = 2000000; // Use about 8 GB memory
                    // With this set, Open throws when the catalog file doesn't exist instead of
                    // creating an empty database. That error is not Busy, so it is caught below
                    // without a warning.
                    connectionString.FailIfMissing = true;
                    connectionString.DefaultTimeout = 5;

                    // The connection is not in a using block. If a query throws, the finally
                    // below closes it.
                    connect = new SQLiteConnection(connectionString.ToString());
                    connect.Open();
                    using (SQLiteCommand command = connect.CreateCommand())
                    {
                        // Each default is queried only when its setting is empty, so carried-over
                        // or user-chosen values are not overwritten. One command object is reused
                        // with new CommandText for each query.
                        if ( Properties.Settings.Default.selectCameraValue == "" )
                        {
                            // Groups the harvested EXIF rows by camera model, orders the groups by
                            // row count descending and keeps the first, giving the most used
                            // camera name. The lens, city, country and location queries follow the
                            // same pattern, and the query leaves the choice among tied counts
                            // open.
                            command.CommandText = "select cm.value from AgHarvestedExifMetadata ex join AgInternedExifCameraModel cm on ex.cameraModelRef = cm.id_local group by ex.cameraModelRef order by count(cm.value) desc limit 1";
                            fieldDescription = "camera";
                            // ExecuteScalar returns the first column of the first row, or null
                            // when there are no matching rows, in which case the setting becomes
                            // null rather than empty.
                            Properties.Settings.Default.selectCameraValue = (String)command.ExecuteScalar();
                        }
                        if (Properties.Settings.Default.selectLensValue == "")
                        {
                            command.CommandText = "select le.value from AgHarvestedExifMetadata ex join AgInternedExifLens le on ex.lensRef = le.id_local group by ex.lensRef order by count(le.value) desc limit 1";
                            fieldDescription = "lens";
                            Properties.Settings.Default.selectLensValue = (String)command.ExecuteScalar();
                        }
                        if (Properties.Settings.Default.selectCityList == "")
                        {
                            command.CommandText = "select ct.value from AgHarvestedIptcMetadata ip join AgInternedIptcCity ct on ip.cityRef = ct.id_local group by ip.cityRef order by count(ct.value) desc limit 1";
                            fieldDescription = "city";
                            Properties.Settings.Default.selectCityList = (String)command.ExecuteScalar();
                        }
                        if (Properties.Settings.Default.selectCountryList == "")
                        {
                            command.CommandText = "select ct.value from AgHarvestedIptcMetadata ip join AgInternedIptcCountry ct on ip.countryRef = ct.id_local group by ip.countryRef order by count(ct.value) desc limit 1";
                            fieldDescription = "country";
                            Properties.Settings.Default.selectCountryList = (String)command.ExecuteScalar();
                        }
                        if (Properties.Settings.Default.selectLocationList == "")
                        {
                            command.CommandText = "select lo.value from AgHarvestedIptcMetadata ip join AgInternedIptcLocation lo on ip.locationRef = lo.id_local group by ip.locationRef order by count(lo.value) desc limit 1";
                            fieldDescription = "location";
                            Properties.Settings.Default.selectLocationList = (String)command.ExecuteScalar();
                        }
                    }
                    connect.Close();
                }
                catch (SQLiteException e)
                {
                    // Only a Busy result, meaning another connection holds a lock on the catalog,
                    // is reported. Any other SQLite error is caught without logging, and the
                    // defaults not yet queried stay empty.
                    if (e.ResultCode == SQLiteErrorCode.Busy)
                    {
                        log.Warn("Catalogue " + Properties.Settings.Default.LRCatalogFile + " locked while determining the most popular " + fieldDescription);
                        // During install ("/i") a locked catalog stops setup with a message. In
                        // other modes initialisation carries on with the defaults found so far.
                        if (startMode == "/i")
                        {
                            MessageBox.Show("Your catalogue '" + Properties.Settings.Default.LRCatalogFile + "' is locked, probably because Lightroom  is running. Close Lightroom and then re-install LRDisplay", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            Environment.Exit(0);
                        }
                    }
                }
                finally
                {
                    if (connect != null)
                    {
                        connect.Dispose();
                    }
                }
            }
            
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            Version assemblyVersion = executingAssembly.GetName().Version;
            // DotNetVersion is the marker checkSettingsAreCurrent tests; once it is saved, later
            // starts skip initialisation.
            Properties.Settings.Default.DotNetVersion = assemblyVersion.ToString();
            Properties.Settings.Default.Save();
            //Make sure the pictureList has been created
            try
            {
                // StandbyCatalogAvailable becomes true only if the list is neither empty nor
                // locked and storePictureData is reached. A SQLiteException from construction or
                // storing sets it false and does not propagate.
                pictureList pictures = new pictureList("/i");
                if (pictures.isEmpty() || pictures.isLocked())
                {
                    log.Error("Couldn't generate backup picture list while initialising Application settings.  Catalogue was empty or locked.");
                    Properties.Settings.Default.StandbyCatalogAvailable = false;
                }
                else
                {
                    Properties.Settings.Default.StandbyCatalogAvailable = true;
                    pictures.storePictureData();
                }
            }
            catch (SQLiteException)
            {
                log.Error("Couldn't generate backup picture list while initialising Application settings");
                Properties.Settings.Default.StandbyCatalogAvailable = false;
            }
            // Saved a second time to persist StandbyCatalogAvailable. settingsHaveChanged is
            // cleared after this Save, so the cleared value is stored only by a later Save.
            Properties.Settings.Default.Save();
            Properties.Settings.Default.settingsHaveChanged = false;
            log.Info("Initialised application settings - Version " + assemblyVersion.ToString());
            logSystemInfo.logSystemInformation();
            logSettings.logUserSettings();
        }
        /// <summary>
        /// Prefers the Lightroom 5 preferences file in the roaming AppData
        /// Adobe\Lightroom\Preferences folder, then the Lightroom 4 one. If the version 5 file
        /// exists but yields no catalog, the version 4 file is not tried; the default-folder search
        /// runs instead.
        /// </summary>
        private static void getDefaultLightroomFiles()
        {
            String PreferencesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Adobe\Lightroom\Preferences\";
            if (File.Exists(PreferencesFolderPath + "Lightroom 5 Preferences.agprefs"))
            {
                if (extractFilenameFromPreferences(PreferencesFolderPath + "Lightroom 5 Preferences.agprefs") == false)
                {
                    getLightroomFilesFromAssumedFolder();
                }
            }
            else if (File.Exists(PreferencesFolderPath + "Lightroom 4 Preferences.agprefs"))
            {
                if (extractFilenameFromPreferences(PreferencesFolderPath + "Lightroom 4 Preferences.agprefs") == false)
                {
                    getLightroomFilesFromAssumedFolder();
                }
            }
            else
            {
                getLightroomFilesFromAssumedFolder();
            }
        }
        /// <summary>
        /// Looks in My Pictures\Lightroom for a Lightroom 5 catalog, then a Lightroom 4 one. The
        /// data folder is the matching "Catalog Previews.lrdata" directory, or empty when that is
        /// absent, which later makes checkSettingsAreCurrent return false.
        /// </summary>
        private static void getLightroomFilesFromAssumedFolder()
        {
            String MyPicturesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + @"\Lightroom\";

            log.Info("Couldn't find current catalogue details from Lightroom preferences file so trying to get catalogue from standard folder");
            
            if (File.Exists(MyPicturesFolderPath + "Lightroom 5 Catalog.lrcat"))
            {
                Properties.Settings.Default.LRCatalogFile = MyPicturesFolderPath + "Lightroom 5 Catalog.lrcat";
                log.Info("Catalogue found in standard folder - '" + Properties.Settings.Default.LRCatalogFile + "'");
                if (Directory.Exists(MyPicturesFolderPath + "Lightroom 5 Catalog Previews.lrdata"))
                {
                    Properties.Settings.Default.LRDataFolder = MyPicturesFolderPath + "Lightroom 5 Catalog Previews.lrdata";
                    log.Info("Previews folder found in standard location - '" + Properties.Settings.Default.LRDataFolder + "'");
                }
                else
                {
                    Properties.Settings.Default.LRDataFolder = "";
                    log.Warn("Couldn't find Previews folder in standard Lightroom 5 location");
                }
            }
            else if (File.Exists(MyPicturesFolderPath + "Lightroom 4 Catalog.lrcat"))
            {
                Properties.Settings.Default.LRCatalogFile = MyPicturesFolderPath + "Lightroom 4 Catalog.lrcat";
                log.Info("Catalogue found in standard folder - '" + Properties.Settings.Default.LRCatalogFile + "'");
                if (Directory.Exists(MyPicturesFolderPath + "Lightroom 4 Catalog Previews.lrdata"))
                {
                    Properties.Settings.Default.LRDataFolder = MyPicturesFolderPath + "Lightroom 4 Catalog Previews.lrdata";
                    log.Info("Previews folder found in standard location - '" + Properties.Settings.Default.LRDataFolder + "'");
                }
                else
                {
                    Properties.Settings.Default.LRDataFolder = "";
                    log.Warn("Couldn't find Previews folder in standard Lightroom 4 location");
                }
            }
            else
            {
                // With neither catalog present the catalog path is emptied, but the data folder
                // setting is left as it was.
                Properties.Settings.Default.LRCatalogFile = "";
            }
        }

        /// <summary>
        /// Returns true once a catalog path is read, even when its previews folder is missing. It
        /// returns false for a malformed entry, no entry or an IOException, which sends the caller
        /// to the default folder; other exceptions propagate.
        /// </summary>
        private static bool extractFilenameFromPreferences(String filename)
        {
            //open the preferences file and extract the catalog used by Lightroom
            try
            {
                fileScanner extractFile = new fileScanner(filename);
                if (extractFile.findNextString("libraryToLoad20 = "))
                {
                    // 18 is the length of "libraryToLoad20 = ", the text just searched for.
                    if (extractFile.movePositionForward(18))
                    {
                        Properties.Settings.Default.LRCatalogFile = extractFile.readDelimited();
                        // A null from readDelimited counts as a malformed entry. The null is
                        // already stored in the catalog setting at that point, and the caller's
                        // fallback search then overwrites it.
                        if ( Properties.Settings.Default.LRCatalogFile == null )
                        {
                            log.Warn("A catalogue name was found in the preferences file but doesn't seem to be properly formatted");
                            return (false);
                        }
                        else
                        {
                            // Collapses doubled backslashes, e.g. C:\\Photos\\My.lrcat becomes
                            // C:\Photos\My.lrcat.
                            Properties.Settings.Default.LRCatalogFile = Properties.Settings.Default.LRCatalogFile.Replace(@"\\", @"\");
                            log.Info("Catalogue set from preferences file - '" + Properties.Settings.Default.LRCatalogFile + "'");

                            //if the previews folder exists
                            String fName = Properties.Settings.Default.LRCatalogFile.Replace(".lrcat", " Previews.lrdata");
                            // The previews folder is inferred by swapping ".lrcat" for "
                            // Previews.lrdata", so C:\Photos\My.lrcat gives C:\Photos\My
                            // Previews.lrdata.
                            if (Directory.Exists(fName))
                            {
                                Properties.Settings.Default.LRDataFolder = fName;
                                log.Info("Previews folder inferred from preferences file - '" + Properties.Settings.Default.LRDataFolder + "'");
                            }
                            else
                            {
                                Properties.Settings.Default.LRDataFolder = "";
                                log.Warn("Couldn't infer previews folder from preferences file - '" + fName + "' doesn't exist");
                            }
                            // The previews folder setting is emptied when that directory is
                            // missing, but true is still returned.
                            return (true);
                        }
                            
                    }
                    else
                    {
                        log.Warn("A catalogue name was found in the preferences file but doesn't seem to be properly formatted");
                        return (false);
                    }
                }
                else
                {
                    log.Info("Couldn't find a catalogue name in the preferences file");
                    return (false);
                }
            }
            catch (IOException )
            {
                log.Warn("Unable to access the Lightroom preferences file '" + filename + "'.  Will try to find Catalogue in default folder instead");
                return (false);
            }
        }

        #region upgrade Application settings
        /// <summary>
        /// Called only when the current settings have no DotNetVersion. Upgrade copies values from
        /// a previous version's settings. If that brings in a non-empty version that differs from
        /// the running assembly, the settings get the new version and a rebuilt picture list, and
        /// true is returned; otherwise false sends the caller to initialiseSettings.
        /// </summary>
        private static bool checkForUpgrade()
        {

            //Get version settings from executing assembly
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            Version assemblyVersion = executingAssembly.GetName().Version;

            bool upgraded;
            //Try to upgrade user settings
            Properties.Settings.Default.Upgrade();  


            //check if an upgrade was done (i.e. check to see if the version of the upgraded settings == the current assembly version and that it has changed)
            if ((assemblyVersion.ToString() != Properties.Settings.Default.DotNetVersion) && (!string.IsNullOrEmpty(Properties.Settings.Default.DotNetVersion)))
            {
                //Set the defaults that don't already exist
                if (Properties.Settings.Default.DotNetVersion[0].ToString() == "0")
                {
                    
                    Crypto cryptObj = new Crypto();
                    Properties.Settings.Default.balloonFiller = (cryptObj.Encrypt("10&" + DateTime.Now.ToString()));
                    Properties.Settings.Default.Resolution = 0;
                }
                // Saved before the picture list is built, as in initialiseSettings. Unlike there,
                // the StandbyCatalogAvailable value set below is not saved again in this method.
                Properties.Settings.Default.DotNetVersion = assemblyVersion.ToString();
                Properties.Settings.Default.Save();
                Properties.Settings.Default.settingsHaveChanged = false;
                //Make sure the pictureList has been created
                try
                {
                    pictureList pictures = new pictureList("/i");
                    if (pictures.isEmpty() || pictures.isLocked())
                    {
                        log.Error("Couldn't generate backup picture list while initialising Application settings.  Catalogue was empty or locked.");
                        Properties.Settings.Default.StandbyCatalogAvailable = false;
                    }
                    else
                    {
                        Properties.Settings.Default.StandbyCatalogAvailable = true;
                        pictures.storePictureData();
                    }
                }
                catch (SQLiteException)
                {
                    log.Error("Couldn't generate backup picture list while initialising Application settings");
                    Properties.Settings.Default.StandbyCatalogAvailable = false;
                }

                upgraded = true;
                log.Info("Upgraded application settings to " + assemblyVersion.ToString());
                logSystemInfo.logSystemInformation();
                logSettings.logUserSettings();
            }
            else
            {
                upgraded = false;
            }
            return (upgraded);
        }
        #endregion


        #endregion
        /// <summary>
        /// In install mode ("/i") it only warns and logs, so setup can continue. In any other mode
        /// it shows the message and ends the process with exit code 0, so control never returns to
        /// the caller.
        /// </summary>
        private static void showCatalogWarnings(string startMode)
        {
            
            if (startMode == "/i")
            {
                MessageBox.Show("LRDisplay was unable to find a Lightroom catalogue file to use.  Please go to Settings where you can specify a catalogue to use. LRDisplay won't work properly until this is done.", "LRDisplay", MessageBoxButtons.OK);
                log.Warn("Couldn't infer a Lightroom catalogue to use during initial setup");
            }
            else
            {
                MessageBox.Show("You need to provide a lightroom catalogue file location so that information about your pictures can be accessed. Go to LRDisplay Settings in the Windows Screen Saver Panel", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Environment.Exit(0);
            }
            return;
        }

        /// <summary>
        /// Has an event-handler signature. Application.Run shows SettingsForm with a new
        /// trialManager and blocks the calling thread until that form closes.
        /// </summary>
        private static void messageBalloon_Click(System.Object sender, EventArgs e)
        {
            trialManager trialManagerObj = new trialManager();
            Application.Run(new SettingsForm(trialManagerObj));

        }
    }


}
