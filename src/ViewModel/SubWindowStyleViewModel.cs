/*
 * Drives a sub-window that shows a chosen number of channel tiles, all drawn in one style:
 * Counter, Meter or Chart. Setting ItemSelectValue calls GetListCH, which grows or shrinks
 * ListDetailCH to that count, fills new slots from the channels of connected modules (or once from
 * a saved layout when Constant.CHECK_RESTORE_LAYOUT is set) and pads the rest with "No CH"
 * placeholders. Setting ItemSelectValueType retags each tile's ComponentType and, when ParentMdi
 * is set, retitles the MDI window from the language resources. GetListCH reads the style already
 * stored; while it is null, tagging throws and the error is only logged.
 */
using SyveDex.Entities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.View;
using SyveDex.View.SubWindows;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WPF.MDI;

namespace SyveDex.ViewModel
{
    public class SubWindowStyleViewModel : BaseViewModel
    {
        /// <summary>
        /// Window whose Title follows the style; while it is null the title is left alone.
        /// </summary>
        public MdiChild ParentMdi;
        private ObservableCollection<CH> _ListDetailCH;
        private int _itemSelectValue;
        /// <summary>
        /// Style name; every use matches it by substring, so any text containing Meter or Chart
        /// selects that style.
        /// </summary>
        private string _itemSelectValueType;
        private ObservableCollection<CH> _ListChAndArthmeticCH;
        private CH _chanelOrArithmeticSelected;
        private CH _Ch_Cha;
        /// <summary>
        /// Resources for the language current at construction; ItemSelectValueType reloads them
        /// before each title change.
        /// </summary>
        private ResourceDictionary resDic = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
        public ObservableCollection<CH> ListDetailCH { get => _ListDetailCH; set { _ListDetailCH = value; OnPropertyChanged("ListDetailCH"); } }
        /// <summary>
        /// Count choices for the view, filled with 1 to 32 by CreateViewCount.
        /// </summary>
        public ObservableCollection<int> ListcountCH { get; set; }
        /// <summary>
        /// Setting the count raises no PropertyChanged; it only resizes ListDetailCH using the
        /// stored style.
        /// </summary>
        public int ItemSelectValue
        {
            get => _itemSelectValue;
            set
            {
                _itemSelectValue = value;
                GetListCH(_itemSelectValue, _itemSelectValueType);
            }
        }
        public string ItemSelectValueType
        {
            get => _itemSelectValueType;
            set
            {
                _itemSelectValueType = value;
                LoadViewType(_itemSelectValueType);
                if (ParentMdi != null)
                {
                    if (value != null)
                    {
                        // Read again so the title follows a language chosen since the window opened.
                        resDic = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                        // The checks run in order, so a string containing both Counter and Meter
                        // gets the Counter title, and a string with none of the three leaves the
                        // title unchanged.
                        if (value.Contains("Counter"))
                        {
                            ParentMdi.Title = resDic["248_SubWindow_02"].ToString();
                        }
                        else if (value.Contains("Meter"))
                        {
                            ParentMdi.Title = resDic["249_SubWindow_02"].ToString();
                        }
                        else if (value.Contains("Chart"))
                        {
                            ParentMdi.Title = resDic["250_SubWindow_02"].ToString();
                        }
                    }
                }

            }
        }
        public ObservableCollection<string> ListComponentType { get; set; }
        public ObservableCollection<CH> ListChAndArthmeticCH { get => _ListChAndArthmeticCH; set { _ListChAndArthmeticCH = value; OnPropertyChanged("ListChAndArthmeticCH"); } }
        public CH ChanelOrArithmeticSelected { get => _chanelOrArithmeticSelected; set { _chanelOrArithmeticSelected = value; OnPropertyChanged("ChanelOrArithmeticSelected"); } }
        public CH Ch_Cha { get => _Ch_Cha; set { _Ch_Cha = value; OnPropertyChanged("Ch_Cha"); } }
        public ICommand CommandClearError { get; set; }
        public ICommand CommandSettingCH { get; set; }
        public ICommand CommandViewSettingCH { get; set; }

        public SubWindowStyleViewModel()
        {
            ListDetailCH = new ObservableCollection<CH>();
            ListChAndArthmeticCH = MainScreenViewModel.listChAndCHArithmetics;
            CreateViewCount();
        }

        /// <summary>
        /// Resizes ListDetailCH to countCHAddList and keeps the tiles already at the front.
        /// Example: with 2 tiles, count 5 and three real channels, the loop starts at index 2, adds
        /// the third channel, then two "No CH" placeholders fill slots 4 and 5. Shrinking from 6 to
        /// 4 removes index 5, then index 4. The default empty TypeView matches neither Meter nor
        /// Chart, so it gives Counter.
        /// </summary>
        public void GetListCH(int countCHAddList = 0, string TypeView = "")
        {
            try
            {
                Constant.OPEN_DISPLAYSETTING = false;
                ObservableCollection<CH> listchReality = new ObservableCollection<CH>();
                // A restore runs once: the flag and Constant.subWindows are cleared right after,
                // so later resizes take channels from the connected modules.
                if (Constant.CHECK_RESTORE_LAYOUT)
                {
                    AssignlistCHRealityCH(listchReality);
                    Constant.CHECK_RESTORE_LAYOUT = false;
                    Constant.subWindows = null;
                }
                else
                {
                    // get list CH
                    foreach (ModuleIF module in ThreadCheckUSB.GetlistModuleIFConnect())
                    {
                        if (module != null && module.ListEJCounter != null)
                        {
                            foreach (EJCounter ejc in module.ListEJCounter)
                            {
                                if (ejc.ListCH != null)
                                {
                                    foreach (CH item in ejc.ListCH)
                                    {
                                        listchReality.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

                if (ListDetailCH.Count < countCHAddList)
                {
                    // Only channels past the current length are taken, so new slot i gets real
                    // channel i; the tiles already shown aren't compared with this list.
                    if (ListDetailCH.Count < listchReality.Count)
                    {
                        for (int i = ListDetailCH.Count; i < listchReality.Count; i++)
                        {
                            ListDetailCH.Add(listchReality[i]);
                            if (ListDetailCH.Count == countCHAddList)
                            {
                                break;
                            }
                        }
                    }
                    if (ListDetailCH.Count < countCHAddList)
                    {
                        while (ListDetailCH.Count < countCHAddList)
                        {
                            CH noneCH = new CH();
                            noneCH.ValueCount = "No CH";
                            if (TypeView.Contains("Meter"))
                            {
                                noneCH.ComponentType = "Meter";
                            }
                            else if (TypeView.Contains("Chart"))
                            {
                                noneCH.ComponentType = "Chart";
                            }
                            else
                            {
                                noneCH.ComponentType = "Counter";
                            }
                            ListDetailCH.Add(noneCH);
                        }
                    }
                }
                else if (ListDetailCH.Count > countCHAddList)
                {
                    for (int j = ListDetailCH.Count; j > countCHAddList; j--)
                    {
                        ListDetailCH.RemoveAt(j - 1);
                    }
                }
                // Every tile, kept or new and placeholders included, is retagged to the current
                // style.
                foreach (CH ch in ListDetailCH)
                {
                    if (TypeView.Contains("Meter"))
                    {
                        ch.ComponentType = "Meter";
                    }
                    else if (TypeView.Contains("Chart"))
                    {
                        ch.ComponentType = "Chart";
                    }
                    else 
                    {
                        ch.ComponentType = "Counter";
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("GetListCH " + e.Message);
            }
        }

        /// <summary>
        /// Applies the style to the existing tiles without changing their count.
        /// </summary>
        private void LoadViewType(string TypeView)
        {
            try
            {
                if (ListDetailCH == null)
                {
                    return;
                }
                foreach (CH ch in ListDetailCH)
                {
                    if (TypeView.Contains("Meter"))
                    {
                        ch.ComponentType = "Meter";
                    }
                    else if (TypeView.Contains("Chart"))
                    {
                        ch.ComponentType = "Chart";
                    }
                    else 
                    {
                        ch.ComponentType = "Counter";
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("LoadViewType " + e.Message);
            }
        }
        private void CreateViewCount()
        {
            ListcountCH = new ObservableCollection<int>();
            for (int i = 1; i <= 32; i++)
            {
                ListcountCH.Add(i);
            }
        }

        /// <summary>
        /// Fills the given list for a restore. &amp;&amp; binds tighter than ||, so the test reads
        /// (listCHReality == null &amp;&amp; Constant.subWindows == null) ||
        /// Constant.subWindows.ListCH == null; a saved layout with no ListCH therefore takes every
        /// channel of the connected modules.
        /// </summary>
        private void AssignlistCHRealityCH(ObservableCollection<CH> listCHReality)
        {
            try
            {
                if (listCHReality == null && Constant.subWindows == null || Constant.subWindows.ListCH == null)
                {
                    // ALL CH
                    foreach (ModuleIF module in ThreadCheckUSB.GetlistModuleIFConnect())
                    {
                        if (module != null && module.ListEJCounter != null)
                        {
                            foreach (EJCounter ejc in module.ListEJCounter)
                            {
                                if (ejc.ListCH != null)
                                {
                                    foreach (CH item in ejc.ListCH)
                                    {
                                        listCHReality.Add(item);
                                    }
                                }
                            }
                        }
                    }
                    return;
                }

                // Keeps the saved order: each saved ID adds every matching item from
                // ListChAndArthmeticCH, marked CheckRestore, or else one placeholder carrying that
                // ID. Example: saved IDs a and x with only a present gives the a item, then a "No
                // CH" tile for x.
                for (int i = 0; i < Constant.subWindows.ListCH.Count; i++)
                {
                    bool isExist = false;
                    foreach (CH item in ListChAndArthmeticCH)
                    {
                        if (Constant.subWindows.ListCH[i].ID.Equals(item.ID_IFEJForCH))
                        {
                            item.CheckRestore = true;
                            listCHReality.Add(item);
                            isExist = true;
                        }
                    }
                    if (!isExist)
                    {
                        CH noneCH = new CH();
                        noneCH.ID_IFEJForCH = Constant.subWindows.ListCH[i].ID;
                        noneCH.ValueCount = "No CH";
                        noneCH.CheckRestore = true;
                        listCHReality.Add(noneCH);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("AsignCHRestore " + e.Message);
            }
        }
    }
}
