/*
 * Backs a dialog that splits channel entries between two lists: ListOuputCH, the channels assigned
 * to block 1, and ListOuputTableCH, the pool built from
 * MainScreenViewModel.listChAndCHArithmetics. InitData restores the last saved state from the
 * LoggingCSV singleton. CommandLoaded rebuilds both lists when the view appears, and four move
 * commands shift entries between the lists, sorting after each change. CommandApply snapshots the
 * assigned list, hands both lists to LoggingCSV and closes the hosting MDI child. CommandClose
 * closes it without writing anything back.
 */
using SyveDex.Entities;
using SyveDex.Logging.models;
using SyveDex.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SyveDex.View.SubWindows;
using WPF.MDI;
using System.Windows.Controls;
using SyveDex.Logging.command;

namespace SyveDex.ViewModel
{
    class TotalJudgementBlock1ViewModel : BaseViewModel
    {
        /// <summary>
        /// Channels assigned to block 1; replacing the instance raises a change notification so
        /// bindings follow the new collection.
        /// </summary>
        private ObservableCollection<CH> _ListOuputCH;
        public ObservableCollection<CH> ListOuputCH
        {
            get => _ListOuputCH;
            set
            {
                _ListOuputCH = value;
                OnPropertyChanged("ListOuputCH");
            }
        }
        /// <summary>
        /// Snapshot of ListOuputCH from the last Apply, or from LoggingCSV after InitData;
        /// CommandLoaded refills ListOuputCH from it, so it is what the dialog shows when it loads
        /// again.
        /// </summary>
        private ObservableCollection<CH> listTempOuputCH = new ObservableCollection<CH>();

        /// <summary>
        /// Channels still free for assignment; entries are moved, not copied, between this list and
        /// ListOuputCH.
        /// </summary>
        private ObservableCollection<CH> _ListOuputTableCH;
        public ObservableCollection<CH> ListOuputTableCH
        {
            get => _ListOuputTableCH;
            set
            {
                _ListOuputTableCH = value;
                OnPropertyChanged("ListOuputTableCH");
            }
        }

        public ICommand CommandApply { get; set; }
        public ICommand CommandClose { get; set; }
        public ICommand CommandLoaded { get; set; }
        public ICommand CommandLeftAllToCh { get; set; }
        public ICommand CommandLeftOneToCh { get; set; }
        public ICommand CommandRightOneToTableCh { get; set; }
        public ICommand CommandRightAllToTableCh { get; set; }

        public TotalJudgementBlock1ViewModel()
        {
            InitData();

            // Moves every pool entry to the assigned list and then empties the pool; the parameter
            // is only checked for null. Clear runs after the loop because the collection being
            // enumerated must not change during foreach.
            CommandLeftAllToCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p != null)
                {
                    try
                    {
                        foreach (CH ch in ListOuputTableCH)
                        {
                            ListOuputCH.Add(ch);
                        }
                        ListOuputTableCH.Clear();

                        Utility.SortObservableCollection(ListOuputCH);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandLeftAllToCh " + ex.Message);
                    }
                }
            });

            // Moves the selected pool entry across. The parameter must be the ListView showing
            // ListOuputTableCH in the same order, since its SelectedIndex is used on that
            // collection: selecting the third row gives index 2, and RemoveAt(2) drops the item
            // just added to the other list. With nothing selected ch is null and only the sorts
            // run.
            CommandLeftOneToCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p != null)
                {
                    try
                    {
                        CH ch = (p as System.Windows.Controls.ListView).SelectedItem as CH;
                        int index = (p as System.Windows.Controls.ListView).SelectedIndex;
                        if (ch != null)
                        {
                            ListOuputCH.Add(ch);
                            ListOuputTableCH.RemoveAt(index);
                        }
                        Utility.SortObservableCollection(ListOuputCH);
                        Utility.SortObservableCollection(ListOuputTableCH);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandLeftOneToCh " + ex.Message);
                    }
                }
            });

            // Mirror of CommandLeftAllToCh: returns every assigned entry to the pool.
            CommandRightAllToTableCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p != null)
                {
                    try
                    {
                        foreach (CH ch in ListOuputCH)
                        {
                            ListOuputTableCH.Add(ch);
                        }
                        ListOuputCH.Clear();

                        Utility.SortObservableCollection(ListOuputTableCH);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandRightAllToTableCh " + ex.Message);
                    }
                }
            });

            // Mirror of CommandLeftOneToCh; here the ListView must show ListOuputCH, because
            // SelectedIndex is applied to that collection.
            CommandRightOneToTableCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p != null)
                {
                    try
                    {
                        CH ch = (p as System.Windows.Controls.ListView).SelectedItem as CH;
                        int index = (p as System.Windows.Controls.ListView).SelectedIndex;
                        if (ch != null)
                        {
                            ListOuputTableCH.Add(ch);
                            ListOuputCH.RemoveAt(index);
                        }
                        Utility.SortObservableCollection(ListOuputCH);
                        Utility.SortObservableCollection(ListOuputTableCH);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandRightOneToTableCh " + ex.Message);
                    }
                }
            });

            // Runs when the view loads: applies the default language, rebuilds the pool from the
            // full master list and refills the assigned list from the snapshot. ListOuputCH is
            // cleared and refilled rather than replaced, keeping the bound instance, while
            // ListOuputTableCH is replaced and relies on its setter's notification.
            CommandLoaded = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                try
                {
                    if (p != null)
                    {
                        XmlLocalizationUtil.SwitchLanguageDefault(p as UserControl);

                        ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);

                        ListOuputCH.Clear();
                        foreach (CH item in listTempOuputCH)
                        {
                            ListOuputCH.Add(item);
                        }

                        CaculationTolerance.ReloadListOuputTableCH(ListOuputCH, ListOuputTableCH);
                        Utility.SortObservableCollection(ListOuputCH);
                        Utility.SortObservableCollection(ListOuputTableCH);
                    }

                }
                catch (Exception ex)
                {
                    _logger.Error("CommandLoaded " + ex.Message);
                }
            });

            // Commits the dialog: copies the assigned entries into listTempOuputCH for the next
            // CommandLoaded, labels them through Utility.SetNameBlock with Block 1, and gives the
            // live collections themselves to the LoggingCSV singleton, where InitData of a later
            // instance reads them back, before closing.
            CommandApply = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p != null)
                {
                    try
                    {
                        listTempOuputCH.Clear();
                        foreach (CH ch in ListOuputCH)
                        {
                            listTempOuputCH.Add(ch);
                        }

                        Utility.SetNameBlock(ListOuputCH, "Block 1");
                        LoggingCSV loggingCSV = LoggingCSV.Instance;
                        loggingCSV.Block1List_ListOuputCH = ListOuputCH;
                        loggingCSV.Block1List_ListOuputTableCH = ListOuputTableCH;

                        CloseUseControl(p);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandApply " + ex.Message);
                    }
                }
            });

            // Closes without touching the snapshot or LoggingCSV; a null parameter is ignored
            // inside CloseUseControl.
            CommandClose = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                try
                {
                    CloseUseControl(p);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandClose " + ex.Message);
                }
            });
        }

        /// <summary>
        /// Runs before the commands are built. The defaults, an empty assigned list and a pool
        /// copied from the master list, are overwritten straight after by the lists LoggingCSV
        /// holds, so the starting state depends on the singleton's Block1 values.
        /// </summary>
        void InitData()
        {
            try
            {
                #region thresholds

                if (ListOuputCH == null)
                {
                    ListOuputCH = new ObservableCollection<CH>();
                }
                if (ListOuputTableCH == null)
                {
                    ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);
                }

                LoggingCSV loggingCSV = LoggingCSV.Instance;

                listTempOuputCH = loggingCSV.Block1List_ListOuputCH;
                ListOuputTableCH = loggingCSV.Block1List_ListOuputTableCH;

                #endregion
            }
            catch (Exception ex)
            {
                _logger.Error("InitData " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the MDI child hosting the view: from the view's logical parent it climbs
        /// LogicalTreeHelper parents until it meets a UserControl or the tree root, and takes that
        /// element's TemplatedParent as the MdiChild. A parameter of another type, or a templated
        /// parent that is not an MdiChild, throws and is only logged, leaving the window open.
        /// </summary>
        void CloseUseControl(object formClose)
        {
            try
            {
                if (formClose != null)
                {
                    TotalJudgementBlock1 TotalJudgementBlock1 = formClose as TotalJudgementBlock1;
                    DependencyObject parent = TotalJudgementBlock1.Parent;
                    while (!(parent is UserControl) && LogicalTreeHelper.GetParent(parent) != null)
                    {
                        parent = LogicalTreeHelper.GetParent(parent);
                    }
                    MdiChild subWindow = (MdiChild)((FrameworkElement)(parent)).TemplatedParent;

                    if (subWindow != null)
                    {
                        subWindow.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

    }
}
