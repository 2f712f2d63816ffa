using System.Collections.Generic;

namespace SyveDex.Xml.Model
{
    /// <summary>
    /// ArithmeticsSetting.xml: the computed channels in use.
    /// </summary>
    public class XmlAritmeticsSetting
    {
        public List<XmlCHArithmetic> Arithmetics { get; set; } = new List<XmlCHArithmetic>();
    }
}
