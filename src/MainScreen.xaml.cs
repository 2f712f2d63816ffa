using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Utilities;
using SyveDex.View.SubWindows;
using SyveDex.ViewModel;
using SyveDex.Xml.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WPF.MDI;

namespace SyveDex
{
    /// <summary>
    /// The main window: menus, logging controls, units, computed channels, templates and the
    /// area of the display sub-windows, whose layout it saves on closing and restores on start.
    /// </summary>
    public partial class MainScreen : Window
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Title keys of the sub-window types by type index (0 Counter, 1 Chart, 2 Meter).
        /// </summary>
        private static readonly string[] SUBWINDOW_TITLE_KEYS = { "248_SubWindow_02", "250_SubWindow_02", "249_SubWindow_02" };
        /// <summary>
        /// One entry per open StyleWindow: the channel ID shown by each of its panels.
        /// </summary>
        public static List<ComponentDisplayInfo> ListComponentInfo = new List<ComponentDisplayInfo>();
        /// <summary>
        /// True while the saved sub-windows are rebuilt.
        /// </summary>
        public static bool restoring;
        private static int styleWindowCount;
        private bool exiting;

        [Obsolete]
        public MainScreen()
        {
            InitializeComponent();
            DataContext = new MainScreenViewModel();
        }

        private MainScreenViewModel ViewModel => DataContext as MainScreenViewModel;

        private void MainScreen_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.CommandLoaded.Execute(this);
            RestoreLayout();
        }

        /// <summary>
        /// Closing by the title bar does what File > Exit does; both save the settings first.
        /// </summary>
        private void MainScreen_Closing(object sender, CancelEventArgs e)
        {
            SaveLayout();
            MainScreenViewModel.SaveSetting();
            if (!exiting)
            {
                exiting = true;
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(() => ViewModel.CommandMenuExitApp.Execute(this)));
            }
        }

        #region Unit context menu

        private void lvIFUnits_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ModuleIF moduleIF = (e.OriginalSource as FrameworkElement)?.DataContext as ModuleIF;
            if (moduleIF == null || !ViewModel.CalculateWidgetContextMenu(moduleIF))
            {
                e.Handled = true;
                return;
            }
            ContextMenu menu = lvIFUnits.ContextMenu;
            menu.Items.Clear();
            foreach (MenuItemViewModel item in ViewModel.WidgetMenuItems)
            {
                if (item == null)
                {
                    menu.Items.Add(new Separator());
                }
                else
                {
                    menu.Items.Add(new MenuItem { Header = item.Header, Command = item.Command, CommandParameter = moduleIF });
                }
            }
        }

        #endregion

        #region Sub-windows

        private void MenuCounter_Click(object sender, RoutedEventArgs e)
        {
            OpenStyleWindow(0, 0, null);
        }

        private void MenuChart_Click(object sender, RoutedEventArgs e)
        {
            OpenStyleWindow(1, 0, null);
        }

        private void MenuMeter_Click(object sender, RoutedEventArgs e)
        {
            OpenStyleWindow(2, 0, null);
        }

        /// <summary>
        /// Opens a sub-window of 3, 6 or 12 panels (viewIndex 0, 1, 2) of one type; a saved
        /// sub-window gets back its position, size and the channel of each panel.
        /// </summary>
        private void OpenStyleWindow(int typeIndex, int viewIndex, XmlSubWindow saved)
        {
            try
            {
                ResourceDictionary resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                int id = ++styleWindowCount;
                ListComponentInfo.Add(new ComponentDisplayInfo { StyleWindowID = id });
                MdiChild child = new MdiChild { Title = resource[SUBWINDOW_TITLE_KEYS[typeIndex]].ToString() };
                if (saved != null)
                {
                    child.Position = new Point(saved.X, saved.Y);
                    child.Width = saved.Width;
                    child.Height = saved.Height;
                    Constant.subWindows = saved;
                    Constant.CHECK_RESTORE_LAYOUT = true;
                }
                child.Content = new StyleWindow(id, typeIndex, viewIndex, child);
                child.Closed += ObjectListData.CloseHandler;
                ParentWindows.Container.Children.Add(child);
            }
            catch (Exception ex)
            {
                _logger.Error("OpenStyleWindow " + ex.Message);
            }
        }

        private void MenuTotalJudgement_Click(object sender, RoutedEventArgs e)
        {
            ResourceDictionary resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
            ParentWindows.Container.Children.Add(new MdiChild
            {
                Title = resource["232_OutputSettingDialog_06"].ToString(),
                Content = new TotalJudgement { DataContext = new TotalJudgementViewModel() }
            });
        }

        /// <summary>
        /// Keeps the open display sub-windows in MainScreen.xml.
        /// </summary>
        private void SaveLayout()
        {
            XmlStaticData.XmlMainScreen.SubWindows = new List<XmlSubWindow>();
            foreach (MdiChild child in ParentWindows.Container.Children)
            {
                StyleWindow styleWindow = child.Content as StyleWindow;
                if (styleWindow == null) continue;
                XmlSubWindow subWindow = new XmlSubWindow
                {
                    TypeIndex = styleWindow.cboTypeSubWindow.SelectedIndex,
                    ViewIndex = styleWindow.cboViewSubWindow.SelectedIndex,
                    X = child.Position.X,
                    Y = child.Position.Y,
                    Width = child.ActualWidth,
                    Height = child.ActualHeight
                };
                // A panel without a channel is kept as an empty ID: restoring compares every ID.
                foreach (CH ch in ((SubWindowStyleViewModel)styleWindow.DataContext).ListDetailCH)
                {
                    subWindow.ListCH.Add(new XmlCH { ID = ch.ID_IFEJForCH ?? "" });
                }
                XmlStaticData.XmlMainScreen.SubWindows.Add(subWindow);
            }
        }

        private void RestoreLayout()
        {
            restoring = true;
            foreach (XmlSubWindow saved in XmlStaticData.XmlMainScreen.SubWindows)
            {
                OpenStyleWindow(saved.TypeIndex, saved.ViewIndex, saved);
            }
            restoring = false;
        }

        #endregion
    }
}
