/*
 * Writes a readable snapshot of the saved user settings to the log at Info level, one indented
 * line per setting. Switch statements turn numeric setting codes into text. Groups of detail lines
 * appear only when their enabling flag is on, so the report follows the user's choices rather than
 * listing every stored value. The purchase id is reported only as set or not set. The method reads
 * the settings and writes nothing back.
 */
using System;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Holds no state besides the logger, and its single method is static, so callers use it
    /// without creating an instance.
    /// </summary>
    class logSettings
    {
        /// <summary>
        /// Three spaces of indentation mark a top-level setting and seven spaces mark a detail
        /// under it, which keeps the report readable as plain log text.
        /// </summary>
        public static void logUserSettings()
        {
            log.Info("Current user settings:");
            // The catalogue path is wrapped in quotes so an empty or space-padded path is still
            // visible in the log.
            log.Info("   Lightroom catalogue - '" + Properties.Settings.Default.LRCatalogFile + "'");
            log.Info("   Version - " + Properties.Settings.Default.DotNetVersion);
            log.Info("   Picture change interval - " + Properties.Settings.Default.ChangeInterval);
            // Codes 0 to 2 map to random, oldest first and newest first. Any other value falls to
            // default and writes no line, so a missing display order line in the log points to an
            // unexpected code.
            switch (Properties.Settings.Default.pictureDisplayOrder)
            {
                case 0:
                    log.Info("   Picture display order - Random");
                    break;
                case 1:
                    log.Info("   Picture display order - Oldest to newest");
                    break;
                case 2:
                    log.Info("   Picture display order - Newest to oldest");
                    break;
                default:
                    break;
            }
            // Follows the display order pattern: 0 toggles between screens, 1 duplicates the
            // picture, 2 uses only the primary display, and other codes write nothing.
            switch (Properties.Settings.Default.multiMonitor)
            {
                case 0:
                    log.Info("   Multi-screen handling - Toggle between screens");
                    break;
                case 1:
                    log.Info("   Multi-screen handling - Duplicate picture on all screens");
                    break;
                case 2:
                    log.Info("   Multi-screen handling - Only use the primary display");
                    break;
                default:
                    break;
            }
            // This is a boolean, so exactly one of the two catalogue check lines is always
            // written.
            if (Properties.Settings.Default.useDatabaseAlways)
            {
                log.Info("   Check catalogue every time");
            }
            else
            {
                log.Info("   Check catalogue once a day");
            }
            // Code 0 is all pictures and 1 names the chosen collection list. Code 2 writes a
            // heading, then one detail line for each selection criterion that is switched on.
            // Other codes write nothing.
            switch (Properties.Settings.Default.selectionType)
            {
                case 0:
                    log.Info("   All pictures");
                    break;
                case 1:
                    log.Info("   Pictures from a collection - " + Properties.Settings.Default.collectionsList);
                    break;
                case 2:
                    log.Info("   Selected pictures -");
                    // Each criterion is checked on its own, so a selection with every flag off
                    // logs only the heading line.
                    if (Properties.Settings.Default.selectRating)
                    {
                        log.Info("       Rating " + Properties.Settings.Default.selectRatingOperator.ToString() + " " + Properties.Settings.Default.selectRatingValue.ToString());
                    }
                    if (Properties.Settings.Default.selectShutterSpeed)
                    {
                        // Ranges are written as the stored minimum, a dash, then the stored
                        // maximum, with no units added.
                        log.Info("       Shutter speed " + Properties.Settings.Default.selectShutterSpeedMin.ToString() + " - " + Properties.Settings.Default.selectShutterSpeedMax.ToString());
                    }
                    if (Properties.Settings.Default.selectFocalLength)
                    {
                        log.Info("       Focal length " + Properties.Settings.Default.selectFocalLengthMin.ToString() + " - " + Properties.Settings.Default.selectFocalLengthMax.ToString());
                    }
                    if (Properties.Settings.Default.selectISO)
                    {
                        log.Info("       ISO " + Properties.Settings.Default.selectISONumber.ToString());
                    }
                    if (Properties.Settings.Default.selectAperture)
                    {
                        log.Info("       Aperture " + Properties.Settings.Default.selectApertureList.ToString());
                    }
                    if (Properties.Settings.Default.selectCamera)
                    {
                        log.Info("       Camera " + Properties.Settings.Default.selectCameraValue.ToString());
                    }
                    if (Properties.Settings.Default.selectLens)
                    {
                        log.Info("       Lens " + Properties.Settings.Default.selectLensValue.ToString());
                    }
                    if (Properties.Settings.Default.selectFlash)
                    {
                        // Only the value 1 means fired. Zero or any other value is logged as not
                        // fired.
                        if (Properties.Settings.Default.selectFlashFired == 1)
                        {
                            log.Info("       Flash fired");
                        }
                        else
                        {
                            log.Info("       Flash not fired");
                        }
                    }
                    if (Properties.Settings.Default.selectCity)
                    {
                        log.Info("       City " + Properties.Settings.Default.selectCityList.ToString());
                    }
                    if (Properties.Settings.Default.selectCountry)
                    {
                        log.Info("       Country " + Properties.Settings.Default.selectCountryList.ToString());
                    }
                    if (Properties.Settings.Default.selectLocation)
                    {
                        log.Info("       Location " + Properties.Settings.Default.selectLocationList.ToString());
                    }
                    break;
                default:
                    break;
            }
            // Caption layout and item lines are written only when captions are shown. Otherwise a
            // single "No captions" line replaces the whole block.
            if (Properties.Settings.Default.showCaption)
            {
                // captionPosition is a boolean in which true means top and false means bottom.
                if (Properties.Settings.Default.captionPosition)
                {
                    log.Info("   Caption position - top");
                }
                else
                {
                    log.Info("   Caption position - bottom");
                }
                log.Info("   Caption font " + Properties.Settings.Default.captionFont + " " + Properties.Settings.Default.captionFontColour + " Opacity " + Properties.Settings.Default.captionFontOpacity);
                // Background colour and opacity apply only when a background is shown, so the
                // other branch just states that there is none.
                if (Properties.Settings.Default.showCaptionBackground)
                {
                    log.Info("   Caption colour " + Properties.Settings.Default.captionBackgroundColour + " Opacity " + Properties.Settings.Default.captionBackgroundOpacity);
                }
                else
                {
                    log.Info("   No caption background");
                }
                log.Info("   Captions shown -");
                // These items are listed in a different order from the one the caption class joins
                // them in. The list shows which items are on, not how they appear on screen.
                if (Properties.Settings.Default.displayTitle)
                {
                    log.Info("       Title");
                }
                if (Properties.Settings.Default.displayCaption)
                {
                    log.Info("       Caption");
                }
                if (Properties.Settings.Default.displayRating)
                {
                    log.Info("       Rating");
                }
                if (Properties.Settings.Default.displayCaptureTime)
                {
                    log.Info("       Capture time");
                }
                if (Properties.Settings.Default.displayCity)
                {
                    log.Info("       City");
                }
                if (Properties.Settings.Default.displayCountry)
                {
                    log.Info("       Country");
                }
                if (Properties.Settings.Default.displayLocation)
                {
                    log.Info("       Location");
                }
                if (Properties.Settings.Default.displayCamera)
                {
                    log.Info("       Camera");
                }
                if (Properties.Settings.Default.displayLens)
                {
                    log.Info("       Lens");
                }
                if (Properties.Settings.Default.displayFocalLength)
                {
                    log.Info("       Focal length");
                }
                if (Properties.Settings.Default.displayAperture)
                {
                    log.Info("       Aperture");
                }
                if (Properties.Settings.Default.displayShutterSpeed)
                {
                    log.Info("       Shutter speed");
                }
                if (Properties.Settings.Default.displayISO)
                {
                    log.Info("       ISO");
                }
                if (Properties.Settings.Default.displayFlash)
                {
                    log.Info("       Flash");
                }
                if (Properties.Settings.Default.displayFilename)
                {
                    log.Info("       File name");
                }
            }
            else
            {
                log.Info("   No captions");
            }
            // The registered name and running number are quoted so blank values still show up
            // clearly in the log.
            log.Info("   Registered name '" + Properties.Settings.Default.regName + "'");
            // Only whether a purchase id exists is written, never its value. Convert.ToString
            // followed by IsNullOrEmpty treats a null or empty setting as not set.
            log.Info("   Purchase id " + (string.IsNullOrEmpty(Convert.ToString(Properties.Settings.Default.purchaseID)) ? "not set" : "set"));
            log.Info("   Running no '" + Properties.Settings.Default.runningNo + "'");
            // This is a boolean, so one of the two standby lines is always written, closing the
            // report.
            if (Properties.Settings.Default.StandbyCatalogAvailable)
            {
                log.Info("   Standby catalogue available");
            }
            else
            {
                log.Info("   Standby catalogue not available");
            }
        }
        // *********
        // *** log ***
        // *********
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
