/*
 * Splits CH items between a source list, ListOuputTableCH, and a chosen list, ListOuputCH, for
 * Block 4. The constructor restores state from the LoggingCSV singleton. The Loaded command then
 * rebuilds the source from MainScreenViewModel.listChAndCHArithmetics, refills the chosen list
 * from the last applied snapshot and passes both lists to
 * CaculationTolerance.ReloadListOuputTableCH. Move commands shift the selected item, or every
 * item, between the lists and re-sort them. Apply snapshots the chosen list, labels it "Block 4",
 * hands both lists to LoggingCSV and closes the hosting MDI child; Close only closes.
 */
using SyveDex.Entities;
using SyveDex.Logging.command;
using SyveDex.Logging.models;
using SyveDex.Utilities;
using SyveDex.View.SubWindows;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// Every can-execute delegate returns true. Each handler instead returns early on a null
    /// parameter and logs any exception under its command name rather than rethrowing it.
    /// </summary>
    class TotalJudgementBlock4ViewModel : BaseViewModel
    {
        #region Binding
        public ICommand CommandApply { get; set; }
        public ICommand CommandClose { get; set; }
        public ICommand CommandLoaded { get; set; }
        public ICommand CommandLeftAllToCh { get; set; }
        public ICommand CommandLeftOneToCh { get; set; }
        public ICommand CommandRightOneToTableCh { get; set; }
        public ICommand CommandRightAllToTableCh { get; set; }

            private ObservableCollection<CH> _ListOuputCH;
        public ObservableCollection<CH> ListOuputCH
        {
            get
            {
                return _ListOuputCH;
            }

            set
            {
                _ListOuputCH = value;
                OnPropertyChanged("ListOuputCH");
            }
        }

        private ObservableCollection<CH> _ListOuputTableCH;
        /// <summary>
        /// Loaded replaces this whole collection, so the PropertyChanged raised here is what lets
        /// the bound view show the new one.
        /// </summary>
        public ObservableCollection<CH> ListOuputTableCH
        {
            get
            {
                return _ListOuputTableCH;
            }

            set
            {
                _ListOuputTableCH = value;
                OnPropertyChanged("ListOuputTableCH");
            }
        }

        #endregion

        /// <summary>
        /// Use to reload data when loaded form
        /// </summary>
        private ObservableCollection<CH> listTempOuputCH = new ObservableCollection<CH>();

        public TotalJudgementBlock4ViewModel()
        {
            InitData();

            #region Exec command
            CommandLeftAllToCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p == null)
                    return;
                try
                {
                    foreach (var item in ListOuputTableCH)
                    {
                        ListOuputCH.Add(item);
                    }

                    // The source is cleared only after the loop, because clearing the collection
                    // being enumerated would throw. Only the chosen list needs sorting, since the
                    // source is now empty.
                    ListOuputTableCH.Clear();

                    Utility.SortObservableCollection(ListOuputCH);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandLeftAllToCh " + ex.Message);
                }
            });

            CommandLeftOneToCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p == null)
                    return;
                try
                {
                    // The parameter must be the ListView bound to ListOuputTableCH, because the
                    // item is removed by that view's SelectedIndex. Example: source [A, B, C] with
                    // B selected gives index 1, so B joins ListOuputCH and the source becomes [A,
                    // C].
                    CH item = (p as ListView).SelectedItem as CH;
                    int itemIndex = (p as ListView).SelectedIndex;
                    // With nothing selected, SelectedItem is null, so nothing moves but both sorts
                    // still run.
                    if (item != null)
                    {
                        ListOuputCH.Add(item);
                        ListOuputTableCH.RemoveAt(itemIndex);
                    }

                    Utility.SortObservableCollection(ListOuputCH);
                    Utility.SortObservableCollection(ListOuputTableCH);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandLeftOneToCh " + ex.Message);
                }
            });

            CommandRightAllToTableCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p == null)
                    return;

                try
                {
                    foreach (var item in ListOuputCH)
                    {
                        ListOuputTableCH.Add(item);
                    }

                    ListOuputCH.Clear();

                    Utility.SortObservableCollection(ListOuputTableCH);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandRightAllToTableCh " + ex.Message);
                }
            });

            CommandRightOneToTableCh = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p == null)
                    return;

                try
                {
                    // This mirrors the single move above: the ListView here shows ListOuputCH, and
                    // its selected item goes to ListOuputTableCH.
                    CH item = (p as ListView).SelectedItem as CH;
                    int itemIndex = (p as ListView).SelectedIndex;

                    if (item != null)
                    {
                        ListOuputTableCH.Add(item);
                        ListOuputCH.RemoveAt(itemIndex);
                    }

                    Utility.SortObservableCollection(ListOuputCH);
                    Utility.SortObservableCollection(ListOuputTableCH);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandRightOneToTableCh " + ex.Message);
                }
            });

            CommandLoaded = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                try
                {
                    if (p == null)
                        return;

                    XmlLocalizationUtil.SwitchLanguageDefault(p as UserControl);

                    // The source is rebuilt from the full main list on every load, discarding the
                    // collection that InitData restored.
                    ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);
                    // clear data in table in case reset
                    ListOuputCH.Clear();

                    #region load data from memory
                    // Items are added to the existing collection rather than replacing it, so
                    // bindings to ListOuputCH stay attached.
                    foreach (CH item in listTempOuputCH)
                    {
                        ListOuputCH.Add(item);
                    }
                    #endregion

                    // This runs only after the chosen list is refilled, so the restored choice and
                    // the full source list reach it together.
                    CaculationTolerance.ReloadListOuputTableCH(ListOuputCH, ListOuputTableCH);

                    Utility.SortObservableCollection(ListOuputCH);
                    Utility.SortObservableCollection(ListOuputTableCH);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandLoaded " + ex.Message);
                }
            });

            CommandApply = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                if (p == null)
                    return;
                try
                {
                    #region save data in memory
                    // Items are copied one by one into a separate collection, so later moves in
                    // ListOuputCH do not alter what the next Loaded restores.
                    listTempOuputCH.Clear();
                    foreach (CH item in ListOuputCH)
                    {
                        listTempOuputCH.Add(item);
                    }
                    #endregion
                    Utility.SetNameBlock(ListOuputCH, "Block 4");
                    LoggingCSV _LoggingCSV = LoggingCSV.Instance;
                    // Both collections go to the LoggingCSV singleton, where the next InitData of
                    // this view model reads them back.
                    _LoggingCSV.Block4List_ListOuputCH = ListOuputCH;
                    _LoggingCSV.Block4List_ListOuputTableCH = ListOuputTableCH;

                    // Closing is the last step, so a failure above is logged and leaves the window
                    // open.
                    CloseUseControl(p);
                }
                catch(Exception ex)
                {
                    _logger.Error("CommandApply " + ex.Message);
                }
            });

            // Nothing is written to the snapshot or to LoggingCSV, so the next load shows the last
            // applied choice.
            CommandClose = new RelayCommand<object>((p) => { return true; }, (p) =>
            {
                try
                {
                    if (p == null)
                        return;
                    CloseUseControl(p);
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandClose " + ex.Message);
                }
            });
            #endregion
        }

        /// <summary>
        /// Creates any missing collections, then takes listTempOuputCH and ListOuputTableCH from
        /// what Apply last stored on LoggingCSV. Loaded rebuilds ListOuputTableCH, so the restored
        /// source matters only until the view loads.
        /// </summary>
        private void InitData()
        {
            try
            {
                if (ListOuputCH == null)
                {
                    ListOuputCH = new ObservableCollection<CH>();
                }

                if (ListOuputTableCH == null)
                {
                    ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);
                }

                #region load data from memory
                LoggingCSV _LoggingCSV = LoggingCSV.Instance;
                listTempOuputCH = _LoggingCSV.Block4List_ListOuputCH;
                ListOuputTableCH = _LoggingCSV.Block4List_ListOuputTableCH;
                #endregion
            }
            catch (Exception e)
            {
                _logger.Error("InitData " + e.Message);
            }
        }

        /// <summary>
        /// close usercontrol
        /// </summary>
        private void CloseUseControl(object formClose)
        {
            try
            {
                if (formClose != null)
                {
                    // formClose must be the TotalJudgementBlock4 view. The loop climbs the logical
                    // tree from its parent until it meets a UserControl or runs out of parents,
                    // then uses the element it reached.
                    TotalJudgementBlock4 control = formClose as TotalJudgementBlock4;
                    var parent = control.Parent;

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
                    // That element's TemplatedParent is cast to MdiChild. A null result is skipped
                    // by ?., while any other type throws and is logged below.
                    var mdiChild = (WPF.MDI.MdiChild)((FrameworkElement)parent).TemplatedParent;
                    mdiChild?.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

        }
    }
}
