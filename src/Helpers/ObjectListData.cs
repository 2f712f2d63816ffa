/*
 * Keeps static registries of open counter and CH setting dialogs, so they can be disposed and
 * closed together. Removes meter and chart entries from DisplayComponent's shared lists when their
 * MDI window closes. Also supplies combo-box helpers that sort key/value lists by numeric key and
 * pick the next arbitrary ID not yet used. Dialogs must be registered through the two Add methods
 * to be reached by the close methods. All methods except those Add methods catch exceptions and
 * log only the message, returning a fallback value where they have one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SyveDex.Entities;
using SyveDex.Utilities;
using SyveDex.View;
using SyveDex.View.SubWindows;
using SyveDex.ViewModel;
using WPF.MDI;

namespace SyveDex.Helpers
{
    public class ObjectListData
    {
        protected static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Entries are added by AddCounterSettingDialogOpen and removed only all at once, by
        /// HandleCloseCounterSettingDialog.
        /// </summary>
        public static List<CounterSettingDialog> CounterSettingDialogsListOpen = new List<CounterSettingDialog>();
        public static List<CHSettingDialog> CHSettingDialogListOpen = new List<CHSettingDialog>();

        #region Handle close(MDIChild) subwindows       
        /// <summary>
        /// Accepts any routed event sender. It returns quietly when the sender is not an MdiChild
        /// or its content is not a StyleWindow; otherwise it removes every meter and chart entry
        /// carrying that window's GUID.
        /// </summary>
        public static void CloseHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                MdiChild mdiChild = sender as MdiChild;
                if (mdiChild == null)
                    return;
                StyleWindow ctl = mdiChild.Content as StyleWindow;
                if (ctl != null)
                {

                    HandleCloseSubwindows(ctl.StrGUID);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

        }

        #endregion

        #region Handle close Counter setting dialog
        public static void AddCounterSettingDialogOpen(CounterSettingDialog counterSettingDialog)
        {
            CounterSettingDialogsListOpen.Add(counterSettingDialog);
        }
        public static void HandleCloseCounterSettingDialog()
        {
            try
            {
                // Each view model is disposed before its window closes. If any step throws, the
                // loop stops and Clear is skipped, so the list keeps every entry, including those
                // already closed.
                for (int i = 0; i < CounterSettingDialogsListOpen.Count; i++)
                {
                    CounterSettingDialog itemWindow = CounterSettingDialogsListOpen[i];
                    CounterSettingViewModel itemViewModel = itemWindow.DataContext as CounterSettingViewModel;
                    if (itemViewModel!=null)
                        itemViewModel.Dispose();
                    itemWindow.Close();
                }

                CounterSettingDialogsListOpen.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

        }

        #endregion

        #region Handle close Arithmetic CH setting dialog
        public static void AddChAritmeticSettingDialogOpen(CHSettingDialog chSettingDialog)
        {
            CHSettingDialogListOpen.Add(chSettingDialog);
        }
        public static void HandleCloseArithmeticSettingDialog()
        {
            try
            {
                // Same dispose-then-close sequence as for the counter dialogs, applied to the
                // registered CH setting dialogs.
                for (int i = 0; i < CHSettingDialogListOpen.Count; i++)
                {
                    CHSettingDialog itemWindow = CHSettingDialogListOpen[i];
                    CHSettingDialogViewModel itemViewModel = itemWindow.DataContext as CHSettingDialogViewModel;
                    if (itemViewModel != null)
                        itemViewModel.Dispose();
                    itemWindow.Close();
                }

                CHSettingDialogListOpen.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

        }

        #endregion
        #region Function handle close subwindow
        public static void HandleCloseSubwindows(string strGuid)
        {
            try
            {
                //Remove Item from current list
                for (int i = 0; i < DisplayComponent.CurrentMetersList.Count; i++)
                {
                    if (DisplayComponent.CurrentMetersList[i].StrGUID == strGuid)
                    {
                        DisplayComponent.CurrentMetersList.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the element that shifted into index i
                        // from being skipped, so every match is removed, not just the first.
                        i--;
                    }
                }

                // Charts are cleaned the same way as meters, matched by the same GUID.
                for (int i = 0; i < DisplayComponent.CurrentChartsList.Count; i++)
                {
                    if (DisplayComponent.CurrentChartsList[i].StrGUID == strGuid)
                    {
                        DisplayComponent.CurrentChartsList.RemoveAt(i);
                        i--;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

        }
        #endregion

        #region Function Sorting ObservableCollection By Key
        /// <summary>
        /// Sorts in place with an exchange sort, comparing each position with every later one and
        /// swapping when the earlier key is larger. The same collection is returned. For example,
        /// keys "3", "1", "x" end as "x", "1", "3", because "x" parses as 0.
        /// </summary>
        public static ObservableCollection<CboKeyValue> SortObservableCollectionByKey(ref ObservableCollection<CboKeyValue> keyValueList)
        {
            CboKeyValue cboKeyValueTemp = new CboKeyValue();
            try
            {
                if (keyValueList == null)
                    return null;
                if (keyValueList != null)
                {
                    for (int i = 0; i < keyValueList.Count; i++)
                    {
                        for (int j = i + 1; j < keyValueList.Count; j++)
                        {
                            int keyI = 0;
                            int keyJ = 0;
                            // A key that fails to parse counts as 0, so such entries sort ahead of
                            // every positive key.
                            int.TryParse(keyValueList[i].Key, out keyI);
                            int.TryParse(keyValueList[j].Key, out keyJ);
                            if (keyI > keyJ)
                            {
                                cboKeyValueTemp = keyValueList[j];
                                keyValueList[j] = keyValueList[i];
                                keyValueList[i] = cboKeyValueTemp;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return keyValueList;
        }

        #endregion

        #region Function Add Item to Sorting ObservableCollection By Key
        public static CboKeyValue AddItemToSortObservableCollectionByKey(ObservableCollection<CboKeyValue> keyValueList, CboKeyValue item)
        {
            try
            {
                if (keyValueList == null || item == null)
                    return null;

                int keyValue = 0;
                int.TryParse(item.Key, out keyValue);
                // Keys below 50, including any that fail to parse, overwrite the first list entry
                // instead of being looked up. An empty list throws here, and the catch then
                // returns a new CboKeyValue.
                if (keyValue < 50)
                {
                    keyValueList[0].Value = item.Value;// Add update 
                    keyValueList[0].Key = item.Key;
                    return keyValueList[0];

                }
                else
                {
                    for (int i = 0; i < keyValueList.Count; i++)
                    {
                        // Matching is by exact string key. If no entry matches, the loop ends and
                        // the method falls through to the new CboKeyValue below.
                        if (item.Key == keyValueList[i].Key)
                        {
                            // The matching item is kept before sorting, which may move it from
                            // index i.
                            CboKeyValue found = keyValueList[i];
                            SortObservableCollectionByKey(ref keyValueList);
                            return found;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            // Reached after an exception or a failed lookup, so callers get an empty object here
            // but null when either input was null.
            return new CboKeyValue();
        }

        #endregion

        #region Set key of Jace Counter ID
        public static string GetArbitraryIdNext(List<string> currentArbitraryIdList)
        {
            List<string> lstIdArbitraryIdTemp = new List<string>();
            try
            {

                // The array order is kept in the copy, and it decides which free ID wins.
                for (int i = 0; i < Constant.ARBITRARY_ID_ARRAY.Length; i++)
                {
                    lstIdArbitraryIdTemp.Add(Constant.ARBITRARY_ID_ARRAY[i]);
                }

                if (currentArbitraryIdList == null)
                    return string.Empty;

                foreach (var item in currentArbitraryIdList)
                {

                    for (int i = 0; i < lstIdArbitraryIdTemp.Count; i++)
                    {
                        // Removes every copy of a used ID. For example, with IDs "1", "2", "3" and
                        // used "1" and "3", only "2" remains and is returned.
                        if (lstIdArbitraryIdTemp[i] == item)
                        {
                            lstIdArbitraryIdTemp.RemoveAt(i);
                            i--;
                        }

                    }
                }

                // When every ID is taken, the method falls through and returns an empty string.
                if (lstIdArbitraryIdTemp.Count > 0)
                {
                    return lstIdArbitraryIdTemp[0];
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            return string.Empty;
        }
        #endregion

        #region Set key of Jace Counter ID
        public static List<string> GetListEjcounterIdSelected(ModuleIF moduleIFSelected)
        {
            List<string> currentArbitraryIdList = new List<string>();
            try
            {
                // A null module or counter list yields an empty list, and duplicate IDs are kept
                // as they appear.
                if (moduleIFSelected != null && moduleIFSelected.ListEJCounter != null)
                {
                    foreach (EJCounter item in moduleIFSelected.ListEJCounter)
                    {
                        currentArbitraryIdList.Add(item.EJCounterID);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return currentArbitraryIdList;
        }

        #endregion

        #region Update item of Arbitrary ID of Counter config dialog
        public static CboKeyValue UpdateAutoArbitraryId(ObservableCollection<CboKeyValue> keyValueList, CboKeyValue item)
        {
            try
            {
                if (keyValueList == null || item == null)
                    return null;

                int keyValue = 0;
                int.TryParse(item.Key, out keyValue);
                // Always overwrites the first entry, whatever the key. An empty list throws here,
                // and the exception is caught and logged.
                keyValueList[0].Key = item.Key;
                keyValueList[0].Value = item.Value;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            // Returns a new CboKeyValue rather than the updated entry, so the updated values must
            // be read from keyValueList[0].
            return new CboKeyValue();
        }

        #endregion


    }
}
