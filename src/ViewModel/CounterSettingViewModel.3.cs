using SyveDex.Helpers;
using SyveDex.Xml.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace SyveDex.ViewModel
{
    // Scaffold: the missing part of CounterSettingViewModel, owed by the issue "Counter settings dialog".
    public partial class CounterSettingViewModel
    {
        public string TxtCH1_Id { get => _txtCH1_Id; set => _txtCH1_Id = value; }
        public string TxtCH2_Id { get => _txtCH2_Id; set => _txtCH2_Id = value; }
        public string TxtCH1_name { get => _txtCH1_name; set => _txtCH1_name = value; }
        public string TxtCH2_name { get => _txtCH2_name; set => _txtCH2_name = value; }
        public string TxtCH1_Preset_value { get => _txtCH1_Preset_value; set => _txtCH1_Preset_value = value; }
        public string TxtCH2_Preset_value { get => _txtCH2_Preset_value; set => _txtCH2_Preset_value = value; }
        public string TxtCH1_S1_lower { get => _txtCH1_S1_lower; set => _txtCH1_S1_lower = value; }
        public string TxtCH1_S2 { get => _txtCH1_S2; set => _txtCH1_S2 = value; }
        public string TxtCH1_S3 { get => _txtCH1_S3; set => _txtCH1_S3 = value; }
        public string TxtCH1_S4_upper { get => _txtCH1_S4_upper; set => _txtCH1_S4_upper = value; }
        public string TxtCH2_S1_lower { get => _txtCH2_S1_lower; set => _txtCH2_S1_lower = value; }
        public string TxtCH2_S2 { get => _txtCH2_S2; set => _txtCH2_S2 = value; }
        public string TxtCH2_S3 { get => _txtCH2_S3; set => _txtCH2_S3 = value; }
        public string TxtCH2_S4_upper { get => _txtCH2_S4_upper; set => _txtCH2_S4_upper = value; }
        public XmlCH XmlCH1_SelectedTemplate { get => _xmlCH1_SelectedTemplate; set => _xmlCH1_SelectedTemplate = value; }
        public XmlCH XmlCH2_SelectedTemplate { get => _xmlCH2_SelectedTemplate; set => _xmlCH2_SelectedTemplate = value; }
        public int SelectedIndex { get => selectedIndex; set => selectedIndex = value; }
        public ObservableCollection<CboKeyValue> Cmb_param_19_arbitary_id { get => _cmb_param_19_arbitary_id; set => _cmb_param_19_arbitary_id = value; }
        public CboKeyValue Cmb_param_19_arbitary_id_selected { get => _cmb_param_19_arbitary_id_selected; set => _cmb_param_19_arbitary_id_selected = value; }
        public CboKeyValue Cmb_param_22_unit_selected { get => _cmb_param_22_unit_selected; set => _cmb_param_22_unit_selected = value; }
        public CboKeyValue Cmb_param_08_tolerance_jud_setting_selected { get => _cmb_param_08_tolerance_jud_setting_selected; set => _cmb_param_08_tolerance_jud_setting_selected = value; }
        public CboKeyValue Cmb_param_03_display_mode_selected { get => _cmb_param_03_display_mode_selected; set => _cmb_param_03_display_mode_selected = value; }
        private void GetIFSelectedDeviceData() { throw new NotImplementedException(); }
        private void GetIfDevicesConnecting() { throw new NotImplementedException(); }
        private void GetEjcounterListOfIFConnecting() { throw new NotImplementedException(); }
        private void GetForVisbleOrHidenEjcounterControls() { throw new NotImplementedException(); }
        private void HandleEnableByToleranceJudSettingForCH() { throw new NotImplementedException(); }
        private void SendCommandReadCHDataFromDevice() { throw new NotImplementedException(); }
        private void GetComboboxSelectedDefault() { throw new NotImplementedException(); }
        private void GetCH1_PeakModes() { throw new NotImplementedException(); }
        private void GetCH2_PeakModes() { throw new NotImplementedException(); }
        private void GetParam_01_keyProtect() { throw new NotImplementedException(); }
        private void GetParam_03_displayMode() { throw new NotImplementedException(); }
        private void GetParam_04_resolution_A_Parameters() { throw new NotImplementedException(); }
        private void GetParam_04_resolution_B_Parameters() { throw new NotImplementedException(); }
        private void GetParam_05_detectFunction() { throw new NotImplementedException(); }
        private void GetParam_06_countDirection_A_Parameters() { throw new NotImplementedException(); }
        private void GetParam_06_countDirection_B_Parameters() { throw new NotImplementedException(); }
        private void GetParam_07_originDirection_A_Parameters() { throw new NotImplementedException(); }
        private void GetParam_07_originDirection_B_Parameters() { throw new NotImplementedException(); }
        private void GetParam_08_tolerance_jud_setting() { throw new NotImplementedException(); }
        private void GetParam_09_display_at_start() { throw new NotImplementedException(); }
        private void GetParam_10_err_all_go() { throw new NotImplementedException(); }
        private void GetParam_11_CH_couplingSelection() { throw new NotImplementedException(); }
        private void GetParam_12_originRedetection() { throw new NotImplementedException(); }
        private void GetParam_13_PresetIO() { throw new NotImplementedException(); }
        private void GetParam_14_ch_affectedClear() { throw new NotImplementedException(); }
        private void GetParam_15_peakValuePreset() { throw new NotImplementedException(); }
        private void GetParam_16_smooting() { throw new NotImplementedException(); }
        private void GetParam_17_speedSample() { throw new NotImplementedException(); }
        private void GetParam_18_hideLowestOrder() { throw new NotImplementedException(); }
        private void GetParam_19_arbitaryId() { throw new NotImplementedException(); }
        private void GetParam_20_powerSave() { throw new NotImplementedException(); }
        private void GetParam_22_unit() { throw new NotImplementedException(); }
        private void SendCommandToWriteDevice(string command) { throw new NotImplementedException(); }
        private void GetOldValueCount(Dictionary<string, string> valueCount) { throw new NotImplementedException(); }
        private void SaveEjcounterTemplate(Window window) { throw new NotImplementedException(); }
        private void SyveDexly(Window window) { throw new NotImplementedException(); }
        private void SaveCH1_Template(Window window) { throw new NotImplementedException(); }
        private void SaveCH2_Template(Window window) { throw new NotImplementedException(); }
        private void CH1Apply(Window window) { throw new NotImplementedException(); }
        private void CH2Apply(Window window) { throw new NotImplementedException(); }
        private void ParamInitForEjcounter(string param) { throw new NotImplementedException(); }
        private void OriginInitOfEjcounter(string param) { throw new NotImplementedException(); }
        private void GetDevice(string param) { throw new NotImplementedException(); }
        private void GetIFDeviceFromXmlFileByIfIdEjcId(string param) { throw new NotImplementedException(); }
        private void CHToleranceSettingApply(string param) { throw new NotImplementedException(); }
        private void CHDisplayId(string param) { throw new NotImplementedException(); }
        private void CHZeroSet(string param) { throw new NotImplementedException(); }
        private void CHPresetExecution(string param) { throw new NotImplementedException(); }
    }
}
