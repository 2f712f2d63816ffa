using System.IO.Ports;

namespace SyveDex.Entities
{
    /// <summary>
    /// Serial settings of an IF unit's virtual COM port.
    /// </summary>
    public class SerialPortInfo
    {
        public int SerialPortIFBaudRate { get; set; }
        public int SerialPortIFDataBits { get; set; }
        public bool SerialPortIFDtrEnable { get; set; }
        public bool SerialPortIFRtsEnable { get; set; }
        public Parity SerialPortIFParity { get; set; }
        public StopBits SerialPortIFStopBits { get; set; }
    }
}
