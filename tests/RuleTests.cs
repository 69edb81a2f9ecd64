/*
 * Tests for the picture selection rules and their formatting helpers. Most tests build a small
 * catalogue with the Catalogue helpers and set Settings.Default values. They then construct
 * pictureList("/s") and compare the titles it picked, so the catalogue and settings must be in
 * place before that constructor runs. Settings.Default is global, so tests that change display or
 * filter switches set them back afterwards. The rest call parsers and formatters directly:
 * smartCriteria, shutterSpeed, lightroomDateTime, caption and previewFile.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LRDisplay.Properties;
using Xunit;

namespace LRDisplay.Tests
{
    /// <summary>
    /// The rules the jobs rest on: criteria parsing, the smart collection builders and keyword
    /// terms run against a catalogue, the selected-pictures filters, shutter speeds, dates,
    /// numbers, titles, captions and preview files.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void SmartCriteriaReadQuotesEscapesRangesAndCombine()
        {
            // Two criteria and a trailing combine entry, in the table text form the catalogue
            // stores; the first value mixes an apostrophe with escaped double quotes.
            var criteria = new smartCriteria("s = { { criteria = \"caption\", operation = \"any\", value = \"it's \\\"big\\\"\", value2 = \"\", }, { criteria = \"rating\", operation = \"in\", value = 2, value2 = 4, }, combine = \"union\", }");
            var read = new System.Collections.Generic.List<criterion>();
            // The combine entry comes out of nextCriterion as a criterion of its own, named
            // "combine", so three reads are expected.
            while (!criteria.endOfCriteria)
            {
                read.Add(criteria.nextCriterion());
            }
            Assert.Equal(new[] { "caption", "rating", "combine" }, read.Select(c => c.criteria));
            // An escaped quote does not end the value; its escape mark stays in it.
            Assert.Equal("it's \\\"big\\\"", read[0].value);
            // Numbers without quotes come back as their text, "2" and "4".
            Assert.Equal(new[] { "in", "2", "4" }, new[] { read[1].operation, read[1].value, read[1].value2 });
            Assert.Equal("union", read[2].value);
        }

        /// <summary>
        /// Each row is a criteria string and the expected titles of the standard catalogue, sorted
        /// and space-joined. From the rows, Fractal has rating 5, Square has 1 and Gradient lies
        /// between. "exclude" with &gt;= 3 leaves only Square, and a non-numeric width or height
        /// bound adds nothing to a union beyond the rating row's Fractal.
        /// </summary>
        [Theory]
        [InlineData("s = { { criteria = \"rating\", operation = \"<\", value = 3, value2 = 0, }, combine = \"intersect\", }", "Square")]
        [InlineData("s = { { criteria = \"rating\", operation = \">=\", value = 3, value2 = 0, }, combine = \"exclude\", }", "Square")]
        [InlineData("s = { { criteria = \"rating\", operation = \"==\", value = 5, value2 = 0, }, { criteria = \"rating\", operation = \"==\", value = 1, value2 = 0, }, combine = \"union\", }", "Fractal Square")]
        [InlineData("s = { { criteria = \"rating\", operation = \">\", value = 0, value2 = 0, }, combine = \"intersect\", }", "Fractal Gradient Square")]
        [InlineData("s = { { criteria = \"rating\", operation = \">=\", value = 0, value2 = 0, }, combine = \"intersect\", }", "Fractal Gradient Square")]
        [InlineData("s = { { criteria = \"camera\", operation = \"==\", value = \"Cam X\", value2 = \"\", }, { criteria = \"focalLength\", operation = \">\", value = 100, value2 = 0, }, combine = \"intersect\", }", "Fractal")]
        [InlineData("s = { { criteria = \"captureTime\", operation = \"in\", value = \"2020-01-01\", value2 = \"2020-12-31\", }, combine = \"intersect\", }", "Gradient")]
        [InlineData("s = { { criteria = \"city\", operation = \"==\", value = \"Paris\", value2 = \"\", }, combine = \"intersect\", }", "Square")]
        [InlineData("s = { { criteria = \"country\", operation = \"!=\", value = \"France\", value2 = \"\", }, combine = \"intersect\", }", "Fractal Gradient")]
        [InlineData("s = { { criteria = \"title\", operation = \"beginsWith\", value = \"Frac\", value2 = \"\", }, combine = \"intersect\", }", "Fractal")]
        [InlineData("s = { { criteria = \"keywords\", operation = \"any\", value = \"boat\", value2 = \"\", }, combine = \"intersect\", }", "Fractal")]
        [InlineData("s = { { criteria = \"keywords\", operation = \"empty\", value = \"\", value2 = \"\", }, combine = \"intersect\", }", "Square")]
        [InlineData("s = { { criteria = \"metadataStatus\", operation = \"==\", value = \"upToDate\", value2 = \"\", }, combine = \"intersect\", }", "Fractal Gradient Square")]
        [InlineData("s = { { criteria = \"metadataStatus\", operation = \"==\", value = \"hasBeenChanged\", value2 = \"\", }, { criteria = \"rating\", operation = \"==\", value = 1, value2 = 0, }, combine = \"union\", }", "Square")]
        [InlineData("s = { { criteria = \"width\", operation = \">\", value = \"wide\", value2 = \"\", }, { criteria = \"rating\", operation = \"==\", value = 5, value2 = 0, }, combine = \"union\", }", "Fractal")]
        [InlineData("s = { { criteria = \"height\", operation = \"in\", value = 10, value2 = \"tall\", }, { criteria = \"rating\", operation = \"==\", value = 5, value2 = 0, }, combine = \"union\", }", "Fractal")]
        public void SmartCollectionsSelectByTheirCriteria(string criteria, string titles)
        {
            // Double quotes become backslash-apostrophe so the criteria can sit inside the
            // single-quoted collection entry appended to the standard catalogue.
            string catalogue = Catalogue.Standard("smart", ", 'collections': [{'name': 'Smart', 'criteria': '" + criteria.Replace("\"", "\\'") + "'}]");
            showSmartCollection(catalogue);
            // Sorting makes the comparison independent of the order pictureList produced.
            Assert.Equal(titles, string.Join(" ", Catalogue.Titles().OrderBy(t => t)));
        }

        /// <summary>Builds the list of the catalogue's smart collection "Smart", as /s does.</summary>
        private static void showSmartCollection(string catalogue)
        {
            // selectionType 1 with collectionsList holding the collection's id makes the next
            // pictureList read that collection.
            Settings.Default.selectionType = 1;
            Settings.Default.collectionsList = JobTests.collectionId(catalogue, "Smart");
            new pictureList("/s");
        }

        /// <summary>Runs the action with the thread's culture set to the named one, then puts it back.</summary>
        private static void inCulture(string name, Action action)
        {
            // The old culture is kept so the finally block can restore it even when an assertion
            // inside the action throws, keeping later tests off the borrowed culture.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Every text criterion runs noneOf with "Sea Blue": "Red Sea" holds one of the two words
        /// and must be left out, while "Green Hill" holds neither.
        /// </summary>
        [Theory]
        [InlineData("camera")]
        [InlineData("cameraSN")]
        [InlineData("lens")]
        [InlineData("city")]
        [InlineData("state")]
        [InlineData("country")]
        [InlineData("location")]
        [InlineData("creator")]
        [InlineData("jobIdentifier")]
        [InlineData("caption")]
        [InlineData("title")]
        [InlineData("copyname")]
        [InlineData("filename")]
        public void NoneOfLeavesOutAPictureWithAnyOfTheWords(string criterion)
        {
            // Each picture carries its words in every text field, and in its file name for the
            // filename criterion.
            var pictures = new[] { "Red Sea", "Green Hill" }.Select(words => "{'jpeg': '" + Catalogue.Jpeg(words + ".jpg", 20, 10) + "', 'captureTime': '2020-01-01T10:00:00'" +
                string.Concat(new[] { "title", "caption", "camera", "cameraSN", "lens", "city", "state", "country", "location", "creator", "jobIdentifier", "copyName" }
                    .Select(field => ", '" + field + "': '" + words + "'")) + "}");
            // Written with the backslash-apostrophe escapes that the replacement in
            // SmartCollectionsSelectByTheirCriteria would produce.
            string criteria = "s = { { criteria = \\'" + criterion + "\\', operation = \\'noneOf\\', value = \\'Sea Blue\\', value2 = \\'\\', }, combine = \\'intersect\\', }";
            string catalogue = Catalogue.Make("noneof", "'pictures': [" + string.Join(", ", pictures) + "], 'collections': [{'name': 'Smart', 'criteria': '" + criteria + "'}]");
            showSmartCollection(catalogue);
            Assert.Equal(new[] { "Green Hill" }, Catalogue.Titles());
        }

        /// <summary>
        /// Rows: an apostrophe inside a keyword still matches, and a value with a percent sign
        /// finds the keyword containing it. "old harbour" matches only through the synonym added
        /// below, not Gradient's "old town" and "harbour wall", which each hold just one of the
        /// words.
        /// </summary>
        [Theory]
        [InlineData("words", "captain\\u0027s", "Fractal")]
        [InlineData("any", "50% off", "Gradient")]
        [InlineData("words", "old harbour", "Fractal")]
        public void KeywordTermsMatchQuotesWildcardsAndWholeSynonyms(string operation, string value, string titles)
        {
            // Both pictures share one JPEG; they differ only in title, date and keywords.
            string a = Catalogue.Jpeg("a.jpg", 60, 40);
            string catalogue = Catalogue.Make("keywords", "'pictures': [{'jpeg': '" + a + "', 'captureTime': '2020-01-01T10:00:00', 'title': 'Gradient', 'keywords': ['50% off', 'old town', 'harbour wall']}, " +
                "{'jpeg': '" + a + "', 'captureTime': '2021-01-01T10:00:00', 'title': 'Fractal', 'keywords': ['captain\\u0027s', 'boat']}], " +
                "'collections': [{'name': 'Smart', 'criteria': 's = { { criteria = \\'keywords\\', operation = \\'" + operation + "\\', value = \\'" + value + "\\', value2 = \\'\\', }, combine = \\'intersect\\', }'}]");
            // The synonym is written straight into the catalogue after it is made and before
            // pictureList reads it.
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + catalogue))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // Ties the synonym to the id of the keyword whose lower-case name is "boat", which
                // only Fractal carries.
                command.CommandText = "insert into AgLibraryKeywordSynonym (keyword, name, lc_name) select id_local, 'Old Harbour', 'old harbour' from AgLibraryKeyword where lc_name = 'boat'";
                command.ExecuteNonQuery();
            }
            showSmartCollection(catalogue);
            Assert.Equal(titles, string.Join(" ", Catalogue.Titles()));
        }

        [Fact]
        public void SmartCollectionNumbersKeepTheirDecimalPointInACommaCulture()
        {
            // In de-DE the decimal separator is a comma, yet the shutter speed and aperture bounds
            // are written with points and must still select Fractal.
            inCulture("de-DE", () => SmartCollectionsSelectByTheirCriteria("s = { { criteria = \"shutterSpeed\", operation = \"in\", value = 9.97, value2 = 9.9, }, { criteria = \"aperture\", operation = \"in\", value = 7.5, value2 = 8.5, }, combine = \"intersect\", }", "Fractal"));
        }

        [Fact]
        public void ThisWeekStartsOnTheLatestSunday()
        {
            // A captureTime criterion with the thisWeek operation and no values.
            var thisWeek = new criterion("captureTime", "thisWeek", "", "", "");
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=:memory:"))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // The capture-time and touch-time builders must agree on where the week starts.
                foreach (string clause in new[] { new whereCaptureTime().buildCaptureTime(thisWeek), new whereTouchTime().buildTouchTime(thisWeek) })
                {
                    // 13 December 2026 is a Sunday.
                    foreach (string today in new[] { "2026-12-13", "2026-12-16" })
                    {
                        // The clause's tail from its first date('now' is run alone in an in-memory
                        // SQLite, with 'now' swapped for a fixed day, so the result is the week
                        // start the clause compares against.
                        command.CommandText = "select " + clause.Substring(clause.IndexOf("date('now'")).Replace("'now'", "'" + today + "'");
                        // The Sunday itself and the Wednesday after it both give that same Sunday.
                        Assert.Equal("2026-12-13", command.ExecuteScalar());
                    }
                }
            }
        }

        /// <summary>
        /// Each row turns on one filter under selectionType 2, using the thresholds set below, and
        /// names the titles it should leave.
        /// </summary>
        [Theory]
        [InlineData("selectShutterSpeed", "Gradient")]
        [InlineData("selectFocalLength", "Fractal")]
        [InlineData("selectISO", "Fractal")]
        [InlineData("selectAperture", "Fractal")]
        [InlineData("selectFlash", "Gradient")]
        [InlineData("selectCamera", "Square")]
        [InlineData("selectCity", "Square")]
        [InlineData("selectRating", "Square")]
        public void SelectedPicturesFollowEachFilter(string filter, string titles)
        {
            Catalogue.Standard("filters");
            Settings.Default.selectionType = 2;
            // Shutter-speed bounds are fraction text, unlike the numeric focal-length and ISO
            // settings.
            Settings.Default.selectShutterSpeedMin = "1/250";
            Settings.Default.selectShutterSpeedMax = "1/60";
            Settings.Default.selectFocalLengthMin = 100;
            Settings.Default.selectFocalLengthMax = 300;
            Settings.Default.selectISONumber = 400;
            Settings.Default.selectApertureList = "f16";
            Settings.Default.selectFlashFired = 0;
            Settings.Default.selectCameraValue = "Cam Y";
            Settings.Default.selectCityList = "Paris";
            Settings.Default.selectRatingOperator = "<=";
            Settings.Default.selectRatingValue = "2";
            foreach (string name in new[] { "selectShutterSpeed", "selectFocalLength", "selectISO", "selectAperture", "selectFlash", "selectCamera", "selectCity", "selectRating" })
            {
                // Only the tested filter is on, so each row shows the effect of exactly one
                // threshold.
                Settings.Default[name] = name == filter;
            }
            new pictureList("/s");
            Assert.Equal(titles, string.Join(" ", Catalogue.Titles().OrderBy(t => t)));
            // The filter goes back off so later tests start with none set.
            Settings.Default[filter] = false;
        }

        [Fact]
        public void ShutterSpeedsTurnIntoApexAndBack()
        {
            // APEX is log2 of 1/seconds: 1/1000 gives log2(1000) ≈ 9.9658, and 2 seconds gives
            // log2(1/2) = -1, checked to three decimals.
            Assert.Equal(9.965784, shutterSpeed.toApex("1/1000"), 3);
            Assert.Equal(-1, shutterSpeed.toApex("2"), 3);
            // The reverse turns 6.643856 = log2(100) into 1/100 sec, 0 into 1 sec and -1 into "2
            // secs", plural past one second.
            Assert.Equal("1/1000 sec", shutterSpeed.fromApex("9.965784"));
            Assert.Equal("1/100 sec", shutterSpeed.fromApex("6.643856"));
            Assert.Equal("1 sec", shutterSpeed.fromApex("0"));
            Assert.Equal("2 secs", shutterSpeed.fromApex("-1"));
        }

        [Fact]
        public void DatesNumbersAndTitlesAreFormattedForCaptions()
        {
            inCulture("en-GB", () =>
            {
                // Under en-GB, minutes are always shown and seconds only when not zero. A date
                // without a time shows no time, and the 24-hour clock gives 00:30.
                Assert.Equal("10 May 2020 09:00", new lightroomDateTime("2020-05-10T09:00:00").ToString());
                Assert.Equal("10 May 2020", new lightroomDateTime("2020-05-10").ToString());
                Assert.Equal("10 May 2020 09:30:15", new lightroomDateTime("2020-05-10T09:30:15").ToString());
                Assert.Equal("10 May 2020 00:30", new lightroomDateTime("2020-05-10T00:30:00").ToString());
            });
            // A zero decimal is dropped ("50.0" gives "50") and others keep one place ("2.84"
            // gives "2.8").
            Assert.Equal("50", stringFormatting.smartRoundingString("50.0"));
            Assert.Equal("2.8", stringFormatting.smartRoundingString("2.84"));
            // The title is cut from dc:title and trimmed of spaces and the encoded newline;
            // without a dc:title the result is empty.
            Assert.Equal("My Title", xmpMetadata.getTitle("<x><dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\"> My Title&#xA;</rdf:li></rdf:Alt></dc:title></x>"));
            Assert.Equal("", xmpMetadata.getTitle("<x><dc:description/></x>"));
        }

        [Fact]
        public void CaptionsShowTheChosenItemsInOrder()
        {
            // Columns match the names caption reads from a row; the values are plain text.
            var table = new DataTable();
            foreach (string column in new[] { "xmp", "caption", "city", "country", "location", "captureTime", "rating", "cameraModel", "lens", "focalLength", "aperture", "shutterSpeed", "isoSpeedRating", "flashFired", "filename" })
            {
                table.Columns.Add(column);
            }
            // Caption and captureTime are empty, so they add nothing though shown. The empty
            // rating reads "Unrated", "4" becomes "f4" and "0" becomes "No flash"; country is not
            // shown, since displayCountry stays off.
            DataRow row = table.Rows.Add("Title", "", "Oxford", "England", "", "", "", "Cam", "Lens", "50.0", "4", "6.643856", "200", "0", "a.jpg");
            string[] items = { "displayTitle", "displayCaption", "displayCity", "displayRating", "displayFocalLength", "displayAperture", "displayShutterSpeed", "displayISO", "displayFlash", "displayCaptureTime" };
            foreach (string item in items)
            {
                Settings.Default[item] = true;
            }
            try
            {
                // Items appear in the fixed order title, city, rating, focal length, aperture,
                // shutter speed, ISO, flash, separated by single spaces.
                Assert.Equal("Title Oxford Unrated 50mm f4 1/100 sec ISO 200 No flash", new caption(row).captionString);
            }
            finally
            {
                foreach (string item in items)
                {
                    // Afterwards only title, caption and capture time stay switched on.
                    Settings.Default[item] = item == "displayTitle" || item == "displayCaption" || item == "displayCaptureTime";
                }
            }
        }

        [Fact]
        public void PreviewFilesGiveQualityAndTheJpegAfterTheLevelMarker()
        {
            // A preview file here is an ASCII header with a quality line and a "level_2" marker
            // ended by a NUL, followed by the JPEG bytes.
            string jpeg = Catalogue.Jpeg("preview.jpg", 20, 10);
            string preview = Path.Combine(Catalogue.Folder, "preview.lrprev");
            byte[] picture = File.ReadAllBytes(jpeg);
            File.WriteAllBytes(preview, System.Text.Encoding.ASCII.GetBytes("AgHg\nquality = \"minimal\",\nlevel_2\0").Concat(picture).ToArray());
            Assert.Equal("minimal", previewFile.getFileQuality(preview));
            Assert.Equal(picture, previewFile.GetJPG(preview));

            // A file without a level marker, such as a plain JPEG, ends the search for one.
            var read = System.Threading.Tasks.Task.Run(() => previewFile.GetJPG(jpeg));
            Assert.True(read.Wait(10000), "the search for a level marker ends");
        }

        [Fact]
        public void PicturesShowTheLargestPreviewOfGoodQuality()
        {
            // Only the 300 by 200 JPEG can give a shown width of 300.
            string small = Catalogue.Jpeg("small.jpg", 30, 20), big = Catalogue.Jpeg("big.jpg", 300, 200);
            // The first picture's preview is marked minimal; the second has the default quality.
            Catalogue.Make("quality", "'pictures': [{'jpeg': '" + small + "', 'captureTime': '2020-01-01T10:00:00', 'title': 'Minimal', 'quality': 'minimal'}, {'jpeg': '" + small + "', 'captureTime': '2021-01-01T10:00:00', 'title': 'Standard'}]");
            var pictures = new pictureList("/s");
            string folder = Settings.Default.LRDataFolder;
            // The Standard picture's preview is found by the quality text in its header.
            string larger = Directory.GetFiles(folder, "*.lrprev", SearchOption.AllDirectories).First(f => File.ReadAllText(f).Contains("standard"));
            // A "-2" file with quality "final" and a level_3 marker is put beside the "-1" one, so
            // the larger preview must be preferred.
            File.WriteAllBytes(larger.Replace("-1.lrprev", "-2.lrprev"), System.Text.Encoding.ASCII.GetBytes("AgHg\nquality = \"final\",\nlevel_3\0").Concat(File.ReadAllBytes(big)).ToArray());
            // Item1 is the image and Item2 the caption, which starts with the title.
            var shown = pictures.getNextPicture(System.Windows.Forms.Screen.PrimaryScreen);
            Assert.Equal("Standard", shown.Item2.Split(' ')[0]);
            Assert.Equal(300, shown.Item1.Width);
            // The next picture is Standard again, so the minimal picture is never shown.
            Assert.Equal("Standard", pictures.getNextPicture(System.Windows.Forms.Screen.PrimaryScreen).Item2.Split(' ')[0]);
        }

        [Fact]
        public void NoPreviewOfGoodQualityGivesNoPicture()
        {
            string small = Catalogue.Jpeg("small.jpg", 30, 20);
            Catalogue.Make("minimal", "'pictures': [{'jpeg': '" + small + "', 'captureTime': '2020-01-01T10:00:00', 'title': 'Minimal', 'quality': 'minimal'}]");
            var pictures = new pictureList("/s");
            // A task with a timeout guards against a search that keeps looking for a usable
            // preview.
            var next = System.Threading.Tasks.Task.Run(() => pictures.getNextPicture(System.Windows.Forms.Screen.PrimaryScreen));
            Assert.True(next.Wait(10000), "the search for a preview ends");
            // With only a minimal preview in the catalogue, no picture is returned.
            Assert.Null(next.Result);
        }
    }
}
