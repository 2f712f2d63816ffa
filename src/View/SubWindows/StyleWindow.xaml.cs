/*
 * Lays out a sub-window's grid of channel panels and keeps this window's slot-to-device
 * assignments in the shared MainScreen.ListComponentInfo list, matched by WindowID. Choosing a
 * type sets CPType, and choosing a view count rebuilds ListComponents to that many slots; both run
 * CallResize, which sizes every CH in the view model's ListDetailCH from DCView's cell layout. A
 * device picked in a panel's combo box is written into its slot and pushed back to the shared
 * list, and unloading removes this window's entries. A multi-value converter packs a CH and its
 * StyleWindow into one parameter object for bindings.
 */
using C1.WPF;
using C1.WPF.C1Chart;
using C1.WPF.Gauge;
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Utilities;
using SyveDex.View.SubWindows;
using SyveDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using static SyveDex.View.SubWindows.TableWindow;
using static SyveDex.View.SubWindows.TotalDataWindow;
using WPF.MDI;

namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Interaction logic for StyleWindow.xaml
    /// </summary>
    public partial class StyleWindow : UserControl
    {
        /// <summary>
        /// Stays false through InitializeComponent, so view selection changes raised before then do
        /// not write to MainScreen.ListComponentInfo; it is set before the constructor picks the
        /// starting indexes, so those picks do write.
        /// </summary>
        bool initialized;
        public int WindowID { get; set; }
        /// <summary>
        /// CallResize chooses a cell aspect only for "Counter", "Chart" and "Meter"; any other
        /// value keeps DCView's previous row and cell values.
        /// </summary>
        public string CPType { get; set; }
        public string StrGUID { get; set; }

        /// <summary>
        /// Index is the slot's position in the layout and IF_ID the device ID assigned there, or an
        /// empty string when there is none.
        /// </summary>
        public List<DisplayComponentInfo> ListComponents = new List<DisplayComponentInfo>();
        DCView clsDCView;
        public MdiChild _parentMdi;
        public StyleWindow(int ID, int typeIndex, int viewIndex, MdiChild ParentMdi)
        {
            // Type is selected before view so CPType is set by the time the view handler runs;
            // clsDCView is still null during both selections, so their CallResize calls do nothing
            // and the first real layout comes from SizeChanged.
            WindowID = ID;
            SubWindowStyleViewModel vm = new SubWindowStyleViewModel();
            vm.ParentMdi = ParentMdi;
            _parentMdi = ParentMdi;
            DataContext = vm;
            InitializeComponent();
            initialized = true;
            cboTypeSubWindow.SelectedIndex = typeIndex;
            cboViewSubWindow.SelectedIndex = viewIndex;

            // Do Language For Control
            XmlLocalizationUtil.SwitchLanguageDefault(this);

            clsDCView = new DCView();

            StrGUID = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        private void StyleSubWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!Constant.OPEN_DISPLAYSETTING)
                CallResize();
        }

        /// <summary>
        /// Gives DCView a grid 10 px narrower and 80 px shorter than the window, lets
        /// CalculateRowCount set rows, columns and cell height for CPType's aspect, then centres
        /// the grid and sizes every CH; windows under 100 px in either dimension are left as they
        /// are, and any exception, such as a null CPType, is swallowed.
        /// </summary>
        private void CallResize()
        {
            if (clsDCView != null && this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                try
                {
                    if (this.ActualWidth < 100 || this.ActualHeight < 100)
                    {
                        return;
                    }
                    clsDCView.ChNum = int.Parse(Convert.ToString(cboViewSubWindow.SelectedValue));
                    clsDCView.GridWidth = this.ActualWidth - 10;
                    clsDCView.GridHeight = this.ActualHeight - 80;
                    clsDCView.CellWidth = clsDCView.GridWidth;
                    if (CPType.Equals("Counter"))
                    {
                        clsDCView.CalculateRowCount(this.ActualHeight, this.ActualWidth, 2.5);
                    }
                    else if (CPType.Equals("Chart"))
                    {
                        clsDCView.CalculateRowCount(this.ActualHeight, this.ActualWidth, 2);
                    }
                    else if (CPType.Equals("Meter"))
                    {
                        clsDCView.CalculateRowCount(this.ActualHeight, this.ActualWidth, 0.75);
                    }
                    // Centres the columns, each taking the cell width plus 4 px: width 410 with 2
                    // columns of 196 gives (410 - 2 * 200) / 2 = 5.
                    double left = (this.ActualWidth - clsDCView.ColNum * (clsDCView.CellWidth + 4)) / 2;
                    // Shares the spare height over RowNum + 1 gaps after reserving 40 px: height
                    // 300 with 2 rows of 120 gives (300 - 40 - 240) / 3, about 6.67.
                    double top = (this.ActualHeight - 40 - clsDCView.RowNum * clsDCView.CellHeight) / (clsDCView.RowNum + 1);
                    grdViewData.Margin = new Thickness(left, grdViewData.Margin.Top, grdViewData.Margin.Right, grdViewData.Margin.Bottom);
                    Resize(clsDCView.CellWidth - 1, clsDCView.CellHeight - 1, top);
                    grdItemsControl.Items.Refresh();
                }
                catch (Exception)
                {
                    Console.WriteLine("");
                }
            }
        }

        /// <summary>
        /// The top margin is at least 2, so a top of 1.5 yields "2,2,2,2".
        /// </summary>
        private void Resize(double w, double h, double top)
        {
            foreach (CH ch in ((SubWindowStyleViewModel)this.DataContext).ListDetailCH)
            {
                ch.CtrHeight = h;
                ch.CtrWidth = w;
                ch.CtrMargin = "2," + (top > 2 ? top : 2) + ",2,2";
            }
        }

        /// <summary>
        /// Keeps device IDs by slot position when the count changes: going from 6 slots to 3 keeps
        /// the first 3 IDs, and going from 6 to 12 keeps all 6 and adds 6 empty slots.
        /// </summary>
        private void cboViewSubWindow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CallResize();

            // 店舗設定の基本情報のチャンネル選択状態を取得する
            if (MainScreen.ListComponentInfo != null)
            {
                for (int i = 0; i < MainScreen.ListComponentInfo.Count; i++)
                {
                    if (MainScreen.ListComponentInfo[i] != null &&
                        MainScreen.ListComponentInfo[i].StyleWindowID == this.WindowID)
                    {
                        // Copies the stored list, so the clearing below leaves the stored entry
                        // intact; only the first entry with this WindowID is read.
                        ListComponents = new List<DisplayComponentInfo>(MainScreen.ListComponentInfo[i].SubWindowComponentsList);
                        break;
                    }
                }
            }

            // 再セットする前にListComponentsを保存する
            List<DisplayComponentInfo> lstBeforeComponents = new List<DisplayComponentInfo>(ListComponents);

            // 3, 6, 12のスタイルに変更するため件数を取得
            int panelCount = Convert.ToInt32(cboViewSubWindow.SelectedItem.ToString());

            // リスト初期化
            ListComponents.Clear();
            ListComponents = new List<DisplayComponentInfo>();

            // まだListComponentsが指定件数に合わせてない場合はListComponentsを初期化して取得した指定件数だけリストを追加する
            for (int i = 0; i < panelCount; i++)
            {
                // 端末情報
                DisplayComponentInfo info = new DisplayComponentInfo();
                // インデックス
                info.Index = i;
                if (i < lstBeforeComponents.Count)
                {
                    // 端末IDを設定する場合は「lstBeforeComponents」から取得して設定する
                    info.IF_ID = lstBeforeComponents[i].IF_ID != null && !string.IsNullOrEmpty(lstBeforeComponents[i].IF_ID) ?
                                                                  lstBeforeComponents[i].IF_ID : "";
                }
                else
                {
                    // チャンネル情報がないので空白を設定
                    info.IF_ID = "";
                }

                // リストに追加
                ListComponents.Add(info);
            }

            // 初期化済みの場合
            if (initialized)
            {
                // リストを更新する
                UpdateListComponentInfo();
            }
        }

        /// <summary>
        /// リストを更新する
        /// </summary>
        private void UpdateListComponentInfo()
        {
            // ListComponentInfo 表示構造体宣言、サブ画面表示方法情報配列
            for (int i = 0; i < MainScreen.ListComponentInfo.Count; i++)
            {
                // チャンネルを取得
                if (MainScreen.ListComponentInfo[i].StyleWindowID == this.WindowID)
                {
                    // Each matching entry gets its own new list, but the DisplayComponentInfo
                    // objects in it are shared with ListComponents.
                    MainScreen.ListComponentInfo[i].SubWindowComponentsList = new List<DisplayComponentInfo>(ListComponents);
                }
            }
        }

        private void RemoveListComponentInfo()
        {
            // While MainScreen.restoring is set, this window's entries are kept.
            if (!MainScreen.restoring)
            {
                for (int i = 0; i < MainScreen.ListComponentInfo.Count; i++)
                {
                    // チャンネルを取得
                    if (MainScreen.ListComponentInfo[i].StyleWindowID == this.WindowID)
                    {
                        MainScreen.ListComponentInfo.RemoveAt(i);
                    }
                }
            }
        }

        private void cboTypeSubWindow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string itemText = cboTypeSubWindow.SelectedItem.ToString();
            // A ComboBoxItem's ToString is its type name, a colon and its content, so this keeps
            // the content; text with no colon is kept whole because IndexOf returns -1.
            CPType = itemText.Substring(itemText.IndexOf(":") + 1).Trim();
            CallResize();
        }

        /// <summary>
        /// 端末情報列「DisplayComponent」の端末情報コンボボックス選択されたとき
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void DisplayComponentCom_Handler(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            var vmSelectedDevice = (CH)comboBox.DataContext;
            string selectedId = vmSelectedDevice.ID_IFEJForCH;

            // セットしたインデックスを取得するため、親のコントロールを探す
            DependencyObject parent = comboBox.Parent;
            // Climbs the logical tree to the nearest UserControl, which is read as the
            // DisplayComponent holding this combo box and its slot index; the climb stops at the
            // tree root.
            while (!(parent is UserControl))
            {
                if (LogicalTreeHelper.GetParent(parent) != null)
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }
                else
                {
                    break;
                }
            }

            // 親のコントロールからインデックスを取得
            int index = Convert.ToInt32(((DisplayComponent)parent).ComponentIdex);
            // Slots are matched by their Index value, not by list position.
            for (int i = 0; i < ListComponents.Count; i++)
            {
                // リストに入っているインデックスと比べて同じ場合
                if (ListComponents[i].Index == index)
                {
                    // このインデックスに、選択した端末情報の名前を設定する
                    ListComponents[i].IF_ID = selectedId;
                }
            }
            // 更新
            UpdateListComponentInfo();
            // The chosen channel's panel takes this window's cell size.
            CallResize();
        }

        private void StyleWindows_Unload(object sender, RoutedEventArgs e)
        {

            RemoveListComponentInfo();
        }
    }
    public class DisplayComponentInfo
    {
        public int Index { get; set; }
        public string IF_ID { get; set; }
    }

    public class ChangeNotificationParameter
    {
        public CH CorrespondingCH { get; set; }
        public StyleWindow ParentSubwindow { get; set; }
    }

    public class ChangeNotificationMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Keeps the last CH and the last StyleWindow among the bound values; either stays null
        /// when absent, and a null array gives null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var param = new ChangeNotificationParameter();

            if (values == null) return null;
            foreach (var item in values)
            {
                if (item is CH)
                {
                    param.CorrespondingCH = item as CH;
                }
                if (item is StyleWindow)
                {
                    param.ParentSubwindow = item as StyleWindow;
                }
            }
            return param;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();
        }
    }
}
