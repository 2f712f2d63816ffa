/*
 * Displays a bound value whose font size follows the height left inside the enclosing
 * DisplayComponent once its first and third grid rows are taken out.
 */
using SyveDex.Entities;
using System.Windows;
using System.Windows.Controls;
using SyveDex.Utilities;

namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Counter.xaml 的相互作用逻辑
    /// </summary>
    public partial class Counter : UserControl
    {
        public string StrGUID { get; set; }
        public Counter()
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        public Counter(object Ch_Binding)
        {
            InitializeComponent();
            // The `as` cast leaves the DataContext null when the argument is not a CH.
            this.DataContext = Ch_Binding as CH;
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        private void Counter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DependencyObject ancestor = this.Parent;
            // The loop stops at the first UserControl ancestor, or at the top of the logical tree
            // if there is none.
            while (!(ancestor is UserControl) && LogicalTreeHelper.GetParent(ancestor) != null)
            {
                ancestor = LogicalTreeHelper.GetParent(ancestor);
            }
            DisplayComponent parent = (DisplayComponent)ancestor;

            // Sizing happens only when rows 1 and 3 leave positive height, so the font size never
            // becomes zero or negative.
            if ((parent.ActualHeight - parent.GridRow1.ActualHeight - parent.GridRow3.ActualHeight) > 0)
            {
                // For example, a height of 200 with rows of 40 and 20 leaves 140, which gives a
                // font size of 119.
                tbChartValue.FontSize = (parent.ActualHeight - parent.GridRow1.ActualHeight - parent.GridRow3.ActualHeight) * 0.85;
            }
        }
    }
}
