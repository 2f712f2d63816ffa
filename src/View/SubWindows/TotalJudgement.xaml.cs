using SyveDex.Entities;
using SyveDex.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
/// <summary>
/// Windows cửa sổ hiển thị kết quả BIJ
/// </summary>
namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// TotalJudgement.xaml の相互作用ロジック
    /// </summary>
    public partial class TotalJudgement : UserControl
    {
        /// <summary>
        /// Loads the XAML, then applies the default language to this control's texts.
        /// </summary>
        public TotalJudgement()
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }
    }
}
