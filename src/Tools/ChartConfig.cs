/*
 * Supplies the chart settings for one run as plain read-write properties: the constructor fills in
 * every default, and nothing validates later changes.
 */
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;

namespace SYRINEX.Tools
{
    /// <summary>
    /// Holds the chart appearance settings handed to SYRINEXAsc before each series is drawn. One
    /// instance is shared by every series in a run, so a change to it carries over to every later
    /// series.
    /// </summary>
    public class ChartConfig
    {
        /// <summary>
        /// Defaults give a 1920 by 1080 image, 8-point Consolas axis labels, full anti-aliasing,
        /// high-quality text anti-aliasing and visible major and minor ticks.
        /// </summary>
        public ChartConfig()
        {
            AAStyles=AntiAliasingStyles.All;
            AAQuality =TextAntiAliasingQuality.High;
            // The grid is off by default, but GridColor is still set, so turning the grid on draws
            // it light gray.
            GridEnabled=false;
            GridColor=Color.LightGray;
            MajorTickEnabled=true;
            MinorTickEnabled=true;
            XLableFont="Consolas";
            YLableFont="Consolas";
            XLableFontSize=8;
            YLableFontSize=8;
            GraphSizeX=1920;
            GraphSizeY=1080;
            IsMarginVisible=false;
            ColorActuals=Color.Red;
            ColorCleansed=Color.Green;
            ColorFitted=Color.Purple;
            ColorResiduals=Color.Orange;
            ColorForecasts=Color.Blue;
            // The upper and lower limit colors reuse green and red, the same colors as the
            // cleansed and actual series.
            ColorUpper=Color.Green;
            ColorLower=Color.Red;
            ColorTitle=Color.Black;
            ColorBorderLine=Color.Black;
            // WidthBorderLine defaults to 4 and BorderWidth to 3; they are two separate settings.
            WidthBorderLine=4;
            BorderWidth=3;
        }

        public AntiAliasingStyles AAStyles {get; set;}
        public TextAntiAliasingQuality AAQuality {get; set;}
        public Color ColorActuals {get; set;}
        public Color ColorResiduals {get; set;}
        public Color ColorFitted {get; set;}
        public Color ColorCleansed {get; set;}
        public Color ColorForecasts {get; set;}
        public Color ColorUpper {get; set;}
        public Color ColorLower {get; set;}
        public Color ColorTitle {get; set;}
        public Color ColorBorderLine {get; set;}
        public Color GridColor {get; set;}
        public int GraphSizeX {get; set;}
        public int GraphSizeY {get;set;}
        public bool GridEnabled {get;set;}
        public bool MajorTickEnabled {get;set;}
        public bool MinorTickEnabled {get;set;}
        public string XLableFont {get;set;}
        public int XLableFontSize {get;set;}
        public string YLableFont{get;set;}
        public int YLableFontSize {get;set;}
        public bool IsMarginVisible {get;set;}
        public int WidthBorderLine {get;set;}
        public int BorderWidth {get;set;}


    }
}
