/*
 * Builds one display caption from a picture's catalogue row. Each item is added only when its
 * display setting is on and, for most items, only when the column's text is not empty. Items go in
 * a fixed order, each with a leading space, and that leading space is removed once at the end.
 * Some values are converted first: capture time through lightroomDateTime, focal length and
 * aperture through stringFormatting.smartRoundingString, and shutter speed through
 * shutterSpeed.fromApex. Any failure is logged with the partly built caption and rethrown to the
 * caller.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// All the work happens in the constructor, so each picture needs a new instance. captionString
    /// stays null when no item is selected or every selected column is empty.
    /// </summary>
    public class caption
    {
        // Variable to hold the caption
        public string captionString { get; set; }
        // *******************
        // *** constructor ***
        // *******************
        public caption(DataRow pictureForDisplay)
        {
            // Build the caption from the caption items based on the user selections
            try
            {
                // ToString on a DataRow column turns DBNull into an empty string, so the Length
                // test skips both missing and blank values. captionString starts as null, which
                // string concatenation treats as empty, so the first item gives " title".
                if (Properties.Settings.Default.displayTitle && (pictureForDisplay["xmp"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["xmp"].ToString();
                }
                if (Properties.Settings.Default.displayCaption && (pictureForDisplay["caption"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["caption"].ToString();
                }
                if (Properties.Settings.Default.displayCity && (pictureForDisplay["city"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["city"].ToString();
                }
                if (Properties.Settings.Default.displayCountry && (pictureForDisplay["country"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["country"].ToString();
                }
                if (Properties.Settings.Default.displayLocation && (pictureForDisplay["location"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["location"].ToString();
                }
                if (Properties.Settings.Default.displayCaptureTime && (pictureForDisplay["captureTime"].ToString().Length != 0))
                {
                    lightroomDateTime _captureDateTime = new lightroomDateTime(pictureForDisplay["captureTime"].ToString());
                    captionString = captionString + " " + _captureDateTime.ToString();
                }
                // Rating is never skipped, unlike the other items: an empty rating shows as
                // "Unrated", and a rating of 3 shows as " 3*".
                if (Properties.Settings.Default.displayRating)
                {
                    if (pictureForDisplay["rating"].ToString().Length == 0)
                    {
                        captionString += " Unrated";
                    }
                    else
                    {
                        captionString = captionString + " " + pictureForDisplay["rating"].ToString() + "*";
                    }
                }
                if (Properties.Settings.Default.displayCamera && (pictureForDisplay["cameraModel"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["cameraModel"].ToString();
                }
                if (Properties.Settings.Default.displayLens && (pictureForDisplay["lens"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["lens"].ToString();
                }
                if (Properties.Settings.Default.displayFocalLength && (pictureForDisplay["focalLength"].ToString().Length != 0))
                {
                    captionString = captionString + " " + stringFormatting.smartRoundingString(pictureForDisplay["focalLength"].ToString()) + "mm";
                }
                if (Properties.Settings.Default.displayAperture && (pictureForDisplay["aperture"].ToString().Length != 0))
                {
                    // The stored aperture is an APEX value. It becomes an f-number as the square
                    // root of 2 raised to that value: 4 gives 4, and 5 gives about 5.657 before
                    // smartRoundingString. Parsing uses the invariant culture so a stored decimal
                    // point reads the same under any locale.
                    captionString = captionString + " f" + stringFormatting.smartRoundingString((Math.Pow(Math.Sqrt(2), double.Parse(pictureForDisplay["aperture"].ToString(), CultureInfo.InvariantCulture))).ToString(CultureInfo.InvariantCulture));
                }
                // The shutter speed column is read before the setting is checked, so the column
                // must exist even when shutter speed display is off.
                string _shutterSpeed = pictureForDisplay["shutterSpeed"].ToString();
                if (Properties.Settings.Default.displayShutterSpeed && (_shutterSpeed.Length != 0))
                {
                    captionString = captionString + " " + shutterSpeed.fromApex(_shutterSpeed);
                }
                if (Properties.Settings.Default.displayISO && (pictureForDisplay["isoSpeedRating"].ToString().Length != 0))
                {
                    captionString = captionString + " ISO " + pictureForDisplay["isoSpeedRating"].ToString();
                }
                if (Properties.Settings.Default.displayFlash && (pictureForDisplay["flashFired"].ToString().Length != 0))
                {
                    // Only the exact text "0" counts as no flash. Any other non-empty value is
                    // shown as "Flash fired".
                    if (pictureForDisplay["flashFired"].ToString() == "0")
                    {
                        captionString += " No flash";
                    }
                    else
                    {
                        captionString += " Flash fired";
                    }
                }
                if (Properties.Settings.Default.displayFilename && (pictureForDisplay["filename"].ToString().Length != 0))
                {
                    captionString = captionString + " " + pictureForDisplay["filename"].ToString();
                }
                // Skipped when nothing was appended, because Substring on a null caption would
                // throw.
                if (!(string.IsNullOrEmpty(captionString)))
                {
                    // A start of 1 and a length of Length - 1 take everything after the leading
                    // space. For example, " Paris 50mm" (11 characters) becomes "Paris 50mm".
                    captionString = captionString.Substring(" ".Length, captionString.Length - 1);
                }
            }
            catch (Exception e)
            {
                // The bare throw rethrows the original exception with its stack trace kept, after
                // the partial caption has been recorded.
                log.Error("Exception whilst building a caption. Current captionString = " + captionString, e);
                throw;
            }
        }
        // *********
        // *** log ***
        // *********
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
