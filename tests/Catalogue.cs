using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using LRDisplay.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LRDisplay.Tests
{
    /// <summary>
    /// Makes catalogues with the catalogue stand-in and points the settings at them.
    /// </summary>
    static class Catalogue
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "LRDisplayTests");

        public static string RepositoryFile(string relativePath)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return Path.Combine(folder, relativePath);
        }

        /// <summary>A JPEG whose left half is red and right half blue.</summary>
        public static string Jpeg(string name, int width, int height)
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, name);
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
                graphics.FillRectangle(Brushes.Blue, width / 2, 0, width - width / 2, height);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        /// <summary>
        /// Three pictures (A 2020 rated 3, B 2021 rated 5 and turned a quarter, C 2019 rated 1), a
        /// regular collection of B then A, a smart collection of rating 3 and up, and a group of
        /// C's and A's collections. The spec's JSON is given with ' for ".
        /// </summary>
        public static string Standard(string name, string extra = "")
        {
            string a = Jpeg("a.jpg", 60, 40), b = Jpeg("b.jpg", 60, 40), c = Jpeg("c.jpg", 60, 40);
            return Make(name, @"'pictures': [
              {'jpeg': '" + a + @"', 'captureTime': '2020-05-10T09:00:00', 'rating': 3, 'orientation': 'AB', 'camera': 'Cam X', 'lens': 'Lens 50', 'focalLength': 50, 'aperture': 4, 'shutterSpeed': 6.643856, 'iso': 100, 'flash': 0, 'caption': 'Blue sky', 'title': 'Gradient', 'city': 'Oxford', 'country': 'England', 'location': 'Park', 'keywords': ['sky', 'Sea View']},
              {'jpeg': '" + b + @"', 'captureTime': '2021-06-11T10:00:00', 'rating': 5, 'orientation': 'BC', 'camera': 'Cam X', 'lens': 'Lens 50', 'focalLength': 200, 'aperture': 8, 'shutterSpeed': 9.965784, 'iso': 400, 'flash': 1, 'caption': 'Plasma', 'title': 'Fractal', 'city': 'Oxford', 'country': 'England', 'keywords': ['boat']},
              {'jpeg': '" + c + @"', 'captureTime': '2019-01-01T08:00:00', 'rating': 1, 'orientation': 'AB', 'camera': 'Cam Y', 'caption': 'Green', 'title': 'Square', 'city': 'Paris', 'country': 'France'}],
             'collections': [{'name': 'Favourites', 'pictures': [1, 0]},
                             {'name': 'Rated', 'criteria': 's = { { criteria = \'rating\', operation = \'>=\', value = 3, value2 = 0, }, combine = \'intersect\', }'},
                             {'name': 'Group', 'children': [{'name': 'G1', 'pictures': [2]}, {'name': 'G2', 'pictures': [0]}]}]" + extra);
        }

        /// <summary>
        /// Writes the catalogue with the stand-in and points the settings at it, reading it every
        /// time and showing all pictures oldest first on one screen.
        /// </summary>
        public static string Make(string name, string specBody)
        {
            Directory.CreateDirectory(Folder);
            string catalogue = Path.Combine(Folder, name + ".lrcat");
            string spec = Path.Combine(Folder, name + ".json");
            File.WriteAllText(spec, "{\"catalogue\": \"" + catalogue + "\", " + specBody.Replace("\\'", "\\\"").Replace('\'', '"') + "}");
            var start = new ProcessStartInfo("python3", "\"" + RepositoryFile("stubs/catalogue/make_catalogue.py") + "\" \"" + spec + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (Process maker = Process.Start(start))
            {
                string error = maker.StandardError.ReadToEnd();
                maker.WaitForExit();
                Assert.True(maker.ExitCode == 0, error);
            }
            Settings.Default.LRCatalogFile = catalogue;
            Settings.Default.LRDataFolder = catalogue.Replace(".lrcat", " Previews.lrdata");
            Settings.Default.useDatabaseAlways = true;
            Settings.Default.selectionType = 0;
            Settings.Default.pictureDisplayOrder = 1;
            Settings.Default.multiMonitor = 2;
            Settings.Default.selectRating = false;
            Settings.Default.settingsHaveChanged = false;
            ForgetList();
            return catalogue;
        }

        /// <summary>The list is static, as one process shows one list: a test starts from none, as a new process does.</summary>
        public static void ForgetList()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            typeof(pictureList).GetField("catalogRow", flags).SetValue(null, -1);
            ((System.Data.DataSet)typeof(pictureList).GetField("catalogSet", flags).GetValue(null)).Tables.Clear();
            typeof(pictureList).GetField("catalogData", flags).SetValue(null, new System.Data.DataTable());
        }

        /// <summary>The titles of the list's pictures in the order it holds them.</summary>
        public static string[] Titles()
        {
            var table = (System.Data.DataTable)typeof(pictureList).GetField("catalogData",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            return table.Rows.Cast<System.Data.DataRow>().Select(row => row["xmp"].ToString()).ToArray();
        }
    }
}
