/*
 * Drives CaculationTolerance.ExportFileLogging against the shared LoggingCSV singleton in three
 * modes. In the first it writes rows to a CsvWriter. In the second no writer is given and the last
 * argument is true, so rows are kept as dictionaries in ListExportCSVByCheckKey. In the third it
 * writes only while a chosen channel passes. The Logging helper resets the singleton's column
 * flags, channel list and four block lists before each use, because every test changes them.
 * Further tests check that Utility.SetNameBlock fills a block, and that
 * MainScreenViewModel.SaveSetting saves values LoadXmlStaticData reads back.
 */
using CsvHelper;
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Logging.command;
using SyveDex.Logging.models;
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;

namespace SyveDex.Tests.Logging
{
    public class LoggingCsvTests
    {
        /// <summary>
        /// Gives every test channel the same four limits, S1..S4 = -1.000, -0.500, 0.500, 1.000, so
        /// only the ID, tolerance code and current value differ between cases.
        /// </summary>
        private static CH Channel(string id, string tolerance, string value)
        {
            return new CH { ID_IFEJForCH = id, Tolerance = tolerance, ValueCount = value, S1 = "-1.000", S2 = "-0.500", S3 = "0.500", S4 = "1.000" };
        }

        /// <summary>
        /// The shared LoggingCSV with every column on, the given logged channels and empty blocks.
        /// </summary>
        private static LoggingCSV Logging(params CH[] logged)
        {
            // Instance is shared by every test, so each flag and list is set here, since an
            // earlier test may have left other values.
            LoggingCSV logging = LoggingCSV.Instance;
            logging.TimeStamp = logging.ToTalJud = logging.ToleranceJud = true;
            // The order of these channels fixes the order of the CH and Judge column pairs in each
            // row.
            logging.ListCHArthmeticsAndCH = new ObservableCollection<CH>(logged);
            logging.Block1List.Clear();
            logging.Block2List.Clear();
            logging.Block3List.Clear();
            logging.Block4List.Clear();
            return logging;
        }

        [Fact]
        public void RowsGoToTheCsvFileWithTheChosenColumns()
        {
            using (new TempSettingsFolder())
            {
                CH first = Channel("1011", "01", "0.500");
                CH second = Channel("1012", "00", "2.000");
                LoggingCSV logging = Logging(first, second);
                logging.Block1List.Add(first);
                logging.Block2List.Add(second);
                Directory.CreateDirectory(Constant.FOLDER_LOGGING_PATH);
                string file = Path.Combine(Constant.FOLDER_LOGGING_PATH, "Logging_20260101000000.CSV");
                // Passed by ref: each written row takes the current value as its No and raises it
                // by one, so the two rows read 0 and 1.
                int no = 0;
                using (StreamWriter sw = new StreamWriter(file, true))
                using (CsvWriter writer = new CsvWriter(sw, CultureInfo.InvariantCulture))
                {
                    CaculationTolerance.Instance.ExportFileLogging(logging, ref no, writer);
                    // With all three flags off, the second row on the same open writer keeps only
                    // No and the channel values.
                    logging.TimeStamp = logging.ToTalJud = logging.ToleranceJud = false;
                    CaculationTolerance.Instance.ExportFileLogging(logging, ref no, writer);
                }

                string[] lines = File.ReadAllLines(file);
                // The append-mode file starts empty in the temporary folder, so only the two
                // exported rows are there and no header line is expected.
                Assert.Equal(2, lines.Length);
                // No, Time, Total, Block1..4, then CH and Judge of each logged channel.
                Assert.Matches(@"^0,\d\d:\d\d:\d\d\.\d{3},NG,OK,NG,,,0\.500,L3,2\.000,\+NG$", lines[0]);
                Assert.Equal("1,0.500,2.000", lines[1]);
            }
        }

        [Fact]
        public void KeyModeKeepsTheRowsForTheStop()
        {
            LoggingCSV logging = Logging(Channel("1011", "00", "0.500"));
            logging.TimeStamp = logging.ToTalJud = false;
            CaculationTolerance tolerance = CaculationTolerance.Instance;
            tolerance.ListExportCSVByCheckKey.Clear();
            int no = 1;

            // With no writer and true as the last argument, rows go to ListExportCSVByCheckKey
            // instead of a file, and No still advances, from 1 to 3.
            tolerance.ExportFileLogging(logging, ref no, null, null, true);
            tolerance.ExportFileLogging(logging, ref no, null, null, true);

            Assert.Equal(3, no);
            List<IDictionary<string, object>> rows = tolerance.ListExportCSVByCheckKey.Cast<IDictionary<string, object>>().ToList();
            // Emptied before the asserts so that a failing assert cannot leave rows in the shared
            // list for later tests.
            tolerance.ListExportCSVByCheckKey.Clear();
            Assert.Equal(new object[] { 1, 2 }, rows.Select(r => r["No"]));
            // With TimeStamp and ToTalJud off, no Time, Total or Block keys appear, while
            // ToleranceJud still adds a Judge key after the channel.
            Assert.Equal(new[] { "No", "CH1011", "Judge1011" }, rows[0].Keys);
        }

        [Theory]
        [InlineData("01", "-1.001", false)]
        [InlineData("01", "1.001", false)]
        [InlineData("00", "-1.001", false)]
        [InlineData("01", "0.999", true)]
        public void OkModeWritesOnlyWhileTheChosenChannelPasses(string tolerance, string value, bool written)
        {
            CH chosen = Channel("1011", tolerance, value);
            LoggingCSV logging = Logging(chosen, Channel("1012", "01", "5.000"));
            StringWriter text = new StringWriter();
            int no = 0;

            using (CsvWriter writer = new CsvWriter(text, CultureInfo.InvariantCulture))
            {
                // The chosen channel as fourth argument gates the row: with limits -1.000..1.000,
                // 0.999 under tolerance 01 is written, while -1.001 and 1.001 are not.
                CaculationTolerance.Instance.ExportFileLogging(logging, ref no, writer, chosen);
            }

            // no stays at 0 when the row is skipped.
            Assert.Equal(written ? 1 : 0, no);
            // The second channel's Judge cell L5 shows whether a row reached the text.
            Assert.Equal(written, text.ToString().Contains(",L5"));
        }

        [Fact]
        public void ABlockTakesTheChosenChannelsAndTheirIds()
        {
            // Set first so that the view model's LoggingCSV is the same singleton the asserts
            // read.
            MainScreenViewModel.LoggingCSV = LoggingCSV.Instance;
            ObservableCollection<CH> chosen = new ObservableCollection<CH>
            {
                Channel("1011", "00", "0.500"), Channel("1012", "00", "0.700"), Channel("2021", "00", "1.500")
            };

            Utility.SetNameBlock(chosen, "Block 2");

            // The block's name text is the channel IDs joined by commas in list order.
            Assert.Equal("1011,1012,2021", LoggingCSV.Instance.NameBlock2.ToString());
            Assert.Equal(chosen, LoggingCSV.Instance.Block2List);
            // 2021's value of 1.500 lies above its S4 limit of 1.000, and the whole block
            // evaluates to NG.
            Assert.Equal("NG", CaculationTolerance.Instance.EvaluationTolerance(LoggingCSV.Instance.Block2List));
            // Resets Block 2 to empty so the singleton carries no channels into other tests.
            Utility.SetNameBlock(new ObservableCollection<CH>(), "Block 2");
        }

        [Fact]
        public void UpdateIntervalAndModeAreFoundAgainAfterARestart()
        {
            // The view model's constructor needs WPF; the update-interval setter and SaveSetting do not.
            MainScreenViewModel viewModel = (MainScreenViewModel)FormatterServices.GetUninitializedObject(typeof(MainScreenViewModel));
            using (new TempSettingsFolder())
            {
                try
                {
                    // After selecting 3 then 7, the interval is 500 and the saved Update is still
                    // 3, so the later 7 does not replace the selection.
                    viewModel.ItemUpdateSelect = 3;
                    viewModel.ItemUpdateSelect = 7;
                    Assert.Equal(500, Constant.TIME_UPDATE_DATA);
                    MainScreenViewModel.isCheckAlwaysLogging = false;
                    MainScreenViewModel.isCheckOKLogging = true;
                    MainScreenViewModel.stitemSelectCh_CHA = Channel("1012", "00", "0.000");

                    // OK logging without always-logging is saved as LoggingUpdate OK, with the
                    // chosen channel's ID as OKId.
                    MainScreenViewModel.SaveSetting();
                    XMLHelper.Instance.LoadXmlStaticData();

                    Assert.Equal("3", XmlStaticData.XmlMainScreen.Update);
                    Assert.Equal("OK", XmlStaticData.XmlMainScreen.LoggingUpdate);
                    Assert.Equal("1012", XmlStaticData.XmlMainScreen.OKId);
                }
                finally
                {
                    // Puts the static interval and OK-logging state back for later tests, even
                    // when an assert fails.
                    viewModel.ItemUpdateSelect = 1;
                    MainScreenViewModel.isCheckOKLogging = false;
                    MainScreenViewModel.stitemSelectCh_CHA = null;
                }
            }
        }
    }
}
