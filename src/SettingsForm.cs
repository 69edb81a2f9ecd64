/*
 * Edits the user settings in a tabbed dialog. The constructor reads the catalogue's collections
 * and stored values into the lists, copies Settings.Default into the controls, and only then hooks
 * change events, so the loading itself marks nothing as changed. Any later edit sets
 * settingsHaveChanged in Settings.Default. OK copies the controls back into Settings.Default and,
 * if that flag is set, builds and stores a picture list before saving. Cancel reloads the saved
 * values, which discards whatever the dialog wrote into memory.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using LRDisplay.Properties;
using log4net;

namespace LRDisplay
{
    /// <summary>
    ///     The settings dialog that /c and a start without arguments open. It edits every user
    ///     setting the other modes read, stores the picture list chosen as the backup list, and
    ///     registers the program.
    /// </summary>
    public class SettingsForm : Form
    {
        #region Constructors

        /// <summary>
        /// trial supplies the registration state shown on the last page and checks any key entered
        /// there.
        /// </summary>
        public SettingsForm(trialManager trial)
        {
            try
            {
                this.trial = trial;
                InitializeComponent();
                // The path must be in the text box before loadCatalogueLists, which reads it from
                // there, and the lists must be filled before loadSettings, which picks the stored
                // collection out of them.
                catalogueTextBox.Text = Settings.Default.LRCatalogFile;
                loadCatalogueLists();
                loadSettings();
                showRegistration();
                // Hooking runs last, because each assignment in loadSettings would otherwise fire
                // a handler and set settingsHaveChanged.
                hookChangeEvents(this);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred when constructing the settings form", e);
                // The rethrow keeps the original stack trace after logging, so a failure still
                // stops construction.
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Fills the collection list and the filter drop-downs with the catalogue's own values.
        ///     A catalogue that can't be read leaves them empty.
        /// </summary>
        private void loadCatalogueLists()
        {
            // The lists are cleared first because this also runs after browsing to a new
            // catalogue, and refilling would otherwise add duplicates.
            collectionsComboBox.Items.Clear();
            foreach (ComboBox valueList in new[] { cameraComboBox, lensComboBox, cityComboBox, countryComboBox, locationComboBox })
            {
                valueList.Items.Clear();
            }
            // With no catalogue path, no connection is tried and every list stays empty.
            if (catalogueTextBox.Text.Length == 0)
            {
                return;
            }
            try
            {
                SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
                connectionString.DataSource = catalogueTextBox.Text;
                // The catalogue is opened read-only. FailIfMissing makes a missing file raise an
                // SQLiteException instead of creating a new empty database, and the timeout is 5
                // seconds.
                connectionString.ReadOnly = true;
                connectionString.FailIfMissing = true;
                connectionString.DefaultTimeout = 5;
                using (SQLiteConnection connect = new SQLiteConnection(connectionString.ToString()))
                {
                    connect.Open();
                    using (SQLiteCommand command = connect.CreateCommand())
                    {
                        command.CommandText = "select id_local, name from AgLibraryCollection where name is not null order by name";
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Each entry keeps id_local as text, which loadSettings compares
                                // with the stored collectionsList.
                                collectionsComboBox.Items.Add(new collectionItem(reader["id_local"].ToString(), reader["name"].ToString()));
                            }
                        }
                        // One command object is reused for each query. The collection reader has
                        // been disposed by this point, so the connection is free for the next
                        // reader.
                        readValues(command, "AgInternedExifCameraModel", cameraComboBox);
                        readValues(command, "AgInternedExifLens", lensComboBox);
                        readValues(command, "AgInternedIptcCity", cityComboBox);
                        readValues(command, "AgInternedIptcCountry", countryComboBox);
                        readValues(command, "AgInternedIptcLocation", locationComboBox);
                    }
                }
            }
            catch (SQLiteException e)
            {
                // Only SQLiteException is caught. Lists filled before the failure keep their
                // entries, and any other exception type propagates to the constructor.
                log.Warn("Couldn't read collections and values from catalogue '" + catalogueTextBox.Text + "'", e);
            }
        }

        /// <summary>
        /// Fills valueList with the distinct non-null values of one table, sorted. The callers pass
        /// only the five fixed table names shown above.
        /// </summary>
        private static void readValues(SQLiteCommand command, string table, ComboBox valueList)
        {
            command.CommandText = "select distinct value from " + table + " where value is not null order by value";
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    valueList.Items.Add(reader["value"].ToString());
                }
            }
        }

        /// <summary>
        /// Copies every stored setting into its control. NumericUpDown.Value rejects values outside
        /// its Minimum and Maximum, so stored numbers must lie within the ranges set in
        /// InitializeComponent.
        /// </summary>
        private void loadSettings()
        {
            Settings settings = Settings.Default;
            catalogueTextBox.Text = settings.LRCatalogFile;
            dataFolderTextBox.Text = settings.LRDataFolder;
            // ChangeInterval is held in milliseconds. Integer division gives seconds, and the
            // result is clamped to 1..3600. For example, 2500 gives 2, 500 gives 0 and is raised
            // to 1, and 7200000 gives 7200 and is lowered to 3600.
            intervalUpDown.Value = Math.Max(intervalUpDown.Minimum, Math.Min(intervalUpDown.Maximum, settings.ChangeInterval / 1000));
            displayOrderComboBox.SelectedIndex = settings.pictureDisplayOrder;
            multiMonitorComboBox.SelectedIndex = settings.multiMonitor;
            useDatabaseAlwaysCheckBox.Checked = settings.useDatabaseAlways;

            selectionTypeComboBox.SelectedIndex = settings.selectionType;
            // If no collection's id matches, for example because the catalogue couldn't be read,
            // the list is left with no selection.
            foreach (collectionItem collection in collectionsComboBox.Items)
            {
                if (collection.id == settings.collectionsList)
                {
                    collectionsComboBox.SelectedItem = collection;
                }
            }
            selectRatingCheckBox.Checked = settings.selectRating;
            ratingOperatorComboBox.Text = settings.selectRatingOperator;
            ratingValueComboBox.Text = settings.selectRatingValue;
            selectShutterSpeedCheckBox.Checked = settings.selectShutterSpeed;
            shutterSpeedMinComboBox.Text = settings.selectShutterSpeedMin;
            shutterSpeedMaxComboBox.Text = settings.selectShutterSpeedMax;
            selectFocalLengthCheckBox.Checked = settings.selectFocalLength;
            focalLengthMinUpDown.Value = settings.selectFocalLengthMin;
            focalLengthMaxUpDown.Value = settings.selectFocalLengthMax;
            selectISOCheckBox.Checked = settings.selectISO;
            isoUpDown.Value = settings.selectISONumber;
            selectApertureCheckBox.Checked = settings.selectAperture;
            apertureComboBox.Text = settings.selectApertureList;
            selectFlashCheckBox.Checked = settings.selectFlash;
            // Any nonzero stored value is shown as "Flash fired" (index 1), and only 0 shows as
            // "Flash not fired".
            flashComboBox.SelectedIndex = settings.selectFlashFired == 0 ? 0 : 1;
            selectCameraCheckBox.Checked = settings.selectCamera;
            cameraComboBox.Text = settings.selectCameraValue;
            selectLensCheckBox.Checked = settings.selectLens;
            lensComboBox.Text = settings.selectLensValue;
            selectCityCheckBox.Checked = settings.selectCity;
            cityComboBox.Text = settings.selectCityList;
            selectCountryCheckBox.Checked = settings.selectCountry;
            countryComboBox.Text = settings.selectCountryList;
            selectLocationCheckBox.Checked = settings.selectLocation;
            locationComboBox.Text = settings.selectLocationList;

            showCaptionCheckBox.Checked = settings.showCaption;
            // true maps to index 1, "Top", and false to "Bottom".
            captionPositionComboBox.SelectedIndex = settings.captionPosition ? 1 : 0;
            showCaptionFont(settings.captionFont);
            captionFontColourButton.BackColor = settings.captionFontColour;
            captionFontOpacityUpDown.Value = settings.captionFontOpacity;
            showCaptionBackgroundCheckBox.Checked = settings.showCaptionBackground;
            captionBackgroundColourButton.BackColor = settings.captionBackgroundColour;
            captionBackgroundOpacityUpDown.Value = settings.captionBackgroundOpacity;
            // Every caption checkbox's Tag is "display" plus the item name, for example
            // "displayCity", and it is used as the setting's name through the indexer. Each such
            // setting must therefore exist and hold a bool.
            foreach (CheckBox captionItem in captionItemsPanel.Controls)
            {
                captionItem.Checked = (bool)settings[(string)captionItem.Tag];
            }
        }

        /// <summary>
        /// Mirrors loadSettings, writing into Settings.Default in memory only. Nothing reaches disk
        /// until Save in okButton_Click.
        /// </summary>
        private void saveSettings()
        {
            Settings settings = Settings.Default;
            settings.LRCatalogFile = catalogueTextBox.Text;
            settings.LRDataFolder = dataFolderTextBox.Text;
            // Seconds go back to milliseconds, so 30 is stored as 30000.
            settings.ChangeInterval = (int)intervalUpDown.Value * 1000;
            settings.pictureDisplayOrder = displayOrderComboBox.SelectedIndex;
            settings.multiMonitor = multiMonitorComboBox.SelectedIndex;
            settings.useDatabaseAlways = useDatabaseAlwaysCheckBox.Checked;

            settings.selectionType = selectionTypeComboBox.SelectedIndex;
            // With nothing selected, the previously stored collection id is kept rather than
            // cleared.
            if (collectionsComboBox.SelectedItem != null)
            {
                settings.collectionsList = ((collectionItem)collectionsComboBox.SelectedItem).id;
            }
            settings.selectRating = selectRatingCheckBox.Checked;
            settings.selectRatingOperator = ratingOperatorComboBox.Text;
            settings.selectRatingValue = ratingValueComboBox.Text;
            settings.selectShutterSpeed = selectShutterSpeedCheckBox.Checked;
            settings.selectShutterSpeedMin = shutterSpeedMinComboBox.Text;
            settings.selectShutterSpeedMax = shutterSpeedMaxComboBox.Text;
            settings.selectFocalLength = selectFocalLengthCheckBox.Checked;
            settings.selectFocalLengthMin = (int)focalLengthMinUpDown.Value;
            settings.selectFocalLengthMax = (int)focalLengthMaxUpDown.Value;
            settings.selectISO = selectISOCheckBox.Checked;
            settings.selectISONumber = (int)isoUpDown.Value;
            settings.selectAperture = selectApertureCheckBox.Checked;
            settings.selectApertureList = apertureComboBox.Text;
            settings.selectFlash = selectFlashCheckBox.Checked;
            settings.selectFlashFired = flashComboBox.SelectedIndex;
            settings.selectCamera = selectCameraCheckBox.Checked;
            settings.selectCameraValue = cameraComboBox.Text;
            settings.selectLens = selectLensCheckBox.Checked;
            settings.selectLensValue = lensComboBox.Text;
            settings.selectCity = selectCityCheckBox.Checked;
            settings.selectCityList = cityComboBox.Text;
            settings.selectCountry = selectCountryCheckBox.Checked;
            settings.selectCountryList = countryComboBox.Text;
            settings.selectLocation = selectLocationCheckBox.Checked;
            settings.selectLocationList = locationComboBox.Text;

            settings.showCaption = showCaptionCheckBox.Checked;
            // Index 1, "Top", is stored as true, matching the mapping in loadSettings.
            settings.captionPosition = captionPositionComboBox.SelectedIndex == 1;
            // The chosen font is read back from the button, where showCaptionFont put it.
            settings.captionFont = captionFontButton.Font;
            settings.captionFontColour = captionFontColourButton.BackColor;
            settings.captionFontOpacity = (int)captionFontOpacityUpDown.Value;
            settings.showCaptionBackground = showCaptionBackgroundCheckBox.Checked;
            settings.captionBackgroundColour = captionBackgroundColourButton.BackColor;
            settings.captionBackgroundOpacity = (int)captionBackgroundOpacityUpDown.Value;
            foreach (CheckBox captionItem in captionItemsPanel.Controls)
            {
                settings[(string)captionItem.Tag] = captionItem.Checked;
            }
        }

        private void showRegistration()
        {
            // Any status other than Registered and Expired is treated as a running trial and shows
            // the days left.
            switch (trial.Registration)
            {
                case registrationStatus.Registered:
                    registrationStatusLabel.Text = "Registered to " + Settings.Default.regName;
                    break;
                case registrationStatus.Expired:
                    registrationStatusLabel.Text = "Your trial has expired";
                    break;
                default:
                    registrationStatusLabel.Text = "Trial - " + trial.TrialDaysLeft + " days left";
                    break;
            }
        }

        /// <summary>
        ///     Any change a user makes to a control marks the settings as changed, so OK builds and
        ///     stores a new picture list.
        /// </summary>
        private void hookChangeEvents(Control parent)
        {
            // Recursion at the end of the loop reaches controls nested in the tab control, its
            // pages and the caption-items panel.
            foreach (Control control in parent.Controls)
            {
                if (control is CheckBox)
                    ((CheckBox)control).CheckedChanged += settingChanged;
                else if (control is ComboBox)
                {
                    ((ComboBox)control).SelectedIndexChanged += settingChanged;
                    // Combo boxes that allow typing change Text without changing SelectedIndex, so
                    // both events are hooked.
                    control.TextChanged += settingChanged;
                }
                else if (control is NumericUpDown)
                    ((NumericUpDown)control).ValueChanged += settingChanged;
                else if (control is TextBox && control.Parent != registrationPage)
                    control.TextChanged += settingChanged;
                else if (control is Button && control.Parent == captionsPage)
                    control.BackColorChanged += settingChanged;
                // Every control is descended into, whether or not it was hooked.
                hookChangeEvents(control);
            }
        }

        private void settingChanged(object sender, EventArgs e)
        {
            // The flag lives in Settings.Default, so okButton_Click sees it, and it stays set
            // until a picture list has been stored.
            Settings.Default.settingsHaveChanged = true;
        }

        private void catalogueBrowseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Lightroom catalogues (*.lrcat)|*.lrcat";
                dialog.FileName = catalogueTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    catalogueTextBox.Text = dialog.FileName;
                    // A new catalogue has different collections and values, so the lists are
                    // rebuilt. Clearing the collection list also drops its selection.
                    loadCatalogueLists();
                }
            }
        }

        private void dataFolderBrowseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = dataFolderTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    dataFolderTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void captionFontButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new FontDialog())
            {
                dialog.Font = captionFontButton.Font;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    showCaptionFont(dialog.Font);
                    // Setting the button's Font fires none of the hooked events, so the change is
                    // marked here by hand.
                    Settings.Default.settingsHaveChanged = true;
                }
            }
        }

        /// <summary>
        ///     The font button shows the caption font in that font, with its name and size.
        /// </summary>
        private void showCaptionFont(Font font)
        {
            captionFontButton.Font = font;
            // The invariant culture keeps a dot in the size on every locale, for example "Arial,
            // 10.5pt".
            captionFontButton.Text = font.Name + ", " + font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt";
        }

        /// <summary>
        /// Both colour buttons share this handler, and sender tells which one was clicked. The new
        /// BackColor fires BackColorChanged, which marks the settings as changed.
        /// </summary>
        private void colourButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new ColorDialog())
            {
                dialog.Color = ((Button)sender).BackColor;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ((Button)sender).BackColor = dialog.Color;
                }
            }
        }

        private void registerButton_Click(object sender, EventArgs e)
        {
            // The key is checked against name, purchase id and running number. On success the
            // status label is redrawn from trial and the stored regName.
            if (trial.registerProgram(keyTextBox.Text, nameTextBox.Text, purchaseIdTextBox.Text, runningNoTextBox.Text))
            {
                showRegistration();
            }
            else
            {
                registrationStatusLabel.Text = "Sorry, but that key is not valid for these details";
            }
        }

        /// <summary>
        ///     Saves the settings. When they changed, the picture list they choose is built from the
        ///     catalogue and stored as the backup list first; an empty list keeps the dialog open,
        ///     unsaved.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                // This runs first so Settings.Default holds the dialog's values when the picture
                // list is built from them.
                saveSettings();
                if (Settings.Default.settingsHaveChanged)
                {
                    pictureList pictures = new pictureList("/c");
                    if (pictures.isEmpty())
                    {
                        log.Info("Settings chose no pictures to show");
                        messageLabel.Text = "No pictures have been selected for display or the catalogue can't be read. Please change your selection.";
                        // Returning here skips Save and leaves the dialog open with the flag still
                        // set, so the next OK builds the list again. The values written into
                        // memory stay until Save or Reload.
                        return;
                    }
                    pictures.storePictureData();
                    // The flag is cleared before Save, so the saved settings record no pending
                    // change.
                    Settings.Default.settingsHaveChanged = false;
                    logSettings.logUserSettings();
                }
                // This runs even when nothing changed. The Settings saving handler writes each
                // setting that still holds its default as an explicit value.
                Settings.Default.Save();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred while saving the settings", ex);
                throw;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Reload restores the last saved values and throws away anything saveSettings wrote
            // during an OK that stopped on an empty list.
            Settings.Default.Reload();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Fields

        /// <summary>
        /// The logger is named after SettingsForm, the type declaring this field.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly trialManager trial;

        /// <summary>
        ///     One entry of the collection list: the collection's name shown, its id_local kept.
        /// </summary>
        private class collectionItem
        {
            /// <summary>
            /// The catalogue's id_local as text, compared as a string with
            /// settings.collectionsList.
            /// </summary>
            public readonly string id;
            private readonly string name;

            public collectionItem(string id, string name)
            {
                this.id = id;
                this.name = name;
            }

            /// <summary>
            /// The combo box shows each item through ToString, so only the name appears in the
            /// list.
            /// </summary>
            public override string ToString()
            {
                return name;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        ///     Builds the dialog: a page each for the catalogue and showing, the pictures, the
        ///     captions and the registration, with OK and Cancel below.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalPage = new System.Windows.Forms.TabPage("General");
            this.picturesPage = new System.Windows.Forms.TabPage("Pictures");
            this.captionsPage = new System.Windows.Forms.TabPage("Captions");
            this.registrationPage = new System.Windows.Forms.TabPage("Registration");
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.messageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // generalPage
            // 
            this.catalogueTextBox = addTextBox(generalPage, "catalogueTextBox", "Catalogue", 10);
            this.catalogueBrowseButton = addButton(generalPage, "catalogueBrowseButton", "Browse...", 420, 10, this.catalogueBrowseButton_Click);
            this.dataFolderTextBox = addTextBox(generalPage, "dataFolderTextBox", "Previews folder", 40);
            this.dataFolderBrowseButton = addButton(generalPage, "dataFolderBrowseButton", "Browse...", 420, 40, this.dataFolderBrowseButton_Click);
            this.intervalUpDown = addUpDown(generalPage, "intervalUpDown", "Seconds per picture", 150, 70, 1, 3600);
            this.displayOrderComboBox = addList(generalPage, "displayOrderComboBox", "Picture display order", 150, 100,
                new object[] { "Random", "Oldest to newest", "Newest to oldest" });
            this.multiMonitorComboBox = addList(generalPage, "multiMonitorComboBox", "Multi-screen handling", 150, 130,
                new object[] { "Toggle between screens", "Duplicate picture on all screens", "Only use the primary display" });
            this.useDatabaseAlwaysCheckBox = addCheckBox(generalPage, "useDatabaseAlwaysCheckBox", "Check catalogue every time (otherwise once a day)", 10, 160, 400);
            // 
            // picturesPage
            // 
            this.selectionTypeComboBox = addList(picturesPage, "selectionTypeComboBox", "Show", 150, 10,
                new object[] { "All pictures", "Pictures from a collection", "Selected pictures" });
            this.collectionsComboBox = addList(picturesPage, "collectionsComboBox", "Collection", 150, 40, new object[0]);
            this.selectRatingCheckBox = addCheckBox(picturesPage, "selectRatingCheckBox", "Rating", 10, 75, 130);
            this.ratingOperatorComboBox = addList(picturesPage, "ratingOperatorComboBox", null, 150, 75, new object[] { "=", ">=", "<=" });
            this.ratingValueComboBox = addList(picturesPage, "ratingValueComboBox", null, 250, 75, new object[] { "1", "2", "3", "4", "5", "unrated" });
            this.selectShutterSpeedCheckBox = addCheckBox(picturesPage, "selectShutterSpeedCheckBox", "Shutter speed", 10, 105, 130);
            this.shutterSpeedMinComboBox = addList(picturesPage, "shutterSpeedMinComboBox", null, 150, 105, shutterSpeeds);
            this.shutterSpeedMaxComboBox = addList(picturesPage, "shutterSpeedMaxComboBox", null, 250, 105, shutterSpeeds);
            this.selectFocalLengthCheckBox = addCheckBox(picturesPage, "selectFocalLengthCheckBox", "Focal length (mm)", 10, 135, 130);
            this.focalLengthMinUpDown = addUpDown(picturesPage, "focalLengthMinUpDown", null, 150, 135, 0, 5000);
            this.focalLengthMaxUpDown = addUpDown(picturesPage, "focalLengthMaxUpDown", null, 250, 135, 0, 5000);
            this.selectISOCheckBox = addCheckBox(picturesPage, "selectISOCheckBox", "ISO", 10, 165, 130);
            this.isoUpDown = addUpDown(picturesPage, "isoUpDown", null, 150, 165, 0, 409600);
            this.selectApertureCheckBox = addCheckBox(picturesPage, "selectApertureCheckBox", "Aperture", 10, 195, 130);
            this.apertureComboBox = addList(picturesPage, "apertureComboBox", null, 150, 195,
                new object[] { "f1.4", "f2", "f2.8", "f4", "f5.6", "f8", "f11", "f16", "f22" });
            this.selectFlashCheckBox = addCheckBox(picturesPage, "selectFlashCheckBox", "Flash", 10, 225, 130);
            this.flashComboBox = addList(picturesPage, "flashComboBox", null, 150, 225, new object[] { "Flash not fired", "Flash fired" });
            this.selectCameraCheckBox = addCheckBox(picturesPage, "selectCameraCheckBox", "Camera", 10, 255, 130);
            this.cameraComboBox = addList(picturesPage, "cameraComboBox", null, 150, 255, new object[0]);
            this.selectLensCheckBox = addCheckBox(picturesPage, "selectLensCheckBox", "Lens", 10, 285, 130);
            this.lensComboBox = addList(picturesPage, "lensComboBox", null, 150, 285, new object[0]);
            this.selectCityCheckBox = addCheckBox(picturesPage, "selectCityCheckBox", "City", 10, 315, 130);
            this.cityComboBox = addList(picturesPage, "cityComboBox", null, 150, 315, new object[0]);
            this.selectCountryCheckBox = addCheckBox(picturesPage, "selectCountryCheckBox", "Country", 10, 345, 130);
            this.countryComboBox = addList(picturesPage, "countryComboBox", null, 150, 345, new object[0]);
            this.selectLocationCheckBox = addCheckBox(picturesPage, "selectLocationCheckBox", "Location", 10, 375, 130);
            this.locationComboBox = addList(picturesPage, "locationComboBox", null, 150, 375, new object[0]);
            this.selectionTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.collectionsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.flashComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // captionsPage
            // 
            this.showCaptionCheckBox = addCheckBox(captionsPage, "showCaptionCheckBox", "Show captions", 10, 10, 130);
            this.captionPositionComboBox = addList(captionsPage, "captionPositionComboBox", null, 150, 10, new object[] { "Bottom", "Top" });
            this.captionFontButton = addButton(captionsPage, "captionFontButton", "Font", 150, 40, this.captionFontButton_Click);
            this.captionFontButton.Size = new System.Drawing.Size(190, 25);
            this.captionFontColourButton = addButton(captionsPage, "captionFontColourButton", "", 350, 40, this.colourButton_Click);
            this.captionFontOpacityUpDown = addUpDown(captionsPage, "captionFontOpacityUpDown", "Text opacity", 150, 70, 0, 255);
            this.showCaptionBackgroundCheckBox = addCheckBox(captionsPage, "showCaptionBackgroundCheckBox", "Show a background", 10, 100, 140);
            this.captionBackgroundColourButton = addButton(captionsPage, "captionBackgroundColourButton", "", 350, 100, this.colourButton_Click);
            this.captionBackgroundOpacityUpDown = addUpDown(captionsPage, "captionBackgroundOpacityUpDown", "Background opacity", 150, 130, 0, 255);
            this.captionItemsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.captionItemsPanel.Name = "captionItemsPanel";
            this.captionItemsPanel.Location = new System.Drawing.Point(10, 165);
            this.captionItemsPanel.Size = new System.Drawing.Size(480, 150);
            string[] captionItems = { "Title", "Caption", "Rating", "CaptureTime", "City", "Country", "Location", "Camera", "Lens", "FocalLength", "Aperture", "ShutterSpeed", "ISO", "Flash", "Filename" };
            foreach (string captionItem in captionItems)
            {
                var itemCheckBox = new System.Windows.Forms.CheckBox();
                itemCheckBox.Name = "display" + captionItem + "CheckBox";
                itemCheckBox.Tag = "display" + captionItem;
                itemCheckBox.Text = captionItem;
                itemCheckBox.Size = new System.Drawing.Size(150, 24);
                this.captionItemsPanel.Controls.Add(itemCheckBox);
            }
            this.captionsPage.Controls.Add(this.captionItemsPanel);
            // 
            // registrationPage
            // 
            this.registrationStatusLabel = new System.Windows.Forms.Label();
            this.registrationStatusLabel.Name = "registrationStatusLabel";
            this.registrationStatusLabel.Location = new System.Drawing.Point(10, 10);
            this.registrationStatusLabel.Size = new System.Drawing.Size(480, 24);
            this.registrationPage.Controls.Add(this.registrationStatusLabel);
            this.nameTextBox = addTextBox(registrationPage, "nameTextBox", "Name", 40);
            this.purchaseIdTextBox = addTextBox(registrationPage, "purchaseIdTextBox", "Purchase id", 70);
            this.runningNoTextBox = addTextBox(registrationPage, "runningNoTextBox", "Running number", 100);
            this.keyTextBox = addTextBox(registrationPage, "keyTextBox", "Key", 130);
            this.registerButton = addButton(registrationPage, "registerButton", "Register", 150, 160, this.registerButton_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.generalPage);
            this.tabControl.Controls.Add(this.picturesPage);
            this.tabControl.Controls.Add(this.captionsPage);
            this.tabControl.Controls.Add(this.registrationPage);
            this.tabControl.Location = new System.Drawing.Point(5, 5);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(510, 440);
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(5, 450);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(330, 40);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(350, 455);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(435, 455);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(520, 495);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LRDisplay Settings";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One array feeds both the minimum and the maximum list. The chosen entry is stored as its
        /// text.
        /// </summary>
        private static readonly object[] shutterSpeeds = { "1/4000", "1/2000", "1/1000", "1/500", "1/250", "1/125", "1/60", "1/30", "1/15", "1/8", "1/4", "1/2", "1", "2", "4", "8", "15", "30", "30+" };

        /// <summary>
        /// The label is shifted down 3 pixels to line up with the control to its right. Labels sit
        /// in a 140-pixel column, and the controls start at x = 150.
        /// </summary>
        private static System.Windows.Forms.Label addLabel(Control page, string text, int x, int y)
        {
            var label = new System.Windows.Forms.Label();
            label.Text = text;
            label.Location = new System.Drawing.Point(x, y + 3);
            label.Size = new System.Drawing.Size(140, 20);
            page.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Text boxes always sit at x = 150 with a width of 260, leaving room for a Browse button
        /// at x = 420.
        /// </summary>
        private static System.Windows.Forms.TextBox addTextBox(Control page, string name, string label, int y)
        {
            addLabel(page, label, 10, y);
            var textBox = new System.Windows.Forms.TextBox();
            textBox.Name = name;
            textBox.Location = new System.Drawing.Point(150, y);
            textBox.Size = new System.Drawing.Size(260, 20);
            page.Controls.Add(textBox);
            return textBox;
        }

        private static System.Windows.Forms.Button addButton(Control page, string name, string text, int x, int y, EventHandler click)
        {
            var button = new System.Windows.Forms.Button();
            button.Name = name;
            button.Text = text;
            button.Location = new System.Drawing.Point(x, y);
            button.Size = new System.Drawing.Size(75, 25);
            button.Click += click;
            page.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// A labelled list is 260 wide and an unlabelled one 90. An unlabelled list with no fixed
        /// items, filled later from the catalogue, is widened to 260, as the camera and lens lists
        /// are.
        /// </summary>
        private static System.Windows.Forms.ComboBox addList(Control page, string name, string label, int x, int y, object[] items)
        {
            if (label != null)
                addLabel(page, label, 10, y);
            var comboBox = new System.Windows.Forms.ComboBox();
            comboBox.Name = name;
            comboBox.Location = new System.Drawing.Point(x, y);
            comboBox.Size = new System.Drawing.Size(label != null ? 260 : 90, 21);
            // The three lists made DropDownList after creation in InitializeComponent accept only
            // their own items. Every other list also accepts typed text.
            if (label == null && items.Length == 0)
                comboBox.Size = new System.Drawing.Size(260, 21);
            comboBox.Items.AddRange(items);
            page.Controls.Add(comboBox);
            return comboBox;
        }

        /// <summary>
        /// Minimum and Maximum set here bound what loadSettings may assign. For example,
        /// intervalUpDown runs from 1 to 3600.
        /// </summary>
        private static System.Windows.Forms.NumericUpDown addUpDown(Control page, string name, string label, int x, int y, int minimum, int maximum)
        {
            if (label != null)
                addLabel(page, label, 10, y);
            var upDown = new System.Windows.Forms.NumericUpDown();
            upDown.Name = name;
            upDown.Location = new System.Drawing.Point(x, y);
            upDown.Size = new System.Drawing.Size(90, 20);
            upDown.Minimum = minimum;
            upDown.Maximum = maximum;
            page.Controls.Add(upDown);
            return upDown;
        }

        /// <summary>
        /// The width is passed in because the check box texts vary from one word to a full
        /// sentence.
        /// </summary>
        private static System.Windows.Forms.CheckBox addCheckBox(Control page, string name, string text, int x, int y, int width)
        {
            var checkBox = new System.Windows.Forms.CheckBox();
            checkBox.Name = name;
            checkBox.Text = text;
            checkBox.Location = new System.Drawing.Point(x, y);
            checkBox.Size = new System.Drawing.Size(width, 24);
            page.Controls.Add(checkBox);
            return checkBox;
        }

        #endregion //Windows Form Designer generated code

        /// <summary>
        /// All controls are created in InitializeComponent, before the constructor uses any of
        /// them.
        /// </summary>
        private TabControl tabControl;
        private TabPage generalPage, picturesPage, captionsPage, registrationPage;
        private Button okButton, cancelButton, catalogueBrowseButton, dataFolderBrowseButton, captionFontButton,
            captionFontColourButton, captionBackgroundColourButton, registerButton;
        private Label messageLabel, registrationStatusLabel;
        private TextBox catalogueTextBox, dataFolderTextBox, nameTextBox, purchaseIdTextBox, runningNoTextBox, keyTextBox;
        private NumericUpDown intervalUpDown, focalLengthMinUpDown, focalLengthMaxUpDown, isoUpDown,
            captionFontOpacityUpDown, captionBackgroundOpacityUpDown;
        private ComboBox displayOrderComboBox, multiMonitorComboBox, selectionTypeComboBox, collectionsComboBox,
            ratingOperatorComboBox, ratingValueComboBox, shutterSpeedMinComboBox, shutterSpeedMaxComboBox, apertureComboBox,
            flashComboBox, cameraComboBox, lensComboBox, cityComboBox, countryComboBox, locationComboBox, captionPositionComboBox;
        private CheckBox useDatabaseAlwaysCheckBox, selectRatingCheckBox, selectShutterSpeedCheckBox, selectFocalLengthCheckBox,
            selectISOCheckBox, selectApertureCheckBox, selectFlashCheckBox, selectCameraCheckBox, selectLensCheckBox,
            selectCityCheckBox, selectCountryCheckBox, selectLocationCheckBox, showCaptionCheckBox, showCaptionBackgroundCheckBox;
        private FlowLayoutPanel captionItemsPanel;
    }
}
