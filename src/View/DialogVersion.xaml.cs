/*
 * Fills the program-name and version text blocks from the executing assembly's name and version,
 * then applies the current language; the OK button only closes the window.
 */
using SyveDex.Utilities;
using System.Reflection;
using System.Windows;

namespace SyveDex.View
{
    /// <summary>
    /// About box: the program's name and its assembly version.
    /// </summary>
    public partial class DialogVersion : Window
    {
        public DialogVersion()
        {
            InitializeComponent();
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            txtProgramName.Text = assemblyName.Name;
            txtVersion.Text = assemblyName.Version.ToString();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
