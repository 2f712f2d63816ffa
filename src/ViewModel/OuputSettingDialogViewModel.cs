/*
 * Backs the logging-output dialog: it holds the judgment, timestamp, folder, format and
 * save-method choices, plus two channel lists between which CH items move, from the available list
 * (ListOuputTableCH) to the logged list (ListOuputCH) and back. InitData seeds the fields from the
 * static OuputContentSettingDialog.LoggingCSV, or from defaults while its PathSaveFile is null.
 * The Loaded command resets every connected module's waitHandle and stops Chart.dt, then rebuilds
 * both lists. Apply and Close each set the handles and start the timer again, so the pause ends
 * when the dialog ends through one of them. Apply copies the choices into LoggingCSV and
 * XmlStaticData.XmlLoggingSetting, then writes them to LoggingSetting.xml.
 */
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Logging.command;
using SyveDex.Logging.Utilities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.View;
using SyveDex.View.SubWindows;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyveDex.ViewModel
{
    public class OuputSettingDialogViewModel : BaseViewModel
    {
        private bool _ToleranceJudgenment;
        private bool _TotalJudgenment;
        private bool _Timestamp;
        private string _PathBrowse;
        private ObservableCollection<CH> _ListOuputCH;
        private ObservableCollection<CH> _ListOuputTableCH;
        /// <summary>
        /// Snapshot of the logged channels as seeded by InitData or saved by the last Apply; Loaded
        /// refills ListOuputCH from it, so moves that end in Close are gone on the next open.
        /// </summary>
        private ObservableCollection<CH> listTempOuputCH = new ObservableCollection<CH>();
        /// <summary>
        /// Index of the format choice: Apply maps 0 to TypeFileExport.CSV and 1 to
        /// TypeFileExport.None, and any other value leaves the stored format unchanged.
        /// </summary>
        private int _ItemLogFormatSelect;
        /// <summary>
        /// Index of the save-method choice: 0 maps to AutoSave and 1 to
        /// SpecifyMeasurementCompleted; InitData maps every method other than AutoSave back to 1.
        /// </summary>
        private int _ItemLogSave;
        public ICommand CommandClose { get; set; }
        public ICommand CommandLoaded { get; set; }
        public ICommand CommandApply { get; set; }
        public ICommand CommandBrowse { get; set; }

        public ICommand CommandLeftAllToCh { get; set; }
        public ICommand CommandLeftOneToCh { get; set; }
        public ICommand CommandRightOneToTableCh { get; set; }
        public ICommand CommandRightAllToTableCh { get; set; }

        public bool ToleranceJudgenment { get => _ToleranceJudgenment; set { _ToleranceJudgenment = value; OnPropertyChanged("ToleranceJudgenment"); } }

        public bool TotalJudgenment { get => _TotalJudgenment; set { _TotalJudgenment = value; OnPropertyChanged("TotalJudgenment"); } }

        public bool Timestamp { get => _Timestamp; set { _Timestamp = value; OnPropertyChanged("Timestamp"); } }

        public string PathBrowse { get => _PathBrowse; set { _PathBrowse = value; OnPropertyChanged("PathBrowse"); } }

        public ObservableCollection<CH> ListOuputCH { get => _ListOuputCH; set { _ListOuputCH = value; OnPropertyChanged("ListOuputCH"); } }

        public ObservableCollection<CH> ListOuputTableCH { get => _ListOuputTableCH; set { _ListOuputTableCH = value; OnPropertyChanged("ListOuputTableCH"); } }

        public int ItemLogFormatSelect { get => _ItemLogFormatSelect; set { _ItemLogFormatSelect = value; OnPropertyChanged("ItemLogFormatSelect"); } }

        public int ItemLogSave { get => _ItemLogSave; set { _ItemLogSave = value; OnPropertyChanged("ItemLogSave"); } }

        public OuputSettingDialogViewModel()
        {
            try
            {
                // InitData runs before any command exists, so the first values come from
                // LoggingCSV or the defaults; if a step below throws, the outer catch only logs it
                // and the commands not yet created stay null.
                InitData();
                // BROWSE
                CommandBrowse = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    // The browse runs only when the view passes a parameter, and the folder picker
                    // opens at the current PathBrowse.
                    if (p != null)
                    {
                        try
                        {
                            var dialog = new CommonOpenFileDialog();
                            dialog.InitialDirectory = PathBrowse;
                            dialog.IsFolderPicker = true;
                            // Cancelling leaves PathBrowse as it was.
                            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                            {
                                PathBrowse = dialog.FileName;
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommandBrowse " + e.Message);
                        }
                    }
                });
                // ALLIN
                CommandLeftAllToCh = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    if (p != null)
                    {
                        try
                        {
                            // Every item is copied first and the source cleared after the loop,
                            // because removing from ListOuputTableCH inside the foreach would
                            // throw; only ListOuputCH is sorted since the other list ends empty.
                            foreach (CH item in ListOuputTableCH)
                            {
                                ListOuputCH.Add(item);
                            }
                            ListOuputTableCH.Clear();
                            Utility.SortObservableCollection(ListOuputCH);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommandLeftAllToCh " + e.Message);
                        }
                    }
                });
                // ONEIN
                CommandLeftOneToCh = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    if (p != null)
                    {
                        try
                        {
                            // p must be the ListView that shows ListOuputTableCH, because its
                            // SelectedIndex is used as the position to remove from that
                            // collection. With no selection, select is null and only the two sorts
                            // run.
                            CH select = (p as ListView).SelectedItem as CH;
                            int index = (p as ListView).SelectedIndex;
                            if (select != null)
                            {
                                ListOuputCH.Add(select);
                                ListOuputTableCH.RemoveAt(index);
                            }
                            Utility.SortObservableCollection(ListOuputCH);
                            Utility.SortObservableCollection(ListOuputTableCH);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommandLeftOneToCh " + e.Message);
                        }
                    }
                });
                //ALLOUT
                CommandRightAllToTableCh = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    if (p != null)
                    {
                        try
                        {
                            // Reverse of the all-in move: every logged channel goes back to the
                            // available list, which is then sorted.
                            foreach (CH item in ListOuputCH)
                            {
                                ListOuputTableCH.Add(item);
                            }
                            ListOuputCH.Clear();
                            Utility.SortObservableCollection(ListOuputTableCH);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommandRightAllToTableCh " + e.Message);
                        }
                    }
                });
                //ONEOUT
                CommandRightOneToTableCh = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    if (p != null)
                    {
                        try
                        {
                            // Reverse of the one-in move: p must be the ListView of ListOuputCH,
                            // whose SelectedIndex gives the item removed from it.
                            CH select = (p as ListView).SelectedItem as CH;
                            int index = (p as ListView).SelectedIndex;
                            if (select != null)
                            {
                                ListOuputTableCH.Add(select);
                                ListOuputCH.RemoveAt(index);
                            }
                            Utility.SortObservableCollection(ListOuputCH);
                            Utility.SortObservableCollection(ListOuputTableCH);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommandRightOneToTableCh " + e.Message);
                        }
                    }
                });

                // APPLY
                CommandApply = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    if (p != null)
                    {
                        try
                        {
                            // The choices go to the shared LoggingCSV first; the XML setting
                            // further down is filled from LoggingCSV, not from the dialog fields.
                            OuputContentSettingDialog.LoggingCSV.ToleranceJud = ToleranceJudgenment;
                            OuputContentSettingDialog.LoggingCSV.ToTalJud = TotalJudgenment;
                            OuputContentSettingDialog.LoggingCSV.TimeStamp = Timestamp;
                            OuputContentSettingDialog.LoggingCSV.PathSaveFile = PathBrowse;
                            // A copy, so moves made later in a dialog reach logging only through
                            // another Apply.
                            OuputContentSettingDialog.LoggingCSV.ListCHArthmeticsAndCH = new ObservableCollection<CH>(ListOuputCH);
                            switch (ItemLogFormatSelect)
                            {
                                case 0:
                                    OuputContentSettingDialog.LoggingCSV.GetTypeFileExport = UtilityLogging.TypeFileExport.CSV;
                                    break;
                                case 1:
                                    OuputContentSettingDialog.LoggingCSV.GetTypeFileExport = UtilityLogging.TypeFileExport.None;
                                    break;
                            }
                            switch (ItemLogSave)
                            {
                                case 0:
                                    OuputContentSettingDialog.LoggingCSV.GetTypeSaveMethod = UtilityLogging.TypeSaveMethod.AutoSave;
                                    break;
                                case 1:
                                    OuputContentSettingDialog.LoggingCSV.GetTypeSaveMethod = UtilityLogging.TypeSaveMethod.SpecifyMeasurementCompleted;
                                    break;
                            }
                            // temp clear
                            listTempOuputCH.Clear();
                            // LIST XMLCH
                            List<XmlCH> listCHOutput = new List<XmlCH>();
                            foreach (var item in ListOuputCH)
                            {
                                listTempOuputCH.Add(item);
                                listCHOutput.Add(new XmlCH() { ID = item.ID_IFEJForCH });
                            }
                            //AS LOGGING DATA
                            XmlStaticData.XmlLoggingSetting.ToleranceJud = OuputContentSettingDialog.LoggingCSV.ToleranceJud;
                            XmlStaticData.XmlLoggingSetting.ToTalJud = OuputContentSettingDialog.LoggingCSV.ToTalJud;
                            XmlStaticData.XmlLoggingSetting.TimeStamp = OuputContentSettingDialog.LoggingCSV.TimeStamp;
                            XmlStaticData.XmlLoggingSetting.PathSaveFile = OuputContentSettingDialog.LoggingCSV.PathSaveFile;
                            XmlStaticData.XmlLoggingSetting.TypeFileExport = OuputContentSettingDialog.LoggingCSV.GetTypeFileExport;
                            XmlStaticData.XmlLoggingSetting.TypeSaveMethod = OuputContentSettingDialog.LoggingCSV.GetTypeSaveMethod;
                            XmlStaticData.XmlLoggingSetting.ListCH = listCHOutput;
                            // WRITE LOGGING DATA
                            XMLHelper.Instance.WriteLoggingSettingDataToXml(XmlStaticData.XmlLoggingSetting, XmlConstant.FOLDER_LOGGING_SETTING_PATH, "LoggingSetting.xml");
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommandApply " + e.Message);
                        }
                        finally
                        {
                            // The finally runs whether or not saving failed: the window is closed
                            // (p must be the Window, and a failed close is ignored), then each
                            // module handle is set and Chart.dt started, undoing the pause made by
                            // Loaded.
                            try
                            {
                                (p as Window).Close();
                            }
                            catch (Exception) { }
                            foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                            {
                                mIF.waitHandle.Set();
                            }
                            Chart.dt.Start();
                        }
                    }
                });

                //CLOSE
                CommandClose = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    try
                    {
                        // Closing without Apply leaves LoggingCSV and the file unchanged; the
                        // finally resumes the modules and Chart.dt even when p is null or the
                        // close throws.
                        if (p != null)
                        {
                            (p as Window).Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                        {
                            mIF.waitHandle.Set();
                        }
                        Chart.dt.Start();
                    }
                });

                //LOADED
                CommandLoaded = new RelayCommand<object>((p) => { return true; }, (p) =>
                {
                    try
                    {
                        if (p != null)
                        {
                            // Resetting each connected module's waitHandle and stopping Chart.dt
                            // hold them while the dialog is open; Apply or Close set them again.
                            foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                            {
                                mIF.waitHandle.Reset();
                            }
                            Chart.dt.Stop();
                            XmlLocalizationUtil.SwitchLanguageDefault(p as Window);
                            // The available list is rebuilt on each open from the main screen's
                            // current channels and arithmetic channels, so channels added since
                            // the last open appear.
                            ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);
                            // ListOuputCH is refilled from the snapshot of the last applied
                            // channels.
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
                    catch (Exception e)
                    {
                        // The pause is undone here so a failed load does not leave the modules and
                        // Chart.dt stopped.
                        _logger.Error("CommandLoaded " + e.Message);
                        foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                        {
                            mIF.waitHandle.Set();
                        }
                        Chart.dt.Start();
                    }
                });

            }
            catch (Exception e)
            {
                _logger.Error("OuputSettingDialogViewModel " + e.Message);
            }
        }

        /// <summary>
        /// Fills the dialog state from LoggingCSV. A null PathSaveFile counts as nothing saved yet:
        /// all three flags on, CSV, AutoSave, Constant.FOLDER_LOGGING_PATH, no logged channels and
        /// every main-screen channel available. The snapshot stays empty in that case, so Loaded
        /// shows an empty logged list. The null checks on the two lists keep any collection already
        /// assigned.
        /// </summary>
        private void InitData()
        {
            if (OuputContentSettingDialog.LoggingCSV.PathSaveFile == null)
            {
                ToleranceJudgenment = true;
                TotalJudgenment = true;
                Timestamp = true;
                ItemLogFormatSelect = 0;
                ItemLogSave = 0;
                PathBrowse = Constant.FOLDER_LOGGING_PATH;
                if (ListOuputCH == null)
                {
                    ListOuputCH = new ObservableCollection<CH>();
                }
                if (ListOuputTableCH == null)
                {
                    ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);
                }
            }
            else
            {
                ToleranceJudgenment = OuputContentSettingDialog.LoggingCSV.ToleranceJud;
                TotalJudgenment = OuputContentSettingDialog.LoggingCSV.ToTalJud;
                Timestamp = OuputContentSettingDialog.LoggingCSV.TimeStamp;
                PathBrowse = OuputContentSettingDialog.LoggingCSV.PathSaveFile;
                if (OuputContentSettingDialog.LoggingCSV.GetTypeFileExport == UtilityLogging.TypeFileExport.CSV)
                {
                    ItemLogFormatSelect = 0;
                }
                else
                {
                    ItemLogFormatSelect = 1;
                }
                if (OuputContentSettingDialog.LoggingCSV.GetTypeSaveMethod == UtilityLogging.TypeSaveMethod.AutoSave)
                {
                    ItemLogSave = 0;
                }
                else
                {
                    ItemLogSave = 1;
                }

                // A null collection in LoggingCSV is replaced by an empty one so the copy below
                // has a source.
                if (OuputContentSettingDialog.LoggingCSV.ListCHArthmeticsAndCH == null)
                {
                    OuputContentSettingDialog.LoggingCSV.ListCHArthmeticsAndCH = new ObservableCollection<CH>();
                }
                // A copy of LoggingCSV's collection, so edits in the dialog reach LoggingCSV only
                // on Apply.
                if (ListOuputCH == null)
                {
                    ListOuputCH = new ObservableCollection<CH>(OuputContentSettingDialog.LoggingCSV.ListCHArthmeticsAndCH);
                }
                if (ListOuputTableCH == null)
                {
                    ListOuputTableCH = new ObservableCollection<CH>(MainScreenViewModel.listChAndCHArithmetics);
                }
                // The snapshot starts from the stored channels so Loaded can restore them.
                foreach (CH item in ListOuputCH)
                {
                    listTempOuputCH.Add(item);
                }
            }
        }
    }
}
