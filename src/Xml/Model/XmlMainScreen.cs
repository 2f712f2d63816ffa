using System.Collections.Generic;

namespace SyveDex.Xml.Model
{
    /// <summary>
    /// MainScreen.xml: update interval, logging mode, OK-mode channel and the sub-window layout.
    /// </summary>
    public class XmlMainScreen
    {
        public string Update { get; set; }
        public string LoggingUpdate { get; set; }
        public string OKId { get; set; }
        public List<XmlSubWindow> SubWindows { get; set; } = new List<XmlSubWindow>();
    }

    /// <summary>
    /// One open display sub-window: type (0 Counter, 1 Chart, 2 Meter), panel count index
    /// (0/1/2 for 3/6/12), position, size and the channel ID of each panel.
    /// </summary>
    public class XmlSubWindow
    {
        public int TypeIndex { get; set; }
        public int ViewIndex { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public List<XmlCH> ListCH { get; set; } = new List<XmlCH>();
    }
}
