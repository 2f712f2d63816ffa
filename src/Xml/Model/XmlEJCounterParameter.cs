namespace SyveDex.Xml.Model
{
    /// <summary>
    /// Counter parameters as saved; Param_01 is never saved.
    /// </summary>
    public class XmlEJCounterParameter
    {
        public string Param_03 { get; set; }
        public string Param_04_A { get; set; }
        public string Param_04_B { get; set; }
        public string Param_05 { get; set; }
        public string Param_06_A { get; set; }
        public string Param_06_B { get; set; }
        public string Param_07_A { get; set; }
        public string Param_07_B { get; set; }
        public string Param_08 { get; set; }
        public string Param_09 { get; set; }
        public string Param_10 { get; set; }
        public string Param_11 { get; set; }
        public string Param_12 { get; set; }
        public string Param_13 { get; set; }
        public string Param_14 { get; set; }
        public string Param_15 { get; set; }
        public string Param_16 { get; set; }
        public string Param_17 { get; set; }
        public string Param_18 { get; set; }
        public string Param_19 { get; set; }
        public string Param_20 { get; set; }
        public string Param_22 { get; set; }
        public string iSerialNumber { get; set; }
        public string Name { get; set; }
        public string IF_UnitId { get; set; }
    }
}
