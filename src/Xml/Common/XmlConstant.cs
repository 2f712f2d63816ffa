using System;
using System.IO;

namespace SyveDex.Xml.Common
{
    /// <summary>
    /// Folders of the settings files, all under one root in the user's application-data folder.
    /// </summary>
    public static class XmlConstant
    {
        public static string FOLDER_APPLICATION_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SyveDex");
        public static string FOLDER_APPLICATION_PATH_DESKTOP = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        public static string FOLDER_IF_PATH = Path.Combine(FOLDER_APPLICATION_PATH, "IF");
        public static string FOLDER_ARITHMETICS_SETTING_PATH = Path.Combine(FOLDER_APPLICATION_PATH, "Arithmetics");
        public static string FOLDER_LOGGING_SETTING_PATH = Path.Combine(FOLDER_APPLICATION_PATH, "Logging");
        public static string FOLDER_EJCOUNTER_TEMPLATE_PATH = Path.Combine(FOLDER_APPLICATION_PATH, "Templates", "EJCounter");
        public static string FOLDER_CH_TEMPLATE_PATH = Path.Combine(FOLDER_APPLICATION_PATH, "Templates", "CH");
        public static string FOLDER_CH_ARITHMETIC_TEMPLATE_PATH = Path.Combine(FOLDER_APPLICATION_PATH, "Templates", "CHArithmetic");
    }
}
