using SyveDex.Entities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.View.SubWindows;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SyveDex.Helpers
{
    /// <summary>
    /// Reads and writes the XML settings files and templates through Serializer. Template files
    /// are named after the template with the prefix that import recognises ("EJ_", "CH_", "CHA_").
    /// </summary>
    public class XMLHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Lazy<XMLHelper> instance = new Lazy<XMLHelper>(() => new XMLHelper());
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToArray();
        private const string APPLICATION_SETTING_FILE = "ApplicationSetting.xml";
        private const string MAIN_SCREEN_FILE = "MainScreen.xml";
        private const string LOGGING_SETTING_FILE = "LoggingSetting.xml";
        private const string ARITHMETICS_SETTING_FILE = "ArithmeticsSetting.xml";
        private readonly Serializer serializer = new Serializer();

        private XMLHelper()
        {
        }

        public static XMLHelper Instance => instance.Value;

        #region Read and write

        /// <summary>
        /// Writes data to folder\name, adding ".xml" when missing; a template's file is the prefix
        /// of its kind, its name and ".xml". The file is UTF-16 as its XML declaration says.
        /// </summary>
        public void WriteGenericDataToXml<T>(T data, string folder, string name)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string prefix = GetTemplatePrefix(typeof(T));
            name = prefix + name;
            if (prefix.Length > 0 || !name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                name += ".xml";
            }
            File.WriteAllText(Path.Combine(folder, name), serializer.Serialize(data), Encoding.Unicode);
        }

        /// <summary>
        /// Returns null when the file does not exist; unreadable content throws.
        /// </summary>
        private T ReadXml<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return serializer.Deserialize<T>(File.ReadAllText(path));
        }

        /// <summary>
        /// Reads a settings file, giving a new default object when it is missing or unreadable.
        /// </summary>
        private T ReadSetting<T>(string folder, string fileName) where T : class, new()
        {
            try
            {
                return ReadXml<T>(Path.Combine(folder, fileName)) ?? new T();
            }
            catch (Exception ex)
            {
                _logger.Error("ReadSetting " + fileName + " " + ex.Message);
                return new T();
            }
        }

        private List<T> ReadFolder<T>(string folder) where T : class
        {
            List<T> list = new List<T>();
            if (!Directory.Exists(folder))
            {
                return list;
            }
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                try
                {
                    list.Add(ReadXml<T>(file));
                }
                catch (Exception ex)
                {
                    _logger.Error("ReadFolder " + file + " " + ex.Message);
                }
            }
            return list;
        }

        private static string GetTemplatePrefix(Type type)
        {
            if (type == typeof(XmlEJCounter)) return "EJ_";
            if (type == typeof(XmlCH)) return "CH_";
            if (type == typeof(XmlCHArithmetic)) return "CHA_";
            return string.Empty;
        }

        #endregion

        #region Application, main screen, logging and computed-channel settings

        /// <summary>
        /// Creates the missing folders and loads every setting and template list into
        /// XmlStaticData.
        /// </summary>
        public void LoadXmlStaticData()
        {
            foreach (string folder in new[] { XmlConstant.FOLDER_APPLICATION_PATH, XmlConstant.FOLDER_IF_PATH, XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH,
                XmlConstant.FOLDER_LOGGING_SETTING_PATH, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, XmlConstant.FOLDER_CH_TEMPLATE_PATH,
                XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH, Constant.FOLDER_LOGGING_PATH })
            {
                Directory.CreateDirectory(folder);
            }
            XmlStaticData.XmlApplicationSetting = ReadSetting<XmlApplicationSetting>(XmlConstant.FOLDER_APPLICATION_PATH, APPLICATION_SETTING_FILE);
            XmlStaticData.XmlMainScreen = ReadSetting<XmlMainScreen>(XmlConstant.FOLDER_APPLICATION_PATH, MAIN_SCREEN_FILE);
            XmlStaticData.XmlLoggingSetting = ReadSetting<XmlLoggingSetting>(XmlConstant.FOLDER_LOGGING_SETTING_PATH, LOGGING_SETTING_FILE);
            GetArithmeticsSettingListFromXmlData();
            XmlStaticData.XmlEJCountersList = GetEJcouterTemplateListFromXmlData();
            XmlStaticData.XmlCHesList = GetCHTemplateListFromXmlData();
            XmlStaticData.XmlCHArithmeticsList = GetCHCalculateTemplateXmlData();
            XmlStaticData.ISerinumberRunRST = new List<string>();
        }

        public void WriteApplicationSettingDataToXml(XmlApplicationSetting data, string folder, string fileName)
        {
            WriteGenericDataToXml(data, folder, fileName);
        }

        public void WriteMainScreenDataToXml(XmlMainScreen data, string folder, string fileName)
        {
            WriteGenericDataToXml(data, folder, fileName);
        }

        public void WriteLoggingSettingDataToXml(XmlLoggingSetting data, string folder, string fileName)
        {
            WriteGenericDataToXml(data, folder, fileName);
        }

        /// <summary>
        /// Reloads XmlStaticData.XmlModuleIFArithmeticsSettingList from ArithmeticsSetting.xml.
        /// </summary>
        public List<XmlAritmeticsSetting> GetArithmeticsSettingListFromXmlData()
        {
            XmlStaticData.XmlModuleIFArithmeticsSettingList = new List<XmlAritmeticsSetting>
            {
                ReadSetting<XmlAritmeticsSetting>(XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH, ARITHMETICS_SETTING_FILE)
            };
            return XmlStaticData.XmlModuleIFArithmeticsSettingList;
        }

        #endregion

        #region IF unit files

        /// <summary>
        /// Writes a unit's settings file folderPath\iSerialNo.xml.
        /// </summary>
        public void WriteIFDeviceDataToXml(XmlModuleIF data, string folderPath, string iSerialNo)
        {
            WriteGenericDataToXml(data, folderPath, iSerialNo);
        }

        /// <summary>
        /// Reads a unit's settings file into ThreadCheckUSB.listModuleIFReadXML, replacing an
        /// earlier entry of the same unit. A missing or unreadable file leaves the list unchanged.
        /// </summary>
        public ModuleIF GetIFDeviceFromXmlData(string iSerialNo, bool isSetting)
        {
            try
            {
                XmlModuleIF xmlModuleIF = ReadXml<XmlModuleIF>(Path.Combine(XmlConstant.FOLDER_IF_PATH, iSerialNo, iSerialNo + ".xml"));
                ModuleIF moduleIF = DataExtensionConverter.ConvertToModuleIF(xmlModuleIF, isSetting);
                if (moduleIF == null)
                {
                    return null;
                }
                lock (ThreadCheckUSB.listModuleIFReadXML)
                {
                    ThreadCheckUSB.listModuleIFReadXML.RemoveAll(m => m.ISerialNo == moduleIF.ISerialNo);
                    ThreadCheckUSB.listModuleIFReadXML.Add(moduleIF);
                }
                return moduleIF;
            }
            catch (Exception ex)
            {
                _logger.Error("GetIFDeviceFromXmlData " + iSerialNo + " " + ex.Message);
                return null;
            }
        }

        #endregion

        #region Templates

        public List<XmlEJCounter> GetEJcouterTemplateListFromXmlData()
        {
            return ReadFolder<XmlEJCounter>(XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH).OrderBy(t => t.Name).ToList();
        }

        public List<XmlCH> GetCHTemplateListFromXmlData(bool isSetting = false)
        {
            return ReadFolder<XmlCH>(XmlConstant.FOLDER_CH_TEMPLATE_PATH).OrderBy(t => t.Name).ToList();
        }

        public List<XmlCHArithmetic> GetCHCalculateTemplateXmlData()
        {
            return ReadFolder<XmlCHArithmetic>(XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH).OrderBy(t => t.Name).ToList();
        }

        /// <summary>
        /// Reads a template of kind T from any file and writes it into its template folder under
        /// its own name. Content that is not a named template of that kind throws
        /// Exception("Deserialize").
        /// </summary>
        private void ImportTemplate<T>(string fullPath, string folder, Func<T, string> getName) where T : class
        {
            T template;
            try
            {
                template = ReadXml<T>(fullPath);
            }
            catch (Exception ex)
            {
                _logger.Error("ImportTemplate " + fullPath + " " + ex.Message);
                template = null;
            }
            if (template == null || string.IsNullOrWhiteSpace(getName(template)))
            {
                throw new Exception("Deserialize");
            }
            WriteGenericDataToXml(template, folder, getName(template));
        }

        public void ImportXmlEJCounterFromXmlFile(string fullPath, string fileName)
        {
            ImportTemplate<XmlEJCounter>(fullPath, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, t => t.Name);
        }

        public void ImportXmlCHDeviceFromXmlFile(string fullPath, string fileName)
        {
            ImportTemplate<XmlCH>(fullPath, XmlConstant.FOLDER_CH_TEMPLATE_PATH, t => t.Name);
        }

        public void ImportXmlCHArithmeticFromXmlFile(string fullPath, string fileName)
        {
            ImportTemplate<XmlCHArithmetic>(fullPath, XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH, t => t.Name);
        }

        /// <summary>
        /// Deletes the template file; a missing file throws FileNotFoundException.
        /// </summary>
        private void DeleteTemplate(string folder, string prefix, string name)
        {
            string path = Path.Combine(folder, prefix + name + ".xml");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }
            File.Delete(path);
        }

        public void DeleteEjcounterTemplateByName(string name)
        {
            DeleteTemplate(XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, GetTemplatePrefix(typeof(XmlEJCounter)), name);
            XmlStaticData.XmlEJCountersList = GetEJcouterTemplateListFromXmlData();
        }

        public void DeleteChanelTemplateByName(string name)
        {
            DeleteTemplate(XmlConstant.FOLDER_CH_TEMPLATE_PATH, GetTemplatePrefix(typeof(XmlCH)), name);
            XmlStaticData.XmlCHesList = GetCHTemplateListFromXmlData();
        }

        public void DeleteArithmeticTemplateByName(string name)
        {
            DeleteTemplate(XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH, GetTemplatePrefix(typeof(XmlCHArithmetic)), name);
            XmlStaticData.XmlCHArithmeticsList = GetCHCalculateTemplateXmlData();
        }

        /// <summary>
        /// A template name becomes a file name, so it must be non-empty and hold no character that
        /// Windows forbids in file names.
        /// </summary>
        public static ValidateResult ValidateFileNameContainInvalidCharacters(string name)
        {
            ValidateResult result = new ValidateResult();
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(InvalidFileNameChars) >= 0)
            {
                result.IsValid = false;
                result.Message = MessageBoxView.GetMessageOfKey(string.Empty, "TemplateNameInvalidMessage");
            }
            return result;
        }

        #endregion

        #region Default meter and chart settings

        /// <summary>
        /// Reads chart_range, chart_center and chart_point from the application setting, with the
        /// defaults 30, 0 and 20 for values that do not parse.
        /// </summary>
        private static void GetDefaultDisplaySetting(out double range, out double center, out int point)
        {
            XmlApplicationSetting setting = XmlStaticData.XmlApplicationSetting;
            if (!double.TryParse(setting.chart_range, out range)) range = 30;
            if (!double.TryParse(setting.chart_center, out center)) center = 0;
            if (!int.TryParse(setting.chart_point, out point)) point = 20;
            range = Math.Abs(range);
        }

        /// <summary>
        /// Applies the default range, centre and points to every open meter, as the display
        /// setting panel does for one.
        /// </summary>
        public static void GetSettingForMeterFromXmlSetting(List<Meter> meters)
        {
            GetDefaultDisplaySetting(out double range, out double center, out int point);
            foreach (Meter meter in meters)
            {
                meter.c1RadialGauge.Maximum = range + center;
                meter.c1RadialGauge.Minimum = center - range;
                meter.DisplayPoint = point;
                if (point > 1)
                {
                    meter.BigMark.Interval = (meter.c1RadialGauge.Maximum - meter.c1RadialGauge.Minimum) / (point - 1);
                    meter.GaugeLabel.Interval = meter.BigMark.Interval;
                    meter.Interval = meter.BigMark.Interval;
                }
                Utility.SettingColorMeter(meter.DataContext as CH, meter);
            }
        }

        /// <summary>
        /// Applies the default range, centre and points to every open chart.
        /// </summary>
        public static void GetSettingForChartFromXmlSetting(List<Chart> charts)
        {
            GetDefaultDisplaySetting(out double range, out double center, out int point);
            foreach (Chart chart in charts)
            {
                chart.nMaxPoints = point;
                chart.counter = 0;
                chart._pts.Clear();
                chart.chart.View.AxisY.Max = range + center;
                chart.chart.View.AxisY.Min = center - range;
            }
        }

        #endregion
    }
}
