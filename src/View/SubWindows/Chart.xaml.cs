using C1.WPF.C1Chart;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using SyveDex.Utilities;



namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Chart.xaml 的相互作用逻辑
    /// </summary>
    public partial class Chart : UserControl
    {
        public string StrGUID { get; set; }
        public ObservableCollection<Point> _pts = new ObservableCollection<Point>();
        public int nMaxPoints = 60;
        int nAddPoints = 1;
        public int counter;

        /// <summary>
        /// The timer is static, so every Chart instance shares it; each chart's Tick handler is
        /// attached while the chart is loaded, and stopping the timer stops updates for all charts.
        /// </summary>
        public static DispatcherTimer dt = new DispatcherTimer()
        {
            Interval = TimeSpan.FromSeconds(0.2)
        };

        public Chart(object Ch_Binding)
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
            this.DataContext = Ch_Binding;
            // bind the chart to the underlying data source
            chart.Data.ItemsSource = _pts;
            // create and configure the chart's XY series
            chart.ChartType = ChartType.XYPlot;
            var ser = new XYDataSeries
            {
                XValueBinding = new Binding("X"),
                ValueBinding = new Binding("Y"),
                ConnectionStrokeThickness = 2
            };

            chart.Data.Children.Add(ser);
            // configure chart axes
            chart.View.AxisY.Min = -1000;
            chart.View.AxisY.Max = 1000;
            // add points at regular intervals in time, only while the chart is shown, so a closed
            // or replaced chart stops taking ticks
            Loaded += (s, e) => { dt.Tick -= Tick; dt.Tick += Tick; };
            Unloaded += (s, e) => dt.Tick -= Tick;
            dt.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            Update();
        }

        private void Update()
        {
            // BeginUpdate and EndUpdate bracket the add and remove so the chart redraws once per
            // tick.
            chart.BeginUpdate();
            // add the displayed value to the collection
            for (int i = 0; i < nAddPoints; i++)
            {
                // A reading is only added when the text parses as a decimal, so an empty or
                // non-numeric value skips the tick and counter does not advance.
                if (!string.IsNullOrEmpty(tbChartValue.Text) && decimal.TryParse(tbChartValue.Text, out decimal decTest))
                {
                    _pts.Add(
                    new Point(counter++,
                    Convert.ToDouble(tbChartValue.Text)
                    )
                    );
                }
            }
            // Oldest points are dropped from the front so at most nMaxPoints remain; at 0.2 s per
            // tick, 60 points span about 12 seconds.
            int nRemove = _pts.Count - nMaxPoints;
            if (nRemove > 0)
            {
                for (int i = 0; i < nRemove; i++)
                    _pts.RemoveAt(0);
            }
            chart.EndUpdate();
        }

        internal void StopTimer()
        {
            if (Chart.dt.IsEnabled)
            {
                Chart.dt.Stop();
            }
        }
    }
}
