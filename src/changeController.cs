/*
 * Shows catalog pictures on the screen forms on a timer. The constructor fetches a first picture
 * and starts the timer at the ChangeInterval setting. Each tick hands the picture fetched earlier
 * to one screen in turn, to every screen or to the first screen, as multiMonitor says, and then
 * fetches the next one, so each picture is read one interval before it is shown. A flag makes a
 * tick that arrives while a change is still running do nothing.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;
using LRDisplay.Properties;
using log4net;

namespace LRDisplay
{
    class changeController
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so it is shared by every instance, and a second controller would replace it.
        /// </summary>
        private static System.Timers.Timer mainTimer;
        private System.Tuple<System.Drawing.Image, string> pictureDetails;
        private pictureList pictureCollection;
        private List<ScreenSaverForm> screens;
        private int screenIndex;
        private bool eventInProgress = false;

        public changeController(ref List<ScreenSaverForm> screenList, ref pictureList pictures)
        {
            try
            {
                pictureCollection = pictures;
                screens = screenList;
                // Fetched before the timer starts so the first tick already has a picture to show.
                pictureDetails = pictureCollection.getNextPicture(Screen.PrimaryScreen);
                mainTimer = new System.Timers.Timer(1000);
                mainTimer.Elapsed += new ElapsedEventHandler(mainTimer_Elapsed);
                // Override the value of mainTimer.Interval with what we desire.
                mainTimer.Interval = Settings.Default.ChangeInterval;
                mainTimer.Enabled = true;
            }
            catch (System.Exception e)
            {
                log.Error("Exception while constructing the ChangeController", e);
                throw;
            }
        }

        private void mainTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            if (eventInProgress == false)
            {
                eventInProgress = true;
                // The flag is cleared even when a change throws, so later ticks go on changing.
                try
                {
                    // A picture whose preview could not be read comes as null and is skipped.
                    if (pictureDetails != null)
                    {
                        // 0 cycles through the screens, 1 shows the same picture on all of them
                        // and 2 uses only the first; any other value shows nothing but still
                        // fetches the next picture.
                        switch (Settings.Default.multiMonitor)
                        {
                            case 0:
                                screens[getNextScreenNumber()].changePicture(pictureDetails);
                                break;
                            case 1:
                                foreach (ScreenSaverForm win in screens)
                                {
                                    win.changePicture(pictureDetails);
                                }
                                break;
                            case 2:
                                screens[0].changePicture(pictureDetails);
                                break;
                        }
                    }
                    pictureDetails = pictureCollection.getNextPicture(Screen.PrimaryScreen);
                }
                finally
                {
                    eventInProgress = false;
                }
            }
        }

        /// <summary>
        /// Advances and wraps the index, which starts at 0 and is incremented first, so with three
        /// screens the calls return 1, 2, 0, 1, and with one screen always 0.
        /// </summary>
        private int getNextScreenNumber()
        {
            screenIndex++;
            if (screenIndex > screens.Count - 1)
            {
                screenIndex = 0;
            }
            return screenIndex;
        }
    }
}
