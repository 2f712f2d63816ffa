namespace SyveDex.Entities
{
    /// <summary>
    /// One framed command line and the serial number of the unit it goes to.
    /// </summary>
    public class CommandInfo
    {
        public string Command { get; set; }
        public string ISerialNumber { get; set; }
    }
}
