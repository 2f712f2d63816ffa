/*
 * Redirects every settings and logging folder, which the program holds in static fields, to a
 * fresh temporary folder for one test, and restores them on Dispose. Tests wrap their body in a
 * using block on it, so the folders are put back and the temporary tree removed even when an
 * assert fails.
 */
using SyveDex.Utilities;
using SyveDex.Xml.Common;
using System;
using System.IO;
using Xunit;

// Tests share the program's static state (settings folders, unit list): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyveDex.Tests
{
    /// <summary>
    /// Points every settings folder of the program at a new temporary folder for one test.
    /// </summary>
    public sealed class TempSettingsFolder : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the folders in
        /// force before the redirect; Dispose restores them by index, so this order must match
        /// Dispose.
        /// </summary>
        private readonly string[] saved =
        {
            XmlConstant.FOLDER_APPLICATION_PATH, XmlConstant.FOLDER_IF_PATH, XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH,
            XmlConstant.FOLDER_LOGGING_SETTING_PATH, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, XmlConstant.FOLDER_CH_TEMPLATE_PATH,
            XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH, Constant.FOLDER_LOGGING_PATH
        };

        public TempSettingsFolder()
        {
            // A new GUID for each instance gives each test its own empty root, so files from an
            // earlier test are never read back.
            Root = Path.Combine(Path.GetTempPath(), "SyveDexTests", Guid.NewGuid().ToString("N"));
            XmlConstant.FOLDER_APPLICATION_PATH = Root;
            XmlConstant.FOLDER_IF_PATH = Path.Combine(Root, "IF");
            XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH = Path.Combine(Root, "Arithmetics");
            XmlConstant.FOLDER_LOGGING_SETTING_PATH = Path.Combine(Root, "Logging");
            XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH = Path.Combine(Root, "Templates", "EJCounter");
            XmlConstant.FOLDER_CH_TEMPLATE_PATH = Path.Combine(Root, "Templates", "CH");
            XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH = Path.Combine(Root, "Templates", "CHArithmetic");
            Constant.FOLDER_LOGGING_PATH = Path.Combine(Root, "CSV");
        }

        public string Root { get; }

        public void Dispose()
        {
            XmlConstant.FOLDER_APPLICATION_PATH = saved[0];
            XmlConstant.FOLDER_IF_PATH = saved[1];
            XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH = saved[2];
            XmlConstant.FOLDER_LOGGING_SETTING_PATH = saved[3];
            XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH = saved[4];
            XmlConstant.FOLDER_CH_TEMPLATE_PATH = saved[5];
            XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH = saved[6];
            Constant.FOLDER_LOGGING_PATH = saved[7];
            // Removes the whole temporary tree, and is skipped when the test never created the
            // root.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }
}
