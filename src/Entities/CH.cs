using SyveDex.ViewModel;

namespace SyveDex.Entities
{
    /// <summary>
    /// One counter channel (or, through CHArithmetic, a computed channel): its identity, the
    /// device settings read back from the counter, the shown count and the panel layout values.
    /// </summary>
    public class CH : BaseViewModel
    {
        private string _ValueCount = string.Empty;
        private string _Name;
        private string _ID_IFEJForCH;
        private string _S1;
        private string _S2;
        private string _S3;
        private string _S4;
        private double _MeterMinimum;
        private double _MeterMaximum;

        #region Data Model Info
        /// <summary>
        /// Channel number inside its counter, 1 or 2.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// IF unit ID, counter ID and channel number, e.g. "1012".
        /// </summary>
        public string ID_IFEJForCH { get => _ID_IFEJForCH; set { _ID_IFEJForCH = value; OnPropertyChanged("ID_IFEJForCH"); } }
        public string Name { get => _Name; set { _Name = value; OnPropertyChanged("Name"); } }
        public string iSerialNumber { get; set; }
        public string EJ_CounterId { get; set; }
        /// <summary>
        /// Starts empty, never null: the count formatting compares it before the first reply.
        /// </summary>
        public string ValueCount { get => _ValueCount; set { _ValueCount = value; OnPropertyChanged("ValueCount"); } }
        public string HOLD { get; set; }
        public string Peakmode { get; set; }
        public string PeakmodeDisplay { get; set; }
        public string Preset { get; set; }
        public string S1 { get => _S1; set { _S1 = value; OnPropertyChanged("S1"); } }
        public string S2 { get => _S2; set { _S2 = value; OnPropertyChanged("S2"); } }
        public string S3 { get => _S3; set { _S3 = value; OnPropertyChanged("S3"); } }
        public string S4 { get => _S4; set { _S4 = value; OnPropertyChanged("S4"); } }
        /// <summary>
        /// Tolerance judgement setting (parameter 08): "00" S1/S4, "01" S1..S4, "02" none.
        /// </summary>
        public string Tolerance { get; set; }
        public string Unit { get; set; }
        public string GaugeResolution { get; set; }
        /// <summary>
        /// Set when any of bits 0 to 5 (0x3F) of the status field of a reply is set.
        /// </summary>
        public bool ErrorDataC_8 { get; set; }
        #endregion

        #region Display
        public double MeterMinimum { get => _MeterMinimum; set { _MeterMinimum = value; OnPropertyChanged("MeterMinimum"); } }
        public double MeterMaximum { get => _MeterMaximum; set { _MeterMaximum = value; OnPropertyChanged("MeterMaximum"); } }
        public double MeterInterval { get; set; }
        public string ComponentType { get; set; }
        public bool CheckRestore { get; set; }
        public double CtrWidth { get; set; }
        public double CtrHeight { get; set; }
        public string CtrMargin { get; set; }
        #endregion

        /// <summary>
        /// Two channels are equal when they are the same channel with the same device settings;
        /// the name is left out because it is copied from the settings file before comparing.
        /// </summary>
        public override bool Equals(object obj)
        {
            CH other = obj as CH;
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return GetType() == other.GetType() && ID == other.ID && ID_IFEJForCH == other.ID_IFEJForCH
                && Preset == other.Preset && S1 == other.S1 && S2 == other.S2 && S3 == other.S3 && S4 == other.S4
                && Peakmode == other.Peakmode && Tolerance == other.Tolerance;
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
