/*
 * Describes a page's size, margins, resolution, unit and orientation, and keeps a shared table of
 * predefined formats that static properties expose. Properties are read-only from outside.
 * Normalize, which is internal to the assembly, returns a copy whose margins follow the
 * orientation and whose lengths are in inches.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.RdlcPrinting
{
    public class PageSetup {
        /// <summary>
        /// bu verinler kağıt teknolojisinin gelişmesiyle çok yanlışlar olabilir.
        /// Önemli olan predefined formatın kullanıldığı ve mümkünse Resolution bilgilerinin dolu olmasıdır.
        /// BU değişirse ciddi rapor bozuklukları olabilir.
        /// </summary>
        public static readonly IDictionary<Predefined, PageSetup> Formats = new Dictionary<Predefined, PageSetup> {
            { Predefined.ReceiptConfig, new PageSetup(10.00, 3.14, 0, 0, 0, 0, Metric.Inch, PageOrientation.Portrait, 1, 1, Predefined.ReceiptConfig)},
            { Predefined.CardConfig, new PageSetup(2.12, 3.38, 0, 0, 0, 0, Metric.Inch, PageOrientation.Landscape, 1, 1, Predefined.CardConfig)},
            { Predefined.A4, new PageSetup(11.69, 8.27, 0.25, 0.25, 0.25, 0.25, Metric.Inch, PageOrientation.Portrait, 1, 1, Predefined.A4)},
            { Predefined.TurkeyInvoice, new PageSetup(30.48, 21.59, 0, 0, 0, 0, Metric.Cm, PageOrientation.Portrait, 1, 1, Predefined.TurkeyInvoice)},
        };
        /// <summary>
        /// Custom is the constructor default and has no entry in Formats.
        /// </summary>
        public enum Predefined {
            ReceiptConfig,
            CardConfig,
            A4,
            TurkeyInvoice, Custom
        }
        
        public static PageSetup ReceiptConfig { get { return Formats[Predefined.ReceiptConfig]; } }
        public static PageSetup CardConfig { get { return Formats[Predefined.CardConfig]; } }
        public static PageSetup A4 { get { return Formats[Predefined.A4]; } }
        public static PageSetup TurkeyInvoice { get { return Formats[Predefined.TurkeyInvoice]; } }

        /// <summary>
        /// Margin arguments arrive as top, bottom, left, right, unlike the property order. Values
        /// are stored unchecked in the given Metric.
        /// </summary>
        public PageSetup(
            double h, double w, double top, double bottom, double left, double right,
            Metric m, PageOrientation po,
            double resolutionX, double resolutionY, 
            Predefined format = Predefined.Custom) {
            Height = h;
            Width = w;
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            Metric = m;
            Orientation = po;
            ResoulutionWidth = resolutionX;
            ResoulutionHeight = resolutionY;
            PredefinedFormat = format;
        }

        public Metric Metric { get; private set; }
        public double Height { get; private set; }
        public double Width { get; private set; }
        public double Top { get; private set; }
        public double Bottom { get; private set; }
        public double Left { get; private set; }
        public double Right { get; private set; }
        public double ResoulutionWidth { get; private set; }
        public double ResoulutionHeight { get; private set; }
        public PageOrientation Orientation { get; private set; }
        public Predefined PredefinedFormat{ get; private set; }
        /// <summary>
        /// Returns a shallow copy and leaves this instance unchanged. For Landscape, top and left
        /// swap and bottom and right swap, while Height and Width keep their values.
        /// </summary>
        internal PageSetup Normalize() {
            var rv = (PageSetup)MemberwiseClone();
            if (Orientation == PageOrientation.Landscape) {
                rv.Top = Left;
                rv.Bottom = Right;
                rv.Left = Top;
                rv.Right = Bottom;
                rv.ResoulutionWidth = ResoulutionWidth;
                rv.ResoulutionHeight = ResoulutionHeight;
            }

            // Margins, resolutions, Height and Width are divided, and the result is in inches.
            if (Metric == Metric.Cm) {
                // Example: TurkeyInvoice's 30.48 by 21.59 cm becomes 12 by 8.5 inches. Metric is
                // then set to Inch so the copy's values match its unit.
                rv.Left = Cm2Inch(rv.Left);
                rv.Right = Cm2Inch(rv.Right);
                rv.Top = Cm2Inch(rv.Top);
                rv.Bottom = Cm2Inch(rv.Bottom);
                rv.ResoulutionWidth = Cm2Inch(rv.ResoulutionWidth);
                rv.ResoulutionHeight = Cm2Inch(rv.ResoulutionHeight);
                rv.Height = Cm2Inch(Height);
                rv.Width = Cm2Inch(Width);
                rv.Metric = Metric.Inch;
            }
            return rv;
        }
        /// <summary>
        /// One inch is exactly 2.54 cm.
        /// </summary>
        private static double Cm2Inch(double cm) { return cm / 2.54; }
    }
}
