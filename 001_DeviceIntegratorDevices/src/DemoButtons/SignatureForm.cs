/*
 * Shows a window that mirrors a USB signature pad and captures a signature from it. The
 * constructor connects, renders a prompt with OK and Clear buttons into a bitmap and writes that
 * bitmap to the pad's screen. Each pen report reaches onPenData, which fires a button when the
 * point lands on one. Otherwise it records the sample in m_penData and draws the stroke both on
 * the form and into m_bitmap. Form2_Paint and GetImage rebuild strokes from m_penData, treating
 * samples with sw of zero as breaks. ClearScreen resets everything to the initial image, and
 * FormClose stops inking and disconnects.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using wgssSTU;

namespace DemoButtons
{
    public class SignatureForm : Form
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Describes a button drawn on the pad's screen; Bounds are in pad screen pixels, the space
        /// that tabletToScreen and clientToScreen map into.
        /// </summary>
        private struct Button
        {
            public Rectangle Bounds;
            public String Text;
            public EventHandler Click;
            public void PerformClick()
            {
                // Passes the struct itself, boxed, as sender and null as event args; the two
                // handlers wired in the constructor ignore both.
                Click.Invoke(this, null);
            }
        };
        
        /// <summary>
        /// Time of the last accepted OK press; presses within 2000 ms of it are dropped, so the run
        /// of pen reports that keeps landing on the button raises the event once.
        /// </summary>
        private DateTime? lastOkButtonClick = null;
        /// <summary>
        /// Same 2000 ms window for Clear, checked separately for the flash and for raising
        /// ClearButtonClick.
        /// </summary>
        private DateTime? lastClearButtonClick = null;
        
        public event EventHandler OkButtonClick;
        private delegate void ButtonClick();

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        public void OnOkButtonClick(EventArgs e)
        {
            EventHandler handler = OkButtonClick;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler ClearButtonClick;
        public void OnClearButtonClick(EventArgs e)
        {
            EventHandler handler = ClearButtonClick;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Set true only at the end of a successful constructor and false again in FormClose; when
        /// the connection fails most fields stay unset, so callers should check this first.
        /// </summary>
        public bool IsTabletConnected { get; private set; }

        /// <summary>
        /// Null when the connection failed or after a report exception; FormClose checks for that
        /// before touching the pad.
        /// </summary>
        private Tablet m_tablet;
        private readonly ICapability m_capability;
        private readonly IInformation m_information;
        private readonly Pen m_penInk;
        /// <summary>
        /// Stroke state: 0 while the pen is up and -1 while it is down and inking.
        /// </summary>
        private int m_isDown;
        /// <summary>
        /// Every recorded sample in tablet coordinates, in arrival order, including the pen-up
        /// sample that follows ink and marks the end of a stroke; set to null after a report
        /// exception.
        /// </summary>
        private List<IPenData> m_penData;
        /// <summary>
        /// Index 0 is OK and index 1 is Clear; Highlight and Restore take these indices.
        /// </summary>
        private readonly Button[] m_btns;
       
        /// <summary>
        /// Pad screen image as currently shown, including ink and any highlighted button; replaced
        /// by a fresh copy of init_bitmap on clear.
        /// </summary>
        private Bitmap m_bitmap;
        /// <summary>
        /// Prompt and buttons without ink, kept so ClearScreen can restore the pad without
        /// redrawing anything.
        /// </summary>
        private readonly Bitmap init_bitmap;
        private readonly byte m_encodingMode;
        /// <summary>
        /// Encoded form of m_bitmap as last written to the pad; init_bitmapData holds the encoded
        /// blank screen.
        /// </summary>
        private byte[] m_bitmapData;
        private readonly byte[] init_bitmapData;
        private IContainer components;

        /// <summary>
        /// Returns the live bitmap, not a copy; ClearScreen swaps in a new instance, so a caller
        /// holding the old one keeps the old ink.
        /// </summary>
        public Bitmap GetBitmap()
        {
            return m_bitmap;
        }

        
        /// <summary>
        /// Scales a tablet coordinate to the form's client area; for example, with tabletMaxX 9600
        /// and a 284-pixel-wide client, x = 4800 maps to 142.
        /// </summary>
        private PointF tabletToClient(IPenData penData)
        {
            return new PointF(penData.x * ClientSize.Width / m_capability.tabletMaxX,
                              penData.y * ClientSize.Height / m_capability.tabletMaxY);
        }

        /// <summary>
        /// Scales tablet coordinates to pad screen pixels, the space that button bounds and
        /// m_bitmap use; for example, tabletMaxX 9600 and screenWidth 800 turn x = 4800 into 400.
        /// </summary>
        private Point tabletToScreen(IPenData penData)
        {
            return Point.Round(new PointF(penData.x * m_capability.screenWidth / m_capability.tabletMaxX,
                                          penData.y * m_capability.screenHeight / m_capability.tabletMaxY));
        }

        /// <summary>
        /// Maps a mouse point on the form to pad screen pixels so a mouse click can press the same
        /// buttons as the pen; client width 284 and screenWidth 800 turn X 142 into 400.
        /// </summary>
        private Point clientToScreen(Point pt)
        {
            return Point.Round(new PointF(pt.X * m_capability.screenWidth / ClientSize.Width,
                                          pt.Y * m_capability.screenHeight / ClientSize.Height));
        }


        /// <summary>
        /// Connects to the pad and shows the display text with the OK and Clear buttons on it.
        /// When the pad does not connect, IsTabletConnected stays false and nothing is written.
        /// </summary>
        public SignatureForm(IUsbDevice usbDevice, string title, string displayText)
        {
            // Runs first so the designer defaults are set; the title passed in then replaces the
            // Text that InitializeComponent assigns.
            InitializeComponent();
            Text = title;
            m_penInk = new Pen(Color.DarkBlue, 2F);
            m_penData = new List<IPenData>();

            m_tablet = new Tablet();
            // Any nonzero result counts as a failure, and returning here leaves the capability,
            // buttons and images unset.
            int connectResult = m_tablet.usbConnect(usbDevice, true);
            if (connectResult != 0)
            {
                Logger.Error("Failed to connect to the signature pad {0} (result {1})", usbDevice?.fileName, connectResult);
                m_tablet = null;
                return;
            }

            m_capability = m_tablet.getCapability();
            m_information = m_tablet.getInformation();
            m_encodingMode = 0; // monochrome, matching the images flattened without colour

            // Buttons share the bottom fifth of the pad's screen: OK left (index 0), Clear right (index 1).
            int buttonHeight = m_capability.screenHeight / 5;
            int buttonWidth = m_capability.screenWidth / 2;
            // Example: an 800 x 480 screen gives two 400 x 96 buttons starting at y 384. The -1 on
            // width and height makes the outlines end at x 399 and 799 and at y 479, inside the
            // screen rather than one pixel past it.
            int buttonTop = m_capability.screenHeight - buttonHeight;
            m_btns = new Button[2];
            m_btns[0] = new Button { Bounds = new Rectangle(0, buttonTop, buttonWidth - 1, buttonHeight - 1), Text = "OK", Click = btnOk_Click };
            m_btns[1] = new Button { Bounds = new Rectangle(buttonWidth, buttonTop, buttonWidth - 1, buttonHeight - 1), Text = "Clear", Click = btnClear_Click };

            init_bitmap = new Bitmap(m_capability.screenWidth, m_capability.screenHeight, PixelFormat.Format32bppRgb);
            using (Graphics g = Graphics.FromImage(init_bitmap))
            using (Font textFont = new Font(FontFamily.GenericSansSerif, buttonHeight / 3f, GraphicsUnit.Pixel))
            using (Font btnFont = new Font(FontFamily.GenericSansSerif, buttonHeight / 2f, GraphicsUnit.Pixel))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.Clear(Color.White);
                // The prompt is centred in a band at the top that is as tall as one button.
                g.DrawString(displayText, textFont, Brushes.Black, new RectangleF(0, 0, m_capability.screenWidth, buttonHeight), sf);
                foreach (Button btn in m_btns)
                {
                    g.DrawRectangle(Pens.Black, btn.Bounds);
                    g.DrawString(btn.Text, btnFont, Brushes.Black, btn.Bounds, sf);
                }
            }

            // Round-trips the bitmap through PNG so the pad helper can resize and flatten it, at
            // the pad's own screen size, into the byte array that writeImage takes.
            ProtocolHelper protocolHelper = new ProtocolHelperClass();
            using (MemoryStream ms = new MemoryStream())
            {
                init_bitmap.Save(ms, ImageFormat.Png);
                init_bitmapData = (byte[])protocolHelper.resizeAndFlatten(ms.ToArray(), 0, 0, (uint)init_bitmap.Width,
                                                        (uint)init_bitmap.Height, m_capability.screenWidth,
                                                        m_capability.screenHeight, false, wgssSTU.Scale.Scale_Fit);
            }
            // Working copies start equal to the initial image; later highlights and ink change
            // only these.
            m_bitmap = new Bitmap(init_bitmap);
            m_bitmapData = (byte[])init_bitmapData.Clone();
            m_tablet.writeImage(m_encodingMode, init_bitmapData);

            // Event handlers are attached only after the buttons and first image exist, because
            // onPenData and the button handlers read both.
            m_tablet.onPenData += onPenData;
            m_tablet.onGetReportException += onGetReportException;
            m_tablet.setInkingMode(1);
            IsTabletConnected = true;
        }

        /// <summary>
        /// Tries to write the blank screen to the pad but resets local state even when that write
        /// fails, so the form, m_bitmap and the recorded samples start over together.
        /// </summary>
        public void ClearScreen()
        {
            try
            {
                try
                {
                    m_tablet.writeImage(m_encodingMode, init_bitmapData);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to write image (clear screen)");
                }

                m_bitmap = new Bitmap(init_bitmap);
                // Copies into the existing array instead of assigning init_bitmapData, so the
                // working data and the blank reference never share one array.
                Array.Copy(init_bitmapData, m_bitmapData, init_bitmapData.Length);
                m_penData.Clear();
                m_isDown = 0;
                // Repaints the form; with m_penData now empty, Form2_Paint draws no ink.
                Invalidate();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to clear screen");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Logger.Info("Wacom btnOk_Click");
            // Accepts the press only when none was accepted in the last 2000 ms; the flash and the
            // event both sit inside this check.
            if(!lastOkButtonClick.HasValue || (DateTime.Now - lastOkButtonClick.Value).TotalMilliseconds > 2000) {
                Highlight(0);
                // Keeps the inverted button on the pad for about 100 ms before Restore, blocking
                // the thread that delivered the press meanwhile.
                System.Threading.Thread.Sleep(100);
                Restore(0);
                lastOkButtonClick = DateTime.Now;

                Logger.Info("Wacom btnOk_Click 1");
                // Handler exceptions are logged and swallowed, so they do not propagate back into
                // the pen report callback or the mouse handler.
                try
                {
                    OnOkButtonClick(EventArgs.Empty);
                    Logger.Info("Wacom btnOk_Click 2");
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                }
            }
        }

        /// <summary>
        /// Redraws button i white, with a black outline and label, into m_bitmap, then re-encodes
        /// the whole bitmap with its ink and writes it to the pad.
        /// </summary>
        private void Restore(int i)
        {
            Graphics g = Graphics.FromImage(m_bitmap);
            using (Font btnFont = new Font(FontFamily.GenericSansSerif, m_btns[0].Bounds.Height / 2f, GraphicsUnit.Pixel))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                using (SolidBrush brush = new SolidBrush(Color.White))
                {
                    g.FillRectangle(brush, m_btns[i].Bounds);
                    g.DrawRectangle(Pens.Black, m_btns[i].Bounds);
                    g.DrawString(m_btns[i].Text, btnFont, Brushes.Black, m_btns[i].Bounds, sf);
                    ProtocolHelper protocolHelper = new ProtocolHelperClass();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        m_bitmap.Save(ms, ImageFormat.Png);
                        m_bitmapData = (byte[])protocolHelper.resizeAndFlatten(ms.ToArray(), 0, 0, (uint)m_bitmap.Width,
                                                                (uint)m_bitmap.Height, m_capability.screenWidth,
                                                                m_capability.screenHeight, false, wgssSTU.Scale.Scale_Fit);
                        protocolHelper = null; // force a garbage collection if our COM object is on the same thread
                        m_tablet.writeImage(m_encodingMode, m_bitmapData);
                    }
                }
            }
        }

        /// <summary>
        /// Draws button i inverted, black with white text, into m_bitmap and writes the whole
        /// re-encoded image to the pad; Restore undoes it.
        /// </summary>
        private void Highlight(int i)
        {
            Graphics g = Graphics.FromImage(m_bitmap);
            // Font height is half the button height, the same rule used at construction, so the
            // highlighted label matches the original.
            using (Font btnFont = new Font(FontFamily.GenericSansSerif, m_btns[0].Bounds.Height / 2f, GraphicsUnit.Pixel))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                g.DrawRectangle(Pens.Black, m_btns[i].Bounds);
                using (SolidBrush brush = new SolidBrush(Color.Black))
                {
                    g.FillRectangle(brush, m_btns[i].Bounds);
                    g.DrawString(m_btns[i].Text, btnFont, Brushes.White, m_btns[i].Bounds, sf);
                    g.Dispose();
                    ProtocolHelper protocolHelper = new ProtocolHelperClass();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        m_bitmap.Save(ms, ImageFormat.Png);
                        m_bitmapData = (byte[])protocolHelper.resizeAndFlatten(ms.ToArray(), 0, 0, (uint)m_bitmap.Width,
                                                                (uint)m_bitmap.Height, m_capability.screenWidth,
                                                                m_capability.screenHeight, false, wgssSTU.Scale.Scale_Fit);
                        protocolHelper = null; // force a garbage collection if our COM object is on the same thread
                        m_tablet.writeImage(m_encodingMode, m_bitmapData);
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing when no ink has been recorded. Otherwise the screen is cleared on every
        /// press, but the flash and ClearButtonClick happen at most once per 2000 ms window. The
        /// timestamp is updated only after both checks, so the two checks agree.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            if (m_penData.Count != 0)
            {
                if(!lastClearButtonClick.HasValue || (DateTime.Now - lastClearButtonClick.Value).TotalMilliseconds > 2000) {
                    Highlight(1);
                    System.Threading.Thread.Sleep(100);
                    Restore(1);
                }

                ClearScreen();
                if (!lastClearButtonClick.HasValue || (DateTime.Now - lastClearButtonClick.Value).TotalMilliseconds > 2000) {
                    lastClearButtonClick = DateTime.Now;
                    OnClearButtonClick(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Turns inking off, blanks the pad screen and disconnects, but only while a tablet is
        /// still held; the ink pen is disposed either way, so the form should not draw after this.
        /// </summary>
        public void FormClose()
        {
            if (m_tablet != null)
            {
                m_tablet.setInkingMode(0);

                m_tablet.setClearScreen();

                m_tablet.disconnect();

                IsTabletConnected = false;
            }
            m_penInk.Dispose();
        }

      
        /// <summary>
        /// When getException throws, the user is shown the message, the pad is dropped and
        /// m_penData is nulled, which makes getCapability and getInformation return null before the
        /// form closes.
        /// </summary>
        private void onGetReportException(ITabletEventsException tabletEventsException)
        {
            try
            {
                tabletEventsException.getException();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);

                m_tablet.disconnect();
                m_tablet = null;
                m_penData = null;

                Close();
            }
        }

        private void onPenData(IPenData penData)
        {
            // The button hit test runs in pad screen pixels on every report, before the sw contact
            // check below.
            Point pt = tabletToScreen(penData);
            int pressed = 0;
            for (int i = 0; i < m_btns.Length; i++)
            {
                // Bounds.Contains excludes the bottom row, so the second test also accepts points
                // on it. With top 384 and height 95, Contains covers y 384 to 478 and the extra
                // test adds y 479.
                if ((m_btns[i].Bounds.Contains(pt)) || ((m_btns[i].Bounds.Y + m_btns[i].Bounds.Height) == pt.Y
                    && pt.X >= m_btns[i].Bounds.X && pt.X < m_btns[i].Bounds.Right))
                {
                    m_btns[i].PerformClick();
                    return;
                }
            }
            
            // Nonzero sw is handled as pen contact; zero is handled as pen up.
            if (penData.sw != 0)
            {
                // On first contact m_isDown becomes -1, the inking state.
                if (m_isDown == 0)
                {
                    m_isDown = pressed > 0 ? pressed : -1;
                }

                // Joins the previous recorded sample to this one, on the form in client
                // coordinates and in m_bitmap in pad pixels; the very first sample has nothing to
                // join.
                if (m_penData.Count != 0 && m_isDown == -1)
                {
                    var lastPenData = m_penData[m_penData.Count - 1];

                    using (Graphics g = CreateGraphics())
                    {
                        // We need to enable antialiasing, so that the Draw methods below look nice.
                        g.CompositingQuality = CompositingQuality.HighQuality;
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        g.SmoothingMode = SmoothingMode.HighQuality;

                        var lastPoint = tabletToClient(lastPenData);

                        g.DrawLine(m_penInk, lastPoint, tabletToClient(penData));
                    } // using

                    // Ink kept in m_bitmap survives later Highlight and Restore calls, since those
                    // re-encode the whole bitmap.
                    using (Graphics g = Graphics.FromImage(m_bitmap))
                    {
                        g.DrawLine(m_penInk, tabletToScreen(lastPenData), tabletToScreen(penData));
                    } // using
                }

                if (m_isDown == -1)
                {
                    m_penData.Add(penData);
                }
            }
            else
            {
                // The pen was lifted, so the stroke state goes back to 0.
                if (m_isDown != 0)
                {
                    if (pressed > 0 && pressed == m_isDown)
                    {
                        m_btns[pressed - 1].PerformClick();
                    }
                    m_isDown = 0;
                }

                // The pen-up sample is kept only once ink exists; its sw of zero is what
                // Form2_Paint and GetImage use to split strokes.
                if (m_penData.Count != 0)
                {
                    m_penData.Add(penData);
                }
            }
        }

        /// <summary>
        /// Renders the recorded signature cropped to its bounding box with a 5-pixel white margin
        /// on each side; with no samples it returns a 1 x 1 bitmap.
        /// </summary>
        public Bitmap GetImage()
        {
            var points = m_penData.Select(tabletToScreen);
            if (!points.Any())
            {
                return new Bitmap(1,1);
            }

            // The minimums skip zero values. For example, X values 0, 100 and 300 give minX 100
            // and maxX 300, so the image is 210 wide and X 100 lands at 5.
            int minX = points.Where(x => x.X != 0).Min(x => x.X);
            int maxX = points.Max(x => x.X);
            int minY = points.Where(x => x.Y != 0).Min(x => x.Y);
            int maxY = points.Max(x => x.Y);

            Rectangle penDataRectangle = new Rectangle(
                0, 0,
                maxX - minX + 10,
                maxY - minY + 10);

            Bitmap image = null;
            Bitmap bitmap = null;
            SolidBrush brush = null;
            try
            {
                bitmap = new Bitmap(penDataRectangle.Width, penDataRectangle.Height);
                var g = Graphics.FromImage(bitmap);

                // We need to enable antialiasing, so that the Draw methods below look nice.
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;

                //first thing to do is create a background for our image so it isn't drawn on a transparent background
                brush = new SolidBrush(Color.White);
                g.FillRectangle(brush, 0, 0, penDataRectangle.Width, penDataRectangle.Height);


                // Each consecutive pair is joined when either sample has contact, so the pen-up
                // sample ending a stroke still gets its last segment, while two pen-up samples in
                // a row are not joined.
                for (int i = 1; i < m_penData.Count; ++i)
                {
                    PointF pt0 = tabletToScreen(m_penData[i - 1]);
                    PointF pt1 = tabletToScreen(m_penData[i]);

                    pt0 = new PointF(pt0.X - minX + 5, pt0.Y - minY + 5);
                    pt1 = new PointF(pt1.X - minX + 5, pt1.Y - minY + 5);

                    if (m_penData[i - 1].sw > 0 || m_penData[i].sw > 0)
                    {
                        g.DrawLine(m_penInk, pt0, pt1);
                    }
                }

                // Ownership moves to image and bitmap is nulled, so the finally block disposes the
                // bitmap only when drawing failed.
                image = bitmap;
                bitmap = null;
            }
            finally
            {
                if (brush != null)
                    brush.Dispose();
                if (bitmap != null)
                    bitmap.Dispose();
            }

            return image;
        }


        /// <summary>
        /// Redraws the recorded ink on the form from m_penData; a pen-up sample breaks the line,
        /// and the next contact sample starts a new one without a joining segment.
        /// </summary>
        private void Form2_Paint(object sender, PaintEventArgs e)
        {


            if (m_penData.Count != 0)
            {
                var g = e.Graphics;

                // We need to enable antialiasing, so that the Draw methods below look nice.
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;

                var haveLastPenData = false;
                PointF lastPenData = new PointF();
                for (var i = 0; i < m_penData.Count; ++i)
                {
                    if (m_penData[i].sw != 0)
                    {
                        if (!haveLastPenData)
                        {
                            haveLastPenData = true;
                            lastPenData = tabletToClient(m_penData[i]);
                        }
                        else
                        {
                            var nextPenData = tabletToClient(m_penData[i]);
                            g.DrawLine(m_penInk, lastPenData, nextPenData);
                            lastPenData = nextPenData;
                        }
                    }
                    else if(haveLastPenData)
                    {
                        haveLastPenData = false;
                    }
                }

                

            }

            
        }
        
        /// <summary>
        /// Lets a mouse click on the form press the pad's buttons by mapping the click to pad
        /// screen pixels first.
        /// </summary>
        private void Form2_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point pt = clientToScreen(e.Location);
            foreach (Button btn in m_btns)
            {
                if (btn.Bounds.Contains(pt))
                {
                    btn.PerformClick();
                    return;
                }
            }
        }
        
        /// <summary>
        /// Returns the live list, which ClearScreen empties and a report exception replaces with
        /// null.
        /// </summary>
        public List<IPenData> getPenData()
        {
            return m_penData;
        }

        /// <summary>
        /// Returns null once a report exception has nulled m_penData.
        /// </summary>
        public ICapability getCapability()
        {
            return m_penData == null ? null : m_capability;
        }

        public IInformation getInformation()
        {
            return m_penData == null ? null : m_information;
        }

        
        /// <summary>
        /// Sets the window defaults and wires Paint and MouseClick; tabletToClient and
        /// clientToScreen scale against this client size until the form is resized.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // SignatureForm
            // 
            ClientSize = new System.Drawing.Size(284, 261);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SignatureForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Signature";
            Paint += Form2_Paint;
            MouseClick += Form2_MouseClick;
            ResumeLayout(false);
        }
    }
}
