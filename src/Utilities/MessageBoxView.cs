/*
 * Looks up localized text by resource key in the dictionary for the current splash-screen language
 * tag and prefixes it with the upper-cased file name. One method shows the result in a warning
 * message box and the other returns it. Any exception is logged and not rethrown.
 */
using System;
using System.Reflection;
using System.Windows;

namespace SyveDex.Utilities
{
    public class MessageBoxView
    {
        static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        public static void DisplayMessageBoxOfKey(string keyResource, string fileName = "", bool isCheckImportExport = false)
        {
            try
            {
                // A null name becomes empty so ToUpper cannot throw; an empty name still leaves a
                // leading space or an empty "()" prefix.
                fileName = fileName ?? "";

                ResourceDictionary resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                string msg = string.Empty;
                // For file "a.csv" this gives "A.CSV text" by default, or "(A.CSV) text" when
                // isCheckImportExport is true.
                if (!isCheckImportExport)
                {
                    msg = string.Format("{0} {1}", fileName.ToUpper(), resource[keyResource].ToString());
                }
                else
                {
                    msg = string.Format("({0}) {1}", fileName.ToUpper(), resource[keyResource].ToString());
                }
                MessageBox.Show(msg, "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // After a failure no box appears and the caller gets no exception.
                _logger.Error("DisplayMessageBoxOfKey " + ex.Message);
            }
        }

        public static string GetMessageOfKey(string fileName, string keyResource)
        {
            string msg = string.Empty;
            try
            {
                ResourceDictionary resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                // The parenthesized prefix is added only for a non-empty name; otherwise the bare
                // text is returned.
                if (!string.IsNullOrEmpty(fileName))
                {
                    msg = string.Format("({0}) {1}", fileName.ToUpper(), resource[keyResource].ToString());
                }
                else
                {
                    msg = resource[keyResource].ToString();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetMessage " + ex.Message);
            }
            // After a failure this is still the empty string.
            return msg;
        }
    }
}
