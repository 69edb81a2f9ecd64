/*
 * Builds the windows for a full-screen screen-saver run. If the registration has expired, it shows
 * one form on the primary screen without loading any pictures. Otherwise it loads the picture list
 * for "/s" mode and creates forms according to the multiMonitor setting. It then hands the forms
 * and the list to a changeController. The form stored in mainScreen is the one the caller passes
 * to Application.Run, so closing it ends the message loop.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;


namespace LRDisplay
{
    public class controlScreens
    {
        /// <summary>
        /// Holds the first form created on whichever path runs; with a multiMonitor value other
        /// than 0, 1 or 2 no form is created and it stays unset.
        /// </summary>
        public ScreenSaverForm mainScreen { get; set; }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Assigned only on the non-expired path and later handed to changeController by ref.
        /// </summary>
        private pictureList picturesToShow;

        public controlScreens(registrationStatus registration) {

            // An expired registration returns straight after showing the plain form, so no picture
            // list is read.
            if (registration.Equals(registrationStatus.Expired)) {
                expiredScreen();
                return;
            }

            try {
                // "/s" is the same mode string Program uses for the full-screen switch.
                picturesToShow = new pictureList("/s");
                if (picturesToShow.isEmpty()) {
                    MessageBox.Show("No pictures have been selected for display.  There could be a number of reasons for this.  Ensure that Lightroom is not running and then visit LRDisplay settings to reselect pictures.", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Environment.Exit ends the process here, so the constructor does not return
                    // and no form is shown.
                    Environment.Exit(0);
                } else {
                    var theseScreens = new List<ScreenSaverForm>();
                    // The values mean 0 = a different picture per screen, 1 = one picture shared
                    // by all screens, 2 = primary screen only.
                    switch (Properties.Settings.Default.multiMonitor) {
                        case 0:                                                     // different picture for each screen
                            // The counter starts at 1, so the first screen in Screen.AllScreens
                            // order supplies mainScreen.
                            int index = 1;                                          // control the main screen used for cursor movements
                            foreach (var screen in Screen.AllScreens) {             // get each screen and create a screen for it
                                // getNextPicture is called once per screen. With three screens,
                                // three pictures are taken from the list and each is sized for its
                                // own screen.
                                var form = new ScreenSaverForm(screen.Bounds, picturesToShow.getNextPicture(screen));    // create an instance of the screensaverform for this instance of screen
                                if (index == 1) {                                   // save and retrieve form for consistent use with movement of cursor events
                                    mainScreen = form;
                                }
                                form.Show();                                        // display on screen
                                index++;                                            // adjust index
                                theseScreens.Add(form);                             // add to list of screens
                            }
                            break;
                        case 1:
                            // load one picture and then send it to all screens
                            var thisPicture = picturesToShow.getNextPicture(Screen.PrimaryScreen);
                            // Plays the same role as the counter in case 0.
                            bool isFirst = true;
                            foreach (var screen in Screen.AllScreens) {
                                // Every form receives the same picture tuple, which was chosen for
                                // the primary screen.
                                var form = new ScreenSaverForm(screen.Bounds, thisPicture);
                                if (isFirst) {
                                    mainScreen = form;
                                    isFirst = false;
                                }
                                form.Show();
                                theseScreens.Add(form);
                            }
                            break;
                        case 2:
                            var thisForm = new ScreenSaverForm(Screen.PrimaryScreen.Bounds, picturesToShow.getNextPicture(Screen.PrimaryScreen));
                            mainScreen = thisForm;
                            thisForm.Show();
                            theseScreens.Add(thisForm);
                            break;
                    }


                    // The controller's reference is not kept; it receives the form list and the
                    // picture list by ref.
                    new changeController(ref theseScreens, ref picturesToShow);
                }
            } catch (Exception ex) {
                // The multiMonitor value is logged with the exception, and throw rethrows the
                // original exception to the caller.
                log.Error("Exception occurred in controlScreens - Multimonitor = " + Properties.Settings.Default.multiMonitor, ex);
                throw;
            }
        }

        /// <summary>
        /// Uses the bounds-only form constructor, so no picture is passed.
        /// </summary>
        private void expiredScreen() {
            var form = new ScreenSaverForm(Screen.PrimaryScreen.Bounds);
            mainScreen = form;
            form.Show();
        }

        public bool hasPictures() {
            if (picturesToShow.isEmpty()) { return false; } else { return true; }
        }
    }
}
