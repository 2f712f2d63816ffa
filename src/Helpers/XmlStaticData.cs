using SyveDex.Xml.Model;
using System.Collections.Generic;

namespace SyveDex.Helpers
{
    /// <summary>
    /// In-memory copy of the settings files, loaded at start (XMLHelper.LoadXmlStaticData). No
    /// member is ever null: a missing file gives its defaults.
    /// </summary>
    public static class XmlStaticData
    {
        /// <summary>
        /// Serial numbers of units that were reset; their files are reloaded at the next connect.
        /// </summary>
        public static List<string> ISerinumberRunRST { get; set; } = new List<string>();
        public static XmlApplicationSetting XmlApplicationSetting { get; set; } = new XmlApplicationSetting();
        public static XmlMainScreen XmlMainScreen { get; set; } = new XmlMainScreen();
        public static XmlLoggingSetting XmlLoggingSetting { get; set; } = new XmlLoggingSetting();
        public static List<XmlEJCounter> XmlEJCountersList { get; set; } = new List<XmlEJCounter>();
        public static List<XmlCH> XmlCHesList { get; set; } = new List<XmlCH>();
        public static List<XmlCHArithmetic> XmlCHArithmeticsList { get; set; } = new List<XmlCHArithmetic>();
        /// <summary>
        /// Computed channels in use (ArithmeticsSetting.xml).
        /// </summary>
        public static List<XmlAritmeticsSetting> XmlModuleIFArithmeticsSettingList { get; set; } = new List<XmlAritmeticsSetting>();
    }
}
