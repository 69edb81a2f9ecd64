using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace LRDisplay
{
    /// <summary>
    /// Entry point handling the screen saver arguments /c, /p and /s, plus /i for maintenance.
    /// </summary>
    static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            
            //  ---- Set application to have reduced run priority
            System.Diagnostics.Process thisProcess = System.Diagnostics.Process.GetCurrentProcess();
            // Lower priority keeps image loading from competing with foreground work while the
            // saver runs.
            thisProcess.PriorityClass = System.Diagnostics.ProcessPriorityClass.BelowNormal;
           
            //  ---- Initialise logging
            logger.Setup();
            
            //  ---- Create trial holder
            trialManager trial = new trialManager();

            Application.EnableVisualStyles();                                   // application will respect Windows visual styles
            Application.SetCompatibleTextRenderingDefault(false);               // this will ensure the text is rendered with GDI+

            if (args.Length > 0) {                                              // have commandline arguments, so get them separated
                // Windows may pass the handle joined with a colon, as in /c:1234, or as a separate
                // argument.
                string firstArg = args[0].ToLower().Trim();                     // commandline arguments (screen saver mandated) to start with /c, /p or /s    
                string secondArg = null;                                        // command line agrument that may be present containing the current window handle
                // Anything longer than two characters is split after the third, which assumes a
                // separator right after the switch letter.
                if (firstArg.Length > 2) {                                      // this will catch the standard args, so /c:989898
                    secondArg = firstArg.Substring(3).Trim();
                    firstArg = firstArg.Substring(0, 2);
                } else if (args.Length > 1) {                                   // this will catch the standard commandline args and the prevew chars, so /c 98898
                    secondArg = args[1];
                }

                if (firstArg == "/c") {                                         // show settings
                    Application.Run(new SettingsForm(trial));
                } else if (firstArg == "/p") {                                  // preview screen saver requested
                    if (secondArg == null) {
                        log.Error("The expected window handle was not provided for preview mode.  No second argument.");
                        MessageBox.Show("Sorry, but the expected window handle was not provided for preview mode.  Run preview mode only from the Windows control panel screen saver dialog", "LRDisplay ", MessageBoxButtons.OK , MessageBoxIcon.Exclamation);
                        return;
                    }
                    // long.Parse throws on a handle that is not a number, and nothing here catches
                    // it.
                    System.IntPtr previewWndHandle = new IntPtr(long.Parse(secondArg));
                    if (manageApplicationSettings.checkSettingsAreCurrent(true, firstArg)) {

                        //  ---- Preview, so if the trial has expired run in trial expired mode 
                        if (trial.Registration == registrationStatus.Expired) {
                            Application.Run(new ScreenSaverForm(previewWndHandle));
                            return;
                        }

                        //  ---- Active - create first picture in preview window
                        pictureList thesePicturesToShow = new pictureList(firstArg);
                        if (thesePicturesToShow.isEmpty()) {
                            MessageBox.Show("No pictures have been selected for display or your Lightroom catalogue is empty. To select pictures click Settings", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // Preview uses a single form for the preview window only, never one per
                        // monitor.
                        var theseScreens = new List<ScreenSaverForm>();
                        Tuple<System.Drawing.Image, string> picInfo = thesePicturesToShow.getNextPicture(Screen.FromHandle(previewWndHandle));
                        ScreenSaverForm firstForm = new ScreenSaverForm(previewWndHandle, picInfo);
                        firstForm.Show();
                        theseScreens.Add(firstForm);
                        new changeController(ref theseScreens, ref thesePicturesToShow);
                        Application.Run(firstForm);
                    }
                } else if (firstArg == "/s") {                                  // run the screen saver
                    if (manageApplicationSettings.checkSettingsAreCurrent(true, firstArg)) {
                        controlScreens theseScreens = new controlScreens(trial.Registration);
                        Application.Run(theseScreens.mainScreen);
                    }
                } else if (firstArg == "/i") {                                  // re/install of maintenance task
                    // Settings are checked without starting any screens.
                    manageApplicationSettings.checkSettingsAreCurrent(false, firstArg);
                } else {
                    log.Fatal("Invalid command line argument '" + firstArg + "'.  Program terminated.");
                    MessageBox.Show("Sorry, but the command line argument \"" + firstArg + "\" is not valid.", "LRDisplay", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            } else {                                                            // this is needed to ensure no explicit commandline arg passed with vs debugging
                Application.Run(new SettingsForm(trial));
            }
        }
    }
}
