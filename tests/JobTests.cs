/*
 * Drives the program's own classes through each job against small catalogues that Catalogue
 * writes, checking what the forms show, which titles the static picture list holds, and what ends
 * up in the settings and on disk. Most tests begin with Catalogue.Standard, which rewrites
 * Settings.Default and clears the static list, and then change only the settings they need.
 * Settings.Default, the list's static fields and changeController's static timer are shared from
 * one test to the next, so the tests that set a 200 ms interval stop that timer again through
 * stopChanges. Private fields are read by reflection, so renaming one of them in the program makes
 * GetField give null and the test fails with a NullReferenceException.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LRDisplay.Properties;
using log4net;
using Xunit;

namespace LRDisplay.Tests
{
    /// <summary>
    /// One test a job, through the program's own classes as Program.Main joins them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Single looks only at the form's direct controls and throws unless there is exactly one
        /// PictureBox; a null result means no picture is shown yet.
        /// </summary>
        private static Image shownImage(ScreenSaverForm form)
        {
            return form.Controls.OfType<PictureBox>().Single().BackgroundImage;
        }

        private static string shownCaption(ScreenSaverForm form)
        {
            return (string)typeof(ScreenSaverForm).GetField("currentCaption", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Polls at most 100 times, 50 ms apart, about five seconds in all, pumping the form's
        /// messages between checks; on timeout it returns quietly and the assertion that follows
        /// reports the failure.
        /// </summary>
        private static void waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void J1_J3_SlideshowShowsThePreviewUprightWithItsCaption()
        {
            Catalogue.Standard("slideshow");
            // Standard sets order 1, oldest first; 2 turns it to newest first, and the ten-minute
            // interval keeps the first picture up while the assertions run.
            Settings.Default.pictureDisplayOrder = 2;
            Settings.Default.ChangeInterval = 600000;
            var screens = new controlScreens(registrationStatus.Trial);
            try
            {
                // Newest first: B, stored a quarter turn round (BC), comes out 40 wide and 60 high.
                Image first = shownImage(screens.mainScreen);
                Assert.Equal(new Size(40, 60), first.Size);
                // The caption is expected to start with the title and then the caption text, and
                // to end with the capture time 2021-06-11T10:00:00 written out; the part in
                // between is not checked.
                Assert.StartsWith("Fractal Plasma ", shownCaption(screens.mainScreen));
                Assert.EndsWith("11 June 2021 10:00", shownCaption(screens.mainScreen));
                // The JPEG's left half, columns 0 to 29 of 60, is red; after the quarter turn that
                // half should fill rows 0 to 29 of the 60-high image, so row 5 is red and row 55
                // blue. The 200 and 80 limits leave room for JPEG colour drift.
                var top = ((Bitmap)first).GetPixel(20, 5);
                var bottom = ((Bitmap)first).GetPixel(20, 55);
                Assert.True(top.R > 200 && top.B < 80, "red half on top after the turn");
                Assert.True(bottom.B > 200 && bottom.R < 80, "blue half below");
                Assert.True(screens.hasPictures());
            }
            finally
            {
                // Closing in finally clears the window even when an assertion fails, so it cannot
                // carry over into later tests.
                screens.mainScreen.Close();
            }
        }

        [Fact]
        public void J1_APreviewThatCannotBeReadIsPassedOver()
        {
            string catalogue = Catalogue.Standard("unreadable");
            // Oldest first: Square's and Gradient's previews are refused by the image reader, and
            // Fractal follows them.
            foreach (string file in new[] { "c", "a" })
            {
                // The preview files in the data folder are found by the picture's global id as a
                // file name prefix; Single throws unless exactly one file matches.
                string id = catalogueValue(catalogue, "select id_global from AgLibraryFile where baseName = @value", file);
                string preview = Directory.GetFiles(Settings.Default.LRDataFolder, id + "*", SearchOption.AllDirectories).Single();
                File.WriteAllBytes(preview, System.Text.Encoding.ASCII.GetBytes("AgHg\nquality = \"standard\",\nlevel_1\0not a picture"));
            }
            // A 200 ms interval lets the list move past the two spoiled previews well inside
            // waitFor's five seconds.
            Settings.Default.ChangeInterval = 200;
            var screens = new controlScreens(registrationStatus.Trial);
            try
            {
                // Oldest first, Square comes first and its preview cannot be read, so no picture
                // is expected on the form at the start.
                Assert.Null(shownImage(screens.mainScreen));
                waitFor(() => shownImage(screens.mainScreen) != null);
                Assert.StartsWith("Fractal ", shownCaption(screens.mainScreen));
            }
            finally
            {
                // The timer is stopped before the form closes so it does not keep firing into
                // later tests.
                stopChanges();
                screens.mainScreen.Close();
            }
        }

        /// <summary>Stops the change controller's timer, which would go on into later tests.</summary>
        private static void stopChanges()
        {
            // The ten-minute interval and the stopped timer stay in place until a test sets them
            // again; mainTimer is static, so it outlives this test's objects.
            Settings.Default.ChangeInterval = 600000;
            ((System.Timers.Timer)typeof(changeController).GetField("mainTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Stop();
        }

        [Fact]
        public void J2_EachSelectionGivesItsPictures()
        {
            string catalogue = Catalogue.Standard("selection");
            new pictureList("/s");
            // By capture date, Square is 2019, Gradient 2020 and Fractal 2021.
            Assert.Equal(new[] { "Square", "Gradient", "Fractal" }, Catalogue.Titles());
            Settings.Default.pictureDisplayOrder = 2;
            new pictureList("/s");
            Assert.Equal(new[] { "Fractal", "Gradient", "Square" }, Catalogue.Titles());

            Settings.Default.selectionType = 1;
            // Order 2 stays set for these cases. Favourites holds B then A, Rated takes ratings of
            // 3 and up (A at 3, B at 5), and Group's children hold C and A.
            foreach (var collection in new[] { Tuple.Create("Favourites", new[] { "Fractal", "Gradient" }),
                                               Tuple.Create("Rated", new[] { "Fractal", "Gradient" }),
                                               Tuple.Create("Group", new[] { "Gradient", "Square" }) })
            {
                Settings.Default.collectionsList = collectionId(catalogue, collection.Item1);
                new pictureList("/s");
                string[] titles = Catalogue.Titles();
                // The test does not fix the order of a group's pictures, so the titles are sorted
                // first; ordinal sorting puts Gradient before Square.
                if (collection.Item1 == "Group")
                {
                    Array.Sort(titles);
                }
                Assert.Equal(collection.Item2, titles);
            }

            Settings.Default.selectionType = 2;
            Settings.Default.selectRating = true;
            Settings.Default.selectRatingOperator = "=";
            // Only B is rated 5, so only Fractal should remain.
            Settings.Default.selectRatingValue = "5";
            new pictureList("/s");
            Assert.Equal(new[] { "Fractal" }, Catalogue.Titles());
        }

        /// <summary>
        /// Gives the local id as text, the form collectionsList takes.
        /// </summary>
        internal static string collectionId(string catalogue, string name)
        {
            return catalogueValue(catalogue, "select id_local from AgLibraryCollection where name = @value", name);
        }

        /// <summary>The first column of the query's first row, with @value given.</summary>
        private static string catalogueValue(string catalogue, string query, string value)
        {
            using (var connection = new SQLiteConnection("Data Source=" + catalogue))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = query;
                command.Parameters.AddWithValue("@value", value);
                // The value is bound as a parameter, so names with quotes in them still match;
                // when no row matches, ExecuteScalar gives null and ToString throws.
                return command.ExecuteScalar().ToString();
            }
        }

        [Fact]
        public void J4_ALockedCatalogueGivesTheBackupList()
        {
            string catalogue = Catalogue.Standard("locked");
            Settings.Default.selectionType = 2;
            Settings.Default.selectRating = true;
            Settings.Default.selectRatingOperator = ">=";
            Settings.Default.selectRatingValue = "3";
            // The "/c" list with ratings of 3 and up is expected to store Gradient and Fractal as
            // the backup list and mark it available.
            new pictureList("/c").storePictureData();
            Assert.True(Settings.Default.StandbyCatalogAvailable);

            // With rating selection off, a list read from the catalogue would hold all three
            // pictures, so seeing only Gradient and Fractal shows that the backup list was used.
            Settings.Default.selectRating = false;
            Settings.Default.useDatabaseAlways = false;
            Settings.Default.databaseLastUsed = new DateTime(2000, 1, 1);
            using (var holder = new SQLiteConnection("Data Source=" + catalogue))
            using (var command = holder.CreateCommand())
            {
                holder.Open();
                // An exclusive transaction keeps other connections from reading the catalogue
                // until the rollback below, which ends it with nothing changed.
                command.CommandText = "begin exclusive";
                command.ExecuteNonQuery();
                // Without this, the list built by "/c" above would still be in the static fields.
                Catalogue.ForgetList();
                var pictures = new pictureList("/s");
                Assert.True(pictures.isLocked());
                Assert.Equal(new[] { "Gradient", "Fractal" }, Catalogue.Titles());
                command.CommandText = "rollback";
                command.ExecuteNonQuery();
            }

            // A catalogue that has gone, or one without a table that the list reads, gives the
            // backup list too.
            using (var damage = new SQLiteConnection("Data Source=" + catalogue))
            using (var command = damage.CreateCommand())
            {
                damage.Open();
                // The table is dropped for good, so this catalogue stays damaged for the rest of
                // the test.
                command.CommandText = "drop table AgLibraryIPTC";
                command.ExecuteNonQuery();
            }
            // The ".moved" path is never created, so the first pass reads a catalogue that is not
            // there and the second one the damaged catalogue.
            foreach (string file in new[] { catalogue + ".moved", catalogue })
            {
                Settings.Default.LRCatalogFile = file;
                Settings.Default.databaseLastUsed = new DateTime(2000, 1, 1);
                Catalogue.ForgetList();
                new pictureList("/s");
                Assert.Equal(new[] { "Gradient", "Fractal" }, Catalogue.Titles());
            }
        }

        [Fact]
        public void J5_PreviewFillsItsHostWindowAndChangesPicture()
        {
            Catalogue.Standard("preview");
            Settings.Default.ChangeInterval = 200;
            using (var host = new Form { FormBorderStyle = FormBorderStyle.None, ClientSize = new Size(200, 150) })
            {
                host.Show();
                Application.DoEvents();
                var pictures = new pictureList("/p");
                // The preview form gets the host window's handle and is expected to take on its
                // 200 by 150 client size.
                var preview = new ScreenSaverForm(host.Handle, pictures.getNextPicture(Screen.PrimaryScreen));
                preview.Show();
                Assert.Equal(host.ClientSize, preview.Size);
                Image first = shownImage(preview);
                var screens = new System.Collections.Generic.List<ScreenSaverForm> { preview };
                // The controller gets the same List object, so replacing an item in screens below
                // changes what the controller works on.
                new changeController(ref screens, ref pictures);
                // NotSame compares references, so any new Image object counts as a change, even
                // one of a picture shown before.
                waitFor(() => shownImage(preview) != first);
                Assert.NotSame(first, shownImage(preview));

                // A change that throws, here on a preview form that has gone, stops none after it.
                var gone = new ScreenSaverForm(host.Handle, pictures.getNextPicture(Screen.PrimaryScreen));
                gone.Dispose();
                screens[0] = gone;
                // At 200 ms, 600 ms covers about three changes made on the disposed form before
                // the working form is put back.
                Thread.Sleep(600);
                screens[0] = preview;
                first = shownImage(preview);
                waitFor(() => shownImage(preview) != first);
                Assert.NotSame(first, shownImage(preview));
                stopChanges();
                preview.Close();
            }

            // A collection deleted in the catalogue leaves the preview no pictures to show.
            Settings.Default.selectionType = 1;
            // The catalogue has only a few collections, so this id matches none of them.
            Settings.Default.collectionsList = "99999";
            Catalogue.ForgetList();
            Assert.True(new pictureList("/p").isEmpty());
        }

        [Fact]
        public void J6_SettingsDialogStoresTheChosenCollection()
        {
            string catalogue = Catalogue.Standard("settings");
            // Deleting the backup first means the check after OK shows that OK wrote it again.
            File.Delete(backupFile());
            using (var form = new SettingsForm(new trialManager()))
            {
                form.Show();
                control<ComboBox>(form, "selectionTypeComboBox").SelectedIndex = 1;
                var collections = control<ComboBox>(form, "collectionsComboBox");
                // If Favourites were not in the list, IndexOf would give -1 and nothing would be
                // selected.
                collections.SelectedIndex = collections.Items.Cast<object>().Select(item => item.ToString()).ToList().IndexOf("Favourites");
                control<Button>(form, "okButton").PerformClick();
                Assert.Equal(collectionId(catalogue, "Favourites"), Settings.Default.collectionsList);
                Assert.Equal(1, Settings.Default.selectionType);
                Assert.True(File.Exists(backupFile()));
                // After OK, the dialog is expected to clear the flag that marks changed settings.
                Assert.False(Settings.Default.settingsHaveChanged);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void J6_SettingsDialogKeepsAChoiceOfNoPicturesOutOfTheSavedSettings()
        {
            Catalogue.Standard("refused");
            Settings.Default.selectCity = false;
            // Saving makes Make's values, selectionType 0 among them, and selectCity false the
            // stored baseline that Reload returns to.
            Settings.Default.Save();
            using (var form = new SettingsForm(new trialManager()))
            {
                form.Show();
                control<ComboBox>(form, "selectionTypeComboBox").SelectedIndex = 2;
                control<CheckBox>(form, "selectCityCheckBox").Checked = true;
                // No picture is in a city called Nowhere; the cities are Oxford and Paris.
                control<ComboBox>(form, "cityComboBox").Text = "Nowhere";
                control<Button>(form, "okButton").PerformClick();
                // A dialog still open after OK means the choice was refused.
                Assert.True(form.Visible);
                control<Button>(form, "cancelButton").PerformClick();
            }
            // Reload throws away the values in memory and reads the saved ones, so the asserts
            // show that OK did not save the refused choice.
            Settings.Default.Reload();
            Assert.Equal(0, Settings.Default.selectionType);
            Assert.False(Settings.Default.selectCity);
        }

        /// <summary>
        /// Find searches nested controls by Name too; Single throws if none or more than one match.
        /// </summary>
        internal static T control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Where the program keeps the backup list, as a picture list names it.</summary>
        internal static string backupFile()
        {
            // A new "/c" list is built only to read the path, so the path follows whatever the
            // settings are at the time of the call.
            return (string)typeof(pictureList).GetField("backupFile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(new pictureList("/c"));
        }

        [Fact]
        public void J7_FirstRunFindsTheCatalogueAndFillsTheDefaults()
        {
            string preferences = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe", "Lightroom", "Preferences");
            // The extra spec entry hands make_catalogue.py a Lightroom 5 preferences file path
            // inside the folder that this test deletes afterwards.
            string catalogue = Catalogue.Standard("firstrun", ", 'preferences': '" + Path.Combine(preferences, "Lightroom 5 Preferences.agprefs") + "'");
            File.Delete(backupFile());
            try
            {
                firstRun();
                Assert.Equal(catalogue, Settings.Default.LRCatalogFile);
                Assert.Equal(catalogue.Replace(".lrcat", " Previews.lrdata"), Settings.Default.LRDataFolder);
                Assert.Equal("Cam X", Settings.Default.selectCameraValue);
                Assert.Equal("Oxford", Settings.Default.selectCityList);
                Assert.Equal("Park", Settings.Default.selectLocationList);
                Assert.True(File.Exists(backupFile()));
                Assert.True(Settings.Default.StandbyCatalogAvailable);
            }
            finally
            {
                // Deletes the whole Preferences folder under the user's application data, with
                // everything in it, so a later run does not find this catalogue through it.
                Directory.Delete(preferences, true);
            }
        }

        internal static void firstRun()
        {
            // Blanks the version, both paths and the five default values and saves them, then runs
            // the settings check with "/i", which the test expects to fill them in again.
            Settings.Default.DotNetVersion = "";
            Settings.Default.LRCatalogFile = "";
            Settings.Default.LRDataFolder = "";
            foreach (string name in new[] { "selectCameraValue", "selectLensValue", "selectCityList", "selectCountryList", "selectLocationList" })
            {
                Settings.Default[name] = "";
            }
            Settings.Default.Save();
            manageApplicationSettings.checkSettingsAreCurrent(false, "/i");
        }

        [Fact]
        public void J8_AFreshInstallIsInTrialAndAWrongKeyIsRefused()
        {
            Settings.Default.databaseLastUsed = new DateTime(2000, 1, 1);
            Settings.Default.balloonTipTiming = 5000;
            Settings.Default.balloonFiller = "546nl34wDfhFnJHh78(8Bjhbv7DS8ykhj67hLUIH65j";
            var trial = new trialManager();
            Assert.Equal(registrationStatus.Trial, trial.Registration);
            // With this stored trial record, a new install is expected to be in trial with 10 days
            // left.
            Assert.Equal(10, trial.TrialDaysLeft);
            var crypto = new RALVORIA.Security.Crypto();
            foreach (DateTime start in new[] { DateTime.Now.AddDays(-11), DateTime.Now.AddDays(2) })
            {
                Settings.Default.balloonFiller = crypto.Encrypt("10&" + start.ToString());
                Assert.Equal(registrationStatus.Expired, new trialManager().Registration);
            }
            using (var host = new Form())
            using (var expired = new ScreenSaverForm(host.Handle))
            {
                // Only the size is compared, as a way of telling the trial-expired image apart
                // from other pictures.
                Assert.Equal(Resources.Trial_Expired.Size, shownImage(expired).Size);
            }

            Settings.Default.regName = "";
            // trial was made before the loop, so it is still in trial; a wrong key must leave
            // regName blank.
            Assert.False(trial.registerProgram("not a key", "A User", "1234", "1"));
            Assert.Equal("", Settings.Default.regName);
            Assert.Equal(registrationStatus.Trial, trial.Registration);
        }

        [Fact]
        public void J9_TheLogHoldsTheSystemInformation()
        {
            logger.Setup();
            logSystemInfo.logSystemInformation();
            // The log file is the path of the root logger's first RollingFileAppender.
            var file = ((log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository()).Root.Appenders
                .OfType<log4net.Appender.RollingFileAppender>().First().File;
            string[] lines;
            // FileShare.ReadWrite is needed because the appender still holds the file open for
            // writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                lines = reader.ReadToEnd().Split('\n');
            }
            Assert.Contains(lines, line => line.Contains("CPU - ") && !line.EndsWith("CPU - "));
            Assert.Contains(lines, line => line.Contains("Memory - ") && line.Contains("B"));
            Assert.Contains(lines, line => line.Contains("Screens - #0-'") && line.Contains("x"));
            // A length above 60 shows that the operating system name was filled in, not just the
            // label and the logger's prefix.
            Assert.Contains(lines, line => line.Contains("Operating system - ") && line.Length > 60);
        }
    }
}
