using SyveDex.Helpers;
using SyveDex.Utilities;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SyveDex.Tests.SubWindows
{
    public class SubWindowLayoutTests
    {
        /// <summary>
        /// The layout saved on closing with the main-screen settings is what the next start reads
        /// back; a panel without a channel keeps its empty ID.
        /// </summary>
        [Fact]
        public void SavedSubWindowsAreReadBackAtTheNextStart()
        {
            string root = Path.Combine(Path.GetTempPath(), "SyveDexLayout" + Guid.NewGuid().ToString("N"));
            string[] folders = { XmlConstant.FOLDER_APPLICATION_PATH, XmlConstant.FOLDER_IF_PATH, XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH,
                XmlConstant.FOLDER_LOGGING_SETTING_PATH, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, XmlConstant.FOLDER_CH_TEMPLATE_PATH,
                XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH, Constant.FOLDER_LOGGING_PATH };
            XmlMainScreen before = XmlStaticData.XmlMainScreen;
            try
            {
                XmlConstant.FOLDER_APPLICATION_PATH = root;
                XmlConstant.FOLDER_IF_PATH = Path.Combine(root, "IF");
                XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH = Path.Combine(root, "Arithmetics");
                XmlConstant.FOLDER_LOGGING_SETTING_PATH = Path.Combine(root, "Logging");
                XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH = Path.Combine(root, "EJ");
                XmlConstant.FOLDER_CH_TEMPLATE_PATH = Path.Combine(root, "CH");
                XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH = Path.Combine(root, "CHA");
                Constant.FOLDER_LOGGING_PATH = Path.Combine(root, "CSV");
                XmlMainScreen saved = new XmlMainScreen();
                saved.SubWindows.Add(new XmlSubWindow
                {
                    TypeIndex = 2, ViewIndex = 0, X = 24, Y = 48, Width = 420, Height = 310,
                    ListCH = new List<XmlCH> { new XmlCH { ID = "1011" }, new XmlCH { ID = "" }, new XmlCH { ID = "A01" } }
                });
                XMLHelper.Instance.WriteMainScreenDataToXml(saved, XmlConstant.FOLDER_APPLICATION_PATH, "MainScreen.xml");

                XMLHelper.Instance.LoadXmlStaticData();

                XmlSubWindow restored = Assert.Single(XmlStaticData.XmlMainScreen.SubWindows);
                Assert.Equal(new double[] { 2, 0, 24, 48, 420, 310 },
                    new double[] { restored.TypeIndex, restored.ViewIndex, restored.X, restored.Y, restored.Width, restored.Height });
                Assert.Equal(new[] { "1011", "", "A01" }, restored.ListCH.Select(ch => ch.ID));
            }
            finally
            {
                XmlConstant.FOLDER_APPLICATION_PATH = folders[0];
                XmlConstant.FOLDER_IF_PATH = folders[1];
                XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH = folders[2];
                XmlConstant.FOLDER_LOGGING_SETTING_PATH = folders[3];
                XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH = folders[4];
                XmlConstant.FOLDER_CH_TEMPLATE_PATH = folders[5];
                XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH = folders[6];
                Constant.FOLDER_LOGGING_PATH = folders[7];
                XmlStaticData.XmlMainScreen = before;
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
