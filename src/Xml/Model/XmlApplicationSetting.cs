namespace SyveDex.Xml.Model
{
    /// <summary>
    /// ApplicationSetting.xml: interface language and default meter/chart range, centre and points.
    /// </summary>
    public class XmlApplicationSetting
    {
        public string Lang { get; set; }
        public string chart_range { get; set; }
        public string chart_center { get; set; }
        public string chart_point { get; set; }
    }
}
