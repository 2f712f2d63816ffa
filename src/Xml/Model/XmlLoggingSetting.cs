using SyveDex.Logging.Utilities;
using System.Collections.Generic;

namespace SyveDex.Xml.Model
{
    /// <summary>
    /// LoggingSetting.xml: CSV columns, folder, format, save method and the logged channel IDs.
    /// </summary>
    public class XmlLoggingSetting
    {
        public bool ToleranceJud { get; set; }
        public bool ToTalJud { get; set; }
        public bool TimeStamp { get; set; }
        public string PathSaveFile { get; set; }
        public UtilityLogging.TypeFileExport TypeFileExport { get; set; }
        public UtilityLogging.TypeSaveMethod TypeSaveMethod { get; set; }
        public List<XmlCH> ListCH { get; set; } = new List<XmlCH>();
    }
}
