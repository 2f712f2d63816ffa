namespace SyveDex.Xml.Model
{
    public class XmlCommandInfo
    {
        public string Command { get; set; }
        public string ISerialNumber { get; set; }
    }
}
