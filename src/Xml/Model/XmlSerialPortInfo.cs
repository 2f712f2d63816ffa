using System.IO.Ports;

namespace SyveDex.Xml.Model
{
    public class XmlSerialPortInfo
    {
        public int SerialPortIFBaudRate { get; set; }
        public int SerialPortIFDataBits { get; set; }
        public bool SerialPortIFDtrEnable { get; set; }
        public bool SerialPortIFRtsEnable { get; set; }
        public Parity SerialPortIFParity { get; set; }
        public StopBits SerialPortIFStopBits { get; set; }
    }
}
