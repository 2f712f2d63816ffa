using System.Collections.Generic;
using System.Windows.Controls;
using WPF.MDI;

namespace SyveDex.View.SubWindows
{
    public partial class DisplayComponent : UserControl
    {
        public static Dictionary<string, string> MeterSettingIdValueList = new Dictionary<string, string>();
        public static Dictionary<string, string> ChartSettingIdValueList = new Dictionary<string, string>();
        public static List<Meter> CurrentMetersList = new List<Meter>();
        public static List<Chart> CurrentChartsList = new List<Chart>();

        public int ComponentIdex { get; set; }

        public DisplayComponent()
        {
            InitializeComponent();
        }

        public void CloseHandler(MdiChild mdiChild)
        {
            throw new System.NotImplementedException();
        }
    }
}
