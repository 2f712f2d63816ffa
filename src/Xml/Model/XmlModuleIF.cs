using System.Collections.Generic;
using static SyveDex.Utilities.Utility;

namespace SyveDex.Xml.Model
{
    /// <summary>
    /// An IF unit's settings file (one per unit serial number).
    /// </summary>
    public class XmlModuleIF
    {
        public string CounterID { get; set; }
        public string IFModuleF_Wver { get; set; }
        public string IFModuleID { get; set; }
        public string IFModuleSerialNo { get; set; }
        public string ISerialNo { get; set; }
        public string Name { get; set; }
        public int NumberEjCounter { get; set; }
        public StatusCommunicationDevice StatusCommunicationDevice { get; set; }
        public StatusConnectComPort StatusConnectComPort { get; set; }
        public List<XmlEJCounter> ListEJCounter { get; set; } = new List<XmlEJCounter>();
        public List<XmlCHArithmetic> ArithmeticSettings { get; set; }
        public XmlSerialPortInfo SerialPort { get; set; }
    }
}
