using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LRDisplay.Properties;
using log4net;

namespace LRDisplay
{
    /// <summary>
    ///     This is form that's displayed when the screensaver is active.  If given a window handle,
    ///     it will go into "preview mode", which places it inside that window.
    ///     Otherwise, it goes into full-screen mode, where it shows the pictures and captions
    ///     handed to it.
    /// </summary>
    public class ScreenSaverForm : Form
    {
        #region Constructors

        public ScreenSaverForm()
        {
            // The culture is set on the calling thread, so every later culture-sensitive
            // formatting on this thread uses en-GB.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
            InitializeComponent();
        }

        /// <summary>
        ///     The Full Screen mode Constructor
        /// </summary>
        /// <param name="Bounds">
        ///     The bounds of the current screen to take up all of the screen
        /// </param>
        /// <param name="firstPictureDetails">
        ///     A tuple containing the image to display in the form, and the caption to display
        /// </param>
        public ScreenSaverForm(Rectangle Bounds, Tuple<Image, string> firstPictureDetails)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                InitializeComponent();
                // The cursor is hidden only by the full-screen constructors. Preview mode leaves
                // it alone.
                Cursor.Hide();
                this.Bounds = Bounds;
                // A first picture whose preview could not be read comes as null: the form starts
                // empty until the next change.
                pictureBox1.BackgroundImage = firstPictureDetails?.Item1;
                currentCaption = firstPictureDetails?.Item2;
                pictureBox1.Show();
            }
            catch (Exception e)
            {
                log.Error("Exception occurred when constructing form for Full Screen mode", e);
                // A bare throw rethrows after logging and keeps the original stack trace. The same
                // pattern is used throughout.
                throw;
            }
        }

        /// <summary>
        ///     The Full Screen trial mode Constructor.  This is handled seperately because we don't have a picture resource
        ///     available to
        ///     us in the same way that we would for the other screen savers.  So we don't want to do a changePicture(), which would
        ///     be
        ///     the alternative way to do this.  So we have a seperately called constructor to display the trial expired message for
        ///     screen
        ///     saver preview mode, and another for full screen mode.
        /// </summary>
        /// <param name="Bounds">
        ///     The bounds of the current screen to take up all of the screen
        /// </param>
        public ScreenSaverForm(Rectangle Bounds)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                InitializeComponent();
                Cursor.Hide();
                this.Bounds = Bounds;
                // The expired notice shows no picture. It relies on trialExpired to draw the
                // caption even when captions are turned off.
                pictureBox1.BackgroundImage = null;
                currentCaption =
                    "Your LRDisplay trial has now expired.  Don't worry! You can quickly grab a licence from www.screensaver-licences.example";
                pictureBox1.Show();
                trialExpired = true;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred when constructing form for Full Screen mode with trial expired", e);
                throw;
            }
        }

        /// <summary>
        ///     The Windows Preview mode Constructor
        /// </summary>
        /// <param name="PreviewWndHandle">
        ///     The window handle to use as our parent window.
        /// </param>
        /// <param name="firstPictureDetails">
        ///     A tuple containing the image to display in the form, and the caption to display
        /// </param>
        public ScreenSaverForm(IntPtr PreviewWndHandle, Tuple<Image, string> firstPictureDetails)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                InitializeComponent();
                pictureBox1.BackgroundImage = firstPictureDetails?.Item1;
                currentCaption = firstPictureDetails?.Item2;
                SetParent(Handle, PreviewWndHandle);
                // -16 is GWL_STYLE and 0x40000000 is WS_CHILD. After SetParent, the form becomes a
                // child window, so it is clipped to the preview window and moves with it. OR-ing
                // keeps the existing style bits, and this must run after InitializeComponent,
                // because reading Handle creates the window.
                SetWindowLong(Handle, -16, new IntPtr(GetWindowLong(Handle, -16) | 0x40000000));
                Rectangle ParentRect;
                // GetClientRect fills a RECT (left, top, right, bottom) into a Rectangle (X, Y,
                // Width, Height). This lines up only because a client rect always has left and top
                // of 0, so right and bottom come out as the width and height.
                GetClientRect(PreviewWndHandle, out ParentRect);
                Size = ParentRect.Size;
                pictureBox1.Size = ParentRect.Size;
                // After SetParent, this location is relative to the preview window's client area,
                // not the screen.
                Location = new Point(0, 0);
                previewMode = true;
                previewWindowHandle = PreviewWndHandle;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred when constructing form for Preview mode", e);
                throw;
            }
        }

        /// <summary>
        ///     The Windows Preview trial mode Constructor.  This is handled seperately because we don't have a picture resource
        ///     available to
        ///     us in the same way that we would for the other screen savers.  So we don't want to do a changePicture(), which would
        ///     be
        ///     the alternative way to do this.  So we have a seperately called constructor to display the trial expired message for
        ///     screen
        ///     saver preview mode, and another for full screen mode.
        /// </summary>
        /// <param name="PreviewWndHandle">
        ///     The window handle to use as our parent window.
        /// </param>
        public ScreenSaverForm(IntPtr PreviewWndHandle)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                InitializeComponent();
                // The preview paint path never draws captions, so this caption is stored but not
                // shown. Only the image tells the user.
                pictureBox1.BackgroundImage = Resources.Trial_Expired;
                currentCaption = "LRDisplay trial expired";
                SetParent(Handle, PreviewWndHandle);
                SetWindowLong(Handle, -16, new IntPtr(GetWindowLong(Handle, -16) | 0x40000000));
                Rectangle ParentRect;
                GetClientRect(PreviewWndHandle, out ParentRect);
                Size = ParentRect.Size;
                pictureBox1.Size = ParentRect.Size;
                Location = new Point(0, 0);
                previewMode = true;
                previewWindowHandle = PreviewWndHandle;
                trialExpired = true;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred when constructing form for Preview mode and trial expired", e);
                throw;
            }
        }

        #endregion

        #region API Calls

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out Rectangle lpRect);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetParent(IntPtr hWnd);

        #endregion //API

        #region Private Methods

        private void ScreenSaverForm_Load(object sender, EventArgs e)
        {
            // Setting TopMost again on Load keeps the full-screen form above other windows once it
            // is shown.
            TopMost = true; //Ensure the window is on top of all other forms.
        }

        /// <summary>
        ///     Allows us to cycle the image and caption in the form with each call of the timer.
        /// </summary>
        /// <param name="pictureTuple">
        ///     A tuple containing the image to display in the form, and the caption to display
        /// </param>
        public void changePicture(Tuple<Image, string> pictureTuple)
        {
            try
            {
                //Check to see if our parent is still running - if not shut ourselves down.
                if (previewMode && GetParent(Handle) != previewWindowHandle)
                    Application.Exit();
                // A null tuple throws here. It is logged and rethrown to the caller.
                pictureBox1.BackgroundImage = pictureTuple.Item1;
                currentCaption = pictureTuple.Item2;
                Invalidate();
            }
            catch (Exception e)
            {
                log.Error("Exception occurred while changing the picture as requested by the changeController", e);
                throw;
            }
        }

        /// <summary>
        ///     To kill the app when the user presses a key
        /// </summary>
        /// <param name="sender">Standard sender object</param>
        /// <param name="e">EventArgs object</param>
        private void ScreenSaverForm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Kill ends the process at once, without closing forms or running later handlers.
                // Input is ignored in preview mode so the hosting dialog keeps control.
                if (!previewMode)
                    Process.GetCurrentProcess().Kill(); //Code to kill the app
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred when handling key press", ex);
                throw;
            }
        }

        /// <summary>
        ///     To kill the app when the user clicks the mouse
        /// </summary>
        /// <param name="sender">Standard sender object</param>
        /// <param name="e">MouseEventArgs object</param>
        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // This follows the same rule as a key press: any click ends full-screen mode, and
            // preview mode ignores it.
            if (!previewMode)
                Process.GetCurrentProcess().Kill(); //Code to kill the app
        }

        /// <summary>
        ///     To kill the app when the user moves the mouse and handle the preview mode when the screen saver control window
        ///     closes.
        /// </summary>
        /// <param name="sender">Standard sender object</param>
        /// <param name="e">MouseEventArgs object</param>
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (!previewMode)
                {
                    // mouselocation starts as Point.Empty, so the first MouseMove, which can
                    // arrive without real movement, only records the position. Later moves close
                    // the saver when they travel more than 5 pixels on either axis. A pointer at
                    // exactly (0,0) reads as empty again, so the next move is only recorded.
                    if (!mouselocation.IsEmpty)
                        // Terminate if mouse is moved a significant distance
                        if (Math.Abs(mouselocation.X - e.X) > 5 || Math.Abs(mouselocation.Y - e.Y) > 5)
                            Process.GetCurrentProcess().Kill();

                    //Update current mouse location
                    mouselocation = e.Location;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred while handling a mouse move", ex);
                throw;
            }
        }

        /// <summary>
        ///     An event handler that paints the caption over the current image. Long captions are
        ///     word wrapped, and an optional rounded background is drawn behind the caption at the
        ///     top or bottom of the screen.
        /// </summary>
        /// <param name="sender">Standard sender object</param>
        /// <param name="e">PaintEventArgs object</param>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                // Captions are drawn when the setting allows it, or always once the trial has
                // expired. They are never drawn in preview mode, however they are set.
                if (Settings.Default.showCaption || trialExpired)
                    if (!String.IsNullOrEmpty(currentCaption) && !previewMode)
                    {
                        using (var stringFormat = new StringFormat())
                        {
                            var textSize = e.Graphics.MeasureString(currentCaption, Settings.Default.captionFont);
                            var captionlines = new StringCollection();

                            //Word wrap the caption if it is too long.
                            // The wrap width is the box's, whatever part of it is being repainted.
                            if (textSize.Width > ClientRectangle.Width*Settings.Default.captionBorderOffset)
                            {
                                var captionWords = currentCaption.Split(' ');
                                var captionLine = "";
                                foreach (var captionWord in captionWords)
                                {
                                    // captionLine always carries a trailing space, so the
                                    // candidate line is trimmed before it is measured against the
                                    // limit.
                                    if (
                                        e.Graphics.MeasureString((captionLine + captionWord).Trim(),
                                            Settings.Default.captionFont).Width >
                                        ClientRectangle.Width*Settings.Default.captionBorderOffset)
                                    {
                                        // If a single word is wider than the limit, no wrapping
                                        // can fit it. The whole caption is replaced by a fixed
                                        // message and the loop stops.
                                        if (
                                            e.Graphics.MeasureString(captionWord.Trim(),
                                                Settings.Default.captionFont).Width >
                                            ClientRectangle.Width*Settings.Default.captionBorderOffset)
                                        {
                                            captionlines.Clear();
                                            captionlines.Add("Caption word was too long");
                                            // Clearing the line here stops the check after the
                                            // loop from appending a partial line under the fixed
                                            // message.
                                            captionLine = "";
                                            break;
                                        }
                                        captionlines.Add(captionLine.Trim());
                                        captionLine = captionWord + " ";
                                    }
                                    else
                                    {
                                        captionLine += captionWord + " ";
                                    }
                                }
                                // Adds the words still pending after the last break. A line is
                                // flushed only when the next word overflows, so without this the
                                // final line would be lost.
                                if (captionLine.Length != 0)
                                    captionlines.Add(captionLine.Trim());

                                // The block width becomes the widest line. The height is the first
                                // line's height times the line count, which assumes every line
                                // measures the same height.
                                textSize = e.Graphics.MeasureString(captionlines[0],
                                    Settings.Default.captionFont);
                                foreach (string captionLineToMeasure in captionlines)
                                {
                                    if (
                                        e.Graphics.MeasureString(captionLineToMeasure,
                                            Settings.Default.captionFont).Width >
                                        textSize.Width)
                                        textSize.Width =
                                            e.Graphics.MeasureString(captionLineToMeasure,
                                                Settings.Default.captionFont).Width;
                                }
                                textSize.Height = textSize.Height*captionlines.Count;
                            }
                            else
                            {
                                captionlines.Add(currentCaption);
                            }
                            if (Settings.Default.showCaptionBackground)
                            {
                                Rectangle captionRect;
                                if (Settings.Default.captionPosition)
                                {
                                    // The backdrop is centred horizontally, 10 pixels below the
                                    // top. For example, a client width of 1080 and text 400 wide
                                    // give x = 340.
                                    captionRect = new Rectangle((int) Math.Round(((ClientRectangle.Width - textSize.Width)/2)), 10,
                                        (int) Math.Round(textSize.Width), (int) textSize.Height);
                                }
                                else
                                {
                                    // The backdrop sits 10 pixels above the bottom. For example, a
                                    // client height of 1020 and a 60 pixel text block give y =
                                    // 950.
                                    captionRect = new Rectangle((int) Math.Round(((ClientRectangle.Width - textSize.Width)/2)),
                                        (int) (ClientRectangle.Height - textSize.Height - 10), (int) Math.Round(textSize.Width),
                                        (int) textSize.Height);
                                }
                                // Color.FromArgb needs captionBackgroundOpacity between 0 and 255,
                                // or it throws. The 10 is the corner radius.
                                using (var captionBackgroundBrush = new SolidBrush(
                                        Color.FromArgb(Settings.Default.captionBackgroundOpacity,
                                            Settings.Default.captionBackgroundColour)))
                                    FillRoundedRectangle(e.Graphics, captionRect, captionBackgroundBrush, 10);
                            }

                            stringFormat.Alignment = StringAlignment.Near;

                            var captionFontBrush = new SolidBrush(Color.FromArgb(Settings.Default.captionFontOpacity, Settings.Default.captionFontColour));
                            int lineDisplayCount = captionlines.Count;
                            int captionLocation = 0;
                            if (Settings.Default.captionPosition)
                            {
                                // captionLocation marks the bottom edge of the text block. At the
                                // top it is 10 plus the block height, so a 60 pixel block gives
                                // 70.
                                captionLocation = 10 + (int)textSize.Height;
                            }
                            else
                            {
                                // At the bottom, the block ends 10 pixels above the form's lower
                                // edge. For example, a height of 1020 gives 1010.
                                captionLocation = ClientRectangle.Height - 10;
                            }
                            foreach (string display in captionlines)
                            {
                                // Each line is drawn at captionLocation minus its height times the
                                // lines still to draw, counting the current line. Three 20 pixel
                                // lines at the bottom of a 1020 high form land at 950, 970 and
                                // 990. The x matches the backdrop's left edge.
                                e.Graphics.DrawString(display,
                                    Settings.Default.captionFont,
                                    captionFontBrush,
                                    (ClientRectangle.Width - textSize.Width)/2,
                                    captionLocation -
                                    (int)e.Graphics.MeasureString(display, Settings.Default.captionFont).Height * lineDisplayCount,
                                    stringFormat);
                                lineDisplayCount--;
                            }
                            captionFontBrush.Dispose();
                        }
                    }
            }
            catch (Exception ex)
            {
                log.Error("Exception whilst painting the next image and caption. Current caption = " + currentCaption,
                    ex);
                throw;
            }
        }

        private static void FillRoundedRectangle(Graphics graphics, Rectangle rectangle, Brush brush, int radius)
        {
            try
            {
                if (graphics == null)
                    throw new ArgumentNullException("graphics");
                // Smoothing is switched to antialiasing just for the fill and then put back, so
                // later drawing on the same Graphics keeps its previous mode.
                SmoothingMode oldSmoothingMode = graphics.SmoothingMode;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using (GraphicsPath graphicsPath = RoundedRectangle(rectangle, radius))
                    graphics.FillPath(brush, graphicsPath);
                graphics.SmoothingMode = oldSmoothingMode;
            }
            catch (Exception ex)
            {
                log.Error("Exception whilst drawing a filled rounded rectangle.", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds a closed rounded outline clockwise from the top edge. Each corner arc sits in a
        /// square one diameter wide, and the path joins each line end to the next arc start. A
        /// rectangle narrower or shorter than twice the diameter makes the straight edges run
        /// backwards.
        /// </summary>
        private static GraphicsPath RoundedRectangle(Rectangle r, int radius)
        {
            try
            {
                var graphicsPath = new GraphicsPath();

                int diameter = radius*2;

                graphicsPath.AddLine((r.Left + diameter), r.Top, (r.Right - diameter), r.Top);
                graphicsPath.AddArc(Rectangle.FromLTRB(r.Right - diameter, r.Top, r.Right, r.Top + diameter), -90, 90);

                graphicsPath.AddLine(r.Right, (r.Top + diameter), r.Right, (r.Bottom - diameter));
                graphicsPath.AddArc(Rectangle.FromLTRB((r.Right - diameter), (r.Bottom - diameter), r.Right, r.Bottom), 0,
                    90);

                graphicsPath.AddLine((r.Right - diameter), r.Bottom, (r.Left + diameter), r.Bottom);
                graphicsPath.AddArc(Rectangle.FromLTRB(r.Left, (r.Bottom - diameter), (r.Left + diameter), r.Bottom), 90, 90);

                graphicsPath.AddLine(r.Left, (r.Bottom - diameter), r.Left, (r.Top + diameter));
                graphicsPath.AddArc(Rectangle.FromLTRB(r.Left, r.Top, (r.Left + diameter), (r.Top + diameter)), 180, 90);

                graphicsPath.CloseFigure();

                return graphicsPath;
            }
            catch (Exception ex)
            {
                log.Error("Exception whilst drawing a rounded rectangle.", ex);
                throw;
            }
        }

        /// <summary>
        ///     Accepts a string containing a number and removes any trailing ".0" - Accepts an unrounded
        ///     string as a parameter.  This is useful for removing any ".0"'s that occur after using
        ///     decimal.Round().
        /// </summary>
        /// <param name="unroundedString">A string containing a number that is to be rounded.</param>
        /// <returns>Returns the string passed in after smart rounding to one decimal place.</returns>
        private static string SmartRoundingString(string unroundedString)
        {
            try
            {
                //Firstly round the string passed in to one decimal place using the invariant culture
                unroundedString =
                    Math.Round(Decimal.Parse(unroundedString, CultureInfo.InvariantCulture), 1,
                        MidpointRounding.AwayFromZero)
                        .ToString(CultureInfo.InvariantCulture);

                //Now we need to check if the string contains a ".0" at the end of it and remove it if neccersary.
                if (unroundedString.Length >= 3)
                {
                    if (unroundedString.Substring(unroundedString.Length - 2, 2) == ".0")
                    {
                        unroundedString = unroundedString.Substring(0, (unroundedString.Length - 2));
                    }
                }
                return unroundedString;
            }
            catch (Exception ex)
            {
                log.Error("Exception whilst rounding a string containing a number to one decimal place. - " +
                          "Unrounded string = " +
                          unroundedString, ex);
                throw;
            }
        }

        #endregion

        #region Fields

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Point mouselocation;
        private bool previewMode;
        private string currentCaption;
        private bool trialExpired;
        /// <summary>
        /// This holds the handle given at construction. changePicture compares the current parent
        /// against it to detect that the host has closed.
        /// </summary>
        private IntPtr previewWindowHandle;
        private IContainer components;


        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion //Dispose

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (ScreenSaverForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(1080, 1020);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseClick);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            // 
            // ScreenSaverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(1080, 1020);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScreenSaverForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ScreensaverForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ScreenSaverForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ScreenSaverForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion //Windows Form Designer generated code

        private PictureBox pictureBox1;
    }
}
