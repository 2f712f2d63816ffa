using System.Collections.Generic;

namespace SyveDex.Xml.Model
{
    /// <summary>
    /// A counter as saved in a unit file or a counter template.
    /// </summary>
    public class XmlEJCounter
    {
        public string EJCounterID { get; set; }
        public string Name { get; set; }
        public XmlEJCounterParameter parameterEJ { get; set; }
        public List<XmlCH> ListCH { get; set; } = new List<XmlCH>();
    }
}
