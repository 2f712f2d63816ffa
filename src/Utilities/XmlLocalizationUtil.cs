using SyveDex.Helpers;
using SyveDex.Xml.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

namespace SyveDex.Utilities
{
    /// <summary>
    /// Language dictionaries (Resources/Languages/[tag].xaml) and their use by the views, whose
    /// texts are DynamicResource references to the dictionary keys.
    /// </summary>
    public static class XmlLocalizationUtil
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string DEFAULT_LANGUAGE = "en-US";
        private static readonly Dictionary<string, ResourceDictionary> dictionaries = new Dictionary<string, ResourceDictionary>();

        /// <summary>
        /// The dictionary of the language; a null or unsupported tag gives the English one.
        /// </summary>
        public static ResourceDictionary GetResourceDictionaryByLanguageFlag(string languageTag)
        {
            if (languageTag == null || !Utility.Checklang(languageTag))
            {
                languageTag = DEFAULT_LANGUAGE;
            }
            lock (dictionaries)
            {
                if (!dictionaries.TryGetValue(languageTag, out ResourceDictionary dictionary))
                {
                    dictionary = new ResourceDictionary
                    {
                        Source = new Uri("pack://application:,,,/SyveDex;component/Resources/Languages/" + languageTag + ".xaml")
                    };
                    dictionaries.Add(languageTag, dictionary);
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Puts the current language's dictionary into the element's resources in place of the
        /// one it had, so its texts follow the current language.
        /// </summary>
        public static void SwitchLanguageDefault(FrameworkElement element)
        {
            if (element == null) return;
            try
            {
                ResourceDictionary dictionary = GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                Collection<ResourceDictionary> merged = element.Resources.MergedDictionaries;
                foreach (ResourceDictionary language in dictionaries.Values)
                {
                    merged.Remove(language);
                }
                merged.Add(dictionary);
            }
            catch (Exception ex)
            {
                _logger.Error("SwitchLanguageDefault " + ex.Message);
            }
        }

        /// <summary>
        /// Makes the language current, keeps it in ApplicationSetting.xml and applies it to the
        /// window.
        /// </summary>
        public static void SwitchLanguage(Window window, string languageTag)
        {
            SplashScreen.LanguageTag = languageTag;
            XmlStaticData.XmlApplicationSetting.Lang = languageTag;
            XMLHelper.Instance.WriteApplicationSettingDataToXml(XmlStaticData.XmlApplicationSetting, XmlConstant.FOLDER_APPLICATION_PATH, "ApplicationSetting.xml");
            SwitchLanguageDefault(window);
        }
    }
}
