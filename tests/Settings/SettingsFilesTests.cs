/*
 * Writes the program's settings files through XMLHelper into a temporary folder and checks that
 * they come back equal. They are read back with LoadXmlStaticData, GetIFDeviceFromXmlData and the
 * template list methods. The order of write, then load, then assert matters, because the
 * assertions read the static XmlStaticData fields that loading fills, not the objects that were
 * written. Further tests cover a missing or unreadable file giving unset settings, and a unit's
 * settings saved by Utility.SaveFileSettingIF and read into the shared unit list. Channel and
 * counter templates are exported, deleted, imported and refused.
 */
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Logging.Utilities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SyveDex.Tests.Settings
{
    public class SettingsFilesTests
    {
        [Fact]
        public void SettingsSurviveARestart()
        {
            using (new TempSettingsFolder())
            {
                XMLHelper xml = XMLHelper.Instance;
                // Each settings object goes to its own file name under the folders
                // TempSettingsFolder redirected, so the written files land inside the temporary
                // root.
                xml.WriteApplicationSettingDataToXml(new XmlApplicationSetting { Lang = "zh-TW", chart_range = "40", chart_center = "5", chart_point = "30" },
                    XmlConstant.FOLDER_APPLICATION_PATH, "ApplicationSetting.xml");
                XmlMainScreen mainScreen = new XmlMainScreen { Update = "3", LoggingUpdate = "Timer", OKId = "1011" };
                // A channel entry with an empty ID is included to check that it is kept, not
                // dropped, on reload.
                mainScreen.SubWindows.Add(new XmlSubWindow { TypeIndex = 2, ViewIndex = 1, X = 24, Y = 48, Width = 420, Height = 310, ListCH = { new XmlCH { ID = "1012" }, new XmlCH { ID = "" } } });
                xml.WriteMainScreenDataToXml(mainScreen, XmlConstant.FOLDER_APPLICATION_PATH, "MainScreen.xml");
                xml.WriteLoggingSettingDataToXml(new XmlLoggingSetting { PathSaveFile = "D:\\Logs", TypeFileExport = UtilityLogging.TypeFileExport.None, ListCH = { new XmlCH { ID = "1011" } } },
                    XmlConstant.FOLDER_LOGGING_SETTING_PATH, "LoggingSetting.xml");
                xml.WriteGenericDataToXml(new XmlAritmeticsSetting { Arithmetics = { new XmlCHArithmetic { ID_IFEJForCH = "CA01", CaculationCH = "Sub", ID_IFEJForCH_List = new List<string> { "1011", "1012" } } } },
                    XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH, "ArithmeticsSetting.xml");

                // One call rereads all four files written above into the static XmlStaticData
                // fields.
                xml.LoadXmlStaticData();

                Assert.Equal("zh-TW", XmlStaticData.XmlApplicationSetting.Lang);
                Assert.Equal("30", XmlStaticData.XmlApplicationSetting.chart_point);
                Assert.Equal("Timer", XmlStaticData.XmlMainScreen.LoggingUpdate);
                XmlSubWindow subWindow = XmlStaticData.XmlMainScreen.SubWindows.Single();
                // Packed into one array so that the indexes, position and size are checked in a
                // single assert.
                Assert.Equal(new double[] { 2, 1, 24, 48, 420, 310 }, new double[] { subWindow.TypeIndex, subWindow.ViewIndex, subWindow.X, subWindow.Y, subWindow.Width, subWindow.Height });
                Assert.Equal(new[] { "1012", "" }, subWindow.ListCH.Select(ch => ch.ID));
                Assert.Equal(UtilityLogging.TypeFileExport.None, XmlStaticData.XmlLoggingSetting.TypeFileExport);
                Assert.Equal("1011", XmlStaticData.XmlLoggingSetting.ListCH.Single().ID);
                // One arithmetic settings file gives one list entry, and its channel ID list keeps
                // its order.
                XmlCHArithmetic arithmetic = XmlStaticData.XmlModuleIFArithmeticsSettingList.Single().Arithmetics.Single();
                Assert.Equal(new[] { "1011", "1012" }, arithmetic.ID_IFEJForCH_List);
                // The CSV folder exists after loading, although the test never creates it
                // directly.
                Assert.True(Directory.Exists(Constant.FOLDER_LOGGING_PATH));
            }
        }

        [Fact]
        public void MissingOrUnreadableSettingsGiveDefaults()
        {
            using (new TempSettingsFolder())
            {
                // Only MainScreen.xml is present, and it holds text that is not XML; every other
                // settings file is missing.
                Directory.CreateDirectory(XmlConstant.FOLDER_APPLICATION_PATH);
                File.WriteAllText(Path.Combine(XmlConstant.FOLDER_APPLICATION_PATH, "MainScreen.xml"), "not xml");

                // Loading must not throw here, and both the unreadable file and the missing ones
                // end up as objects with unset fields.
                XMLHelper.Instance.LoadXmlStaticData();

                // Without a saved language the start chooses it from the PC's culture.
                Assert.Null(XmlStaticData.XmlApplicationSetting.Lang);
                Assert.Null(XmlStaticData.XmlMainScreen.LoggingUpdate);
                Assert.Null(XmlStaticData.XmlLoggingSetting.PathSaveFile);
                // Even with no file, the arithmetic list holds one setting, whose Arithmetics list
                // is empty.
                Assert.Empty(XmlStaticData.XmlModuleIFArithmeticsSettingList.Single().Arithmetics);
            }
        }

        [Fact]
        public void UnitSettingsFileIsWrittenAndReadBackEqual()
        {
            using (new TempSettingsFolder())
            {
                ModuleIF module = new ModuleIF { ISerialNo = "SN-FILE", IFModuleID = "2", Name = "Line 1" };
                // Each line is parsed into the module in turn, building the single counter and
                // channels that the asserts read back.
                foreach (string line in new[] { "FNM,00x0,0,1,00", "FCI,00x0,0,05FFFFFFFFFFFFFF,00", "GPM,0051,0,22,00,00", "GPM,0051,0,04,01,00",
                    "GPM,0051,0,08,00,00", "GS1,0051,0,-0000010000,00", "GS4,0051,0,+0000010000,00" })
                {
                    CommandHandle.Instance.MappingResponseModuleIF(module, line);
                }
                // Set after parsing, so reading them back shows that the file keeps names given by
                // the user.
                module.ListEJCounter[0].Name = "Gauge A";
                module.ListEJCounter[0].ListCH[0].Name = "Shaft";

                Utility.SaveFileSettingIF(module);
                // Reading the file also registers the module in the shared unit list; the
                // Assert.Same below checks that it is this very instance.
                ModuleIF read = XMLHelper.Instance.GetIFDeviceFromXmlData(module.ISerialNo, false);
                try
                {
                    Assert.Same(read, ThreadCheckUSB.GetlistModuleIFSetting().Single(m => m.ISerialNo == "SN-FILE"));
                    Assert.Equal(new[] { "Line 1", "2" }, new[] { read.Name, read.IFModuleID });
                    EJCounter counter = read.ListEJCounter.Single();
                    Assert.Equal("Gauge A", counter.Name);
                    // These compare the parsed parameter and channel data from before and after
                    // the round trip, using those types' equality.
                    Assert.Equal(module.ListEJCounter[0].parameterEJ, counter.parameterEJ);
                    Assert.Equal(module.ListEJCounter[0].ListCH, counter.ListCH);
                    Assert.Equal("Shaft", counter.ListCH[0].Name);
                }
                finally
                {
                    // Clears the shared unit list so that the module read here does not show up in
                    // other tests.
                    ThreadCheckUSB.listModuleIFReadXML.Clear();
                }
            }
        }

        [Fact]
        public void TemplatesAreListedExportedImportedAndDeleted()
        {
            using (TempSettingsFolder folder = new TempSettingsFolder())
            {
                XMLHelper xml = XMLHelper.Instance;
                // Saved under the name Shaft; the export below shows the file for this name is
                // CH_Shaft.xml.
                xml.WriteGenericDataToXml(new XmlCH { Name = "Shaft", S1 = "-0.010", S4 = "0.010" }, XmlConstant.FOLDER_CH_TEMPLATE_PATH, "Shaft");
                Assert.Equal(new[] { "Shaft" }, xml.GetCHTemplateListFromXmlData().Select(t => t.Name));

                // Export writes every template into a folder as MainScreenViewModel does.
                string export = Path.Combine(folder.Root, "Export");
                foreach (XmlCH template in xml.GetCHTemplateListFromXmlData())
                {
                    xml.WriteGenericDataToXml(template, export, template.Name);
                }
                // The export folder did not exist before, so it holds exactly the one file the
                // loop wrote.
                string exported = Directory.GetFiles(export).Single();
                Assert.Equal("CH_Shaft.xml", Path.GetFileName(exported));

                // Deleting also drops the template from XmlStaticData.XmlCHesList; a second delete
                // finds no file and throws FileNotFoundException.
                xml.DeleteChanelTemplateByName("Shaft");
                Assert.Empty(XmlStaticData.XmlCHesList);
                Assert.Throws<FileNotFoundException>(() => xml.DeleteChanelTemplateByName("Shaft"));

                // Importing the exported copy brings the template back with its limits.
                xml.ImportXmlCHDeviceFromXmlFile(exported, Path.GetFileName(exported));
                Assert.Equal("0.010", xml.GetCHTemplateListFromXmlData().Single().S4);

                // A channel template file given to the counter import fails with the message
                // Deserialize and adds no counter template.
                Exception refused = Assert.Throws<Exception>(() => xml.ImportXmlEJCounterFromXmlFile(exported, "EJ_Shaft.xml"));
                Assert.Equal("Deserialize", refused.Message);
                Assert.Empty(xml.GetEJcouterTemplateListFromXmlData());

                // Every name gets its own prefixed file, which delete finds again.
                foreach (string name in new[] { "EJ_B", "B", "x.xml" })
                {
                    xml.WriteGenericDataToXml(new XmlEJCounter { Name = name }, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, name);
                }
                // Deleting x.xml removes that template alone, leaving B and EJ_B listed in that
                // order.
                xml.DeleteEjcounterTemplateByName("x.xml");
                Assert.Equal(new[] { "B", "EJ_B" }, XmlStaticData.XmlEJCountersList.Select(t => t.Name));
            }
        }
    }
}
