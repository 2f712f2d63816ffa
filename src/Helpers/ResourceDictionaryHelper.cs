/*
 * Builds resource keys from a leading number, a marker and a trailing number. Each key is looked
 * up in the localized dictionary chosen by SplashScreen.LanguageTag, and the results go into a new
 * ObservableCollection in loop order. The prefix overloads step the leading number over an
 * inclusive range while the trailing one stays fixed, and the suffix overloads do the reverse. The
 * CboKeyValue overloads also split each looked-up string into a two-character key and its display
 * text.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using SyveDex.Utilities;
using System.Resources;

namespace SyveDex.Helpers
{
    public class ResourceDictionaryHelper
    {
        #region Define Identifier

        /// <summary>
        /// The marker placed between the numeric prefix and suffix in every generated key. It is
        /// also the default strKey of the pair-building prefix overload.
        /// </summary>
        private const string COUNTER_SETTING_DIALOG = "_CounterSettingDialog_";

        #endregion Define Identifier

        #region Get an XML resources

        // Get Resource Dictionary for Initialize Interface 
        public static string GetResourceDictionyByKey(string keyResource)
        {
            // When using Splash Screen 
            return XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag)[keyResource].ToString();
        }

        /// <summary>
        /// GetResourceStringCollectionParamsByKeyPrefix
        /// </summary>
        // Get Resource Dictionary for Initialize Inteface 
        public static void GetResourceStringCollectionParamsByKeyPrefix(out ObservableCollection<string> field_param, int prefix_start, int prefix_end, int suffixes, int suffixes_end = 0)
        {
            // The out collection is assigned before the loop, so when prefix_start exceeds
            // prefix_end the caller gets an empty collection.
            field_param = new ObservableCollection<string>();
            string keyResource = COUNTER_SETTING_DIALOG;
            string keyValueResources = "";
            for (int prefixes = prefix_start; prefixes <= prefix_end; prefixes++)
            {
                // Prefixes under 100 get one leading zero. With suffix 3, prefix 7 gives
                // "07_CounterSettingDialog_3", 45 gives "045_CounterSettingDialog_3" and 120 gives
                // "120_CounterSettingDialog_3".
                if (prefixes < 100)
                {
                    keyResource = "0" + prefixes.ToString() + COUNTER_SETTING_DIALOG + suffixes.ToString();
                }
                else
                {
                    keyResource = prefixes.ToString() + COUNTER_SETTING_DIALOG + suffixes.ToString();
                }
                keyValueResources = ResourceDictionaryHelper.GetResourceDictionyByKey(keyResource);
                // Values are added in loop order, so index i holds the text for prefix_start + i.
                field_param.Add(keyValueResources);
            }
        }

        /// <summary>
        /// GetResourceStringCollectionParamsByKeySuffixes
        /// </summary>
        // Get Resource Dictionary for Initialize Inteface 
        public static void GetResourceStringCollectionParamsByKeySuffixes(out ObservableCollection<string> field_param, int suffixes_start, int suffixes_end, int prefix = 0)
        {
            field_param = new ObservableCollection<string>();
            string keyResource = COUNTER_SETTING_DIALOG;
            string keyValueResources = "";

            // The prefix part is formatted once, before the loop. The default 0 yields
            // "00_CounterSettingDialog_", and suffixes are appended unpadded, so 1 and 12 give
            // "00_CounterSettingDialog_1" and "00_CounterSettingDialog_12".
            if (prefix < 100)
            {
                keyResource = "0" + prefix.ToString() + COUNTER_SETTING_DIALOG;
            }
            else
            {
                keyResource = prefix.ToString() + COUNTER_SETTING_DIALOG;
            }
            string prefixKey = keyResource;
            for (int suffixes = suffixes_start; suffixes <= suffixes_end; suffixes++)
            {
                keyResource = prefixKey + suffixes.ToString();
                keyValueResources = ResourceDictionaryHelper.GetResourceDictionyByKey(keyResource);
                field_param.Add(keyValueResources);
            }
        }

        /// <summary>
        /// GetResourceStringCollectionParamsByKeyPrefix
        /// </summary>
        // Get Resource Dictionary whicn paring with Key-Value for Initialize Inteface 
        public static void GetResourceStringCollectionParamsByKeyPrefix(out ObservableCollection<CboKeyValue> field_param, int prefix_start, int prefix_end, int suffixes, int suffixes_end = 0, string strKey = COUNTER_SETTING_DIALOG, bool strSub = true)
        {
            field_param = new ObservableCollection<CboKeyValue>();
            string keyResource = strKey;
            string keyValueResources = "";
            string suffixesKey = "";
            // Unlike the string overloads, this one pads the suffix to two digits: 3 becomes "03"
            // and 12 stays "12".
            if (suffixes >= 10)
            {
                suffixesKey = suffixes.ToString();
            }
            else
            {
                suffixesKey = "0" + suffixes.ToString();
            }
            for (int prefixes = prefix_start; prefixes <= prefix_end; prefixes++)
            {
                // Prefixes are padded to three digits, so prefix 7 with suffix 3 gives
                // "007_CounterSettingDialog_03" and 45 gives "045_CounterSettingDialog_03". Values
                // of 100 and above are used as they are.
                if (prefixes < 100)
                {
                    if (prefixes >= 10)
                    {
                        keyResource = "0" + prefixes.ToString() + strKey + suffixesKey;
                    }
                    else
                    {
                        keyResource = "00" + prefixes.ToString() + strKey + suffixesKey;
                    }
                }
                else
                {
                    keyResource = prefixes.ToString() + strKey + suffixesKey;
                }
                keyValueResources = ResourceDictionaryHelper.GetResourceDictionyByKey(keyResource);
                // The first two characters of the looked-up text become the item key, so a value
                // shorter than two characters makes Substring throw.
                string itemKey = keyValueResources.Substring(0, 2);
                int itemKeyNumber = 0;
                // If those characters parse as a number below 10 and strSub is true, one leading
                // character is dropped from the display text only. For example, "05Red" keeps key
                // "05" but shows "5Red", while "12Red" is left whole.
                if (int.TryParse(itemKey, out itemKeyNumber) && itemKeyNumber < 10 && strSub)
                {
                    keyValueResources = keyValueResources.Substring(1);
                }
                field_param.Add(new CboKeyValue(itemKey, keyValueResources));
            }
        }

        /// <summary>
        /// GetResourceStringCollectionParamsByKeySuffixes
        /// </summary>
        // Get Resource Dictionary for Initialize Inteface 
        public static void GetResourceStringCollectionParamsByKeySuffixes(out ObservableCollection<CboKeyValue> field_param, int suffixes_start, int suffixes_end, int prefix = 0, bool strSub = true)
        {
            field_param = new ObservableCollection<CboKeyValue>();
            string keyResource = COUNTER_SETTING_DIALOG;
            string keyValueResources = "";

            // Uses the same unpadded-suffix key scheme as the string suffix overload. Prefix 0
            // with suffixes 1 to 2 gives the keys "00_CounterSettingDialog_1" and
            // "00_CounterSettingDialog_2".
            if (prefix < 100)
            {
                keyResource = "0" + prefix.ToString() + COUNTER_SETTING_DIALOG;
            }
            else
            {
                keyResource = prefix.ToString() + COUNTER_SETTING_DIALOG;
            }
            string prefixKey = keyResource;
            for (int suffixes = suffixes_start; suffixes <= suffixes_end; suffixes++)
            {
                keyResource = prefixKey + suffixes.ToString();
                keyValueResources = ResourceDictionaryHelper.GetResourceDictionyByKey(keyResource);
                string itemKey = keyValueResources.Substring(0, 2);
                int itemKeyNumber = 0;
                // Applies the same trimming rule as the pair-building prefix overload. Pass strSub
                // false to keep values such as "05Red" whole.
                if (int.TryParse(itemKey, out itemKeyNumber) && itemKeyNumber < 10 && strSub)
                {
                    keyValueResources = keyValueResources.Substring(1);
                }
                field_param.Add(new CboKeyValue(itemKey, keyValueResources));
            }
        }
        #endregion Get an XML resources
    }
}
