/*
 * Turns channel measurements into tolerance judgments and CSV log rows, and keeps two channel
 * collections in step. ExportFileLogging builds one dynamic row per call from each channel's
 * value, its level from EvaluationToleranceL1L5, per-block results rolled up from those levels,
 * and a total. It then adds the row to the shared ListExportCSVByCheckKey or writes it straight to
 * the given CsvWriter. The two EvaluationTolerance overloads give a plain OK or NG against the S1
 * and S4 limits, and the list overload stops at the first NG. ReloadListOuputTableCH cuts the
 * output list down to channels the table also holds, then removes those channels from the table.
 */
using CsvHelper;
using SyveDex.Entities;
using SyveDex.Logging.command;
using SyveDex.Logging.models;
using SyveDex.Logging.Utilities;
using SyveDex.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace SyveDex.Logging.command
{
    public class CaculationTolerance
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created on the first read of Instance and never reset here, so ListExportCSVByCheckKey
        /// keeps growing across calls until a caller clears it.
        /// </summary>
        private static CaculationTolerance instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Collects the rows built with isCheckKeyOK set, in call order. Each entry is the
        /// ExpandoObject row, typed as object.
        /// </summary>
        public List<object> ListExportCSVByCheckKey;

        private CaculationTolerance()
        {
            ListExportCSVByCheckKey = new List<object>();
        }

        public static CaculationTolerance Instance
        {
            get
            {
                // The lock covers both the null check and the creation, so concurrent first reads
                // create a single instance. Every later read still takes the lock.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CaculationTolerance();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Export csv file logging
        /// </summary>
        /// <param name="loggingCSV"></param>
        /// <param name="NoID"></param>
        /// <param name="csv"></param>
        /// <param name="cH"></param>
        /// <param name="isCheckKeyOK"></param>
        public void ExportFileLogging(LoggingCSV loggingCSV, ref int NoID, CsvWriter csv = null, CH cH = null, bool isCheckKeyOK = false)
        {
            // NoID is incremented only after the channel loop finishes. An early return inside the
            // loop, or an exception before that point, writes no row and leaves NoID unchanged.
            try
            {
                if (loggingCSV == null)
                    return;

                dynamic row = null;
                // Keys become CSV columns. Assigning an existing key again replaces its value
                // instead of adding another column.
                IDictionary<string, object> record = new ExpandoObject();

                // The row number is the value passed in, taken before the increment at the end.
                record["No"] = NoID;

                if (loggingCSV.TimeStamp == true)
                {
                    // Time of day to the millisecond with no date part, e.g. 14:05:09.042.
                    record["Time"] = DateTime.Now.ToString("HH:mm:ss.fff");
                }

                if (loggingCSV.ToTalJud == true)
                {
                    // These keys are added before any channel keys and start with values from
                    // loggingCSV. When the channel list is non-empty, the block roll-up below
                    // overwrites all five on every channel.
                    record["Total"] = loggingCSV.EvaluationToleranceTotal;
                    record["Block1"] = loggingCSV.EvaluationToleranceBlock1;
                    record["Block2"] = loggingCSV.EvaluationToleranceBlock2;
                    record["Block3"] = loggingCSV.EvaluationToleranceBlock3;
                    record["Block4"] = loggingCSV.EvaluationToleranceBlock4;
                }

                // Block
                string valueBlock1 = string.Empty;
                // Each block result starts empty and carries across all channels. Once a block is
                // NG it stays NG; otherwise a passing member channel sets it to OK.
                string valueBlock2 = string.Empty;
                string valueBlock3 = string.Empty;
                string valueBlock4 = string.Empty;

                // CH
                foreach (CH cH_CHA in loggingCSV.ListCHArthmeticsAndCH)
                {
                    // Column name built from the channel ID, e.g. ID 3 gives CH3. Two channels
                    // with the same ID share one column, and the later value wins.
                    string headerCHName = string.Format("CH{0}", cH_CHA.ID_IFEJForCH);

                    // Matches on the runtime type's simple name, so a subclass of CHArithmetic
                    // would take the else branch.
                    if (cH_CHA.GetType().Name.Equals("CHArithmetic"))// CH
                    {
                        Utility.CaculationValueCHArithmetic(cH_CHA, record);// count by calculationtType + mathSymbol
                        // ValueCount is read after the calculation call, which also receives the
                        // row being built.
                        record[headerCHName] = cH_CHA.ValueCount;
                    }
                    else
                    {
                        record[headerCHName] = cH_CHA.ValueCount;
                    }

                    string headerJudgeName = string.Format("Judge{0}", cH_CHA.ID_IFEJForCH);

                    // The level is computed from the value just placed in the row even when
                    // ToleranceJud is off, because the block roll-up below also uses it. A null
                    // ValueCount makes ToString throw here, so the row is dropped through the
                    // catch.
                    string levelTol = EvaluationToleranceL1L5(cH_CHA, record[headerCHName].ToString());

                    if (loggingCSV.ToleranceJud == true)
                    {
                        // A channel with no value is judged NG directly, without looking at
                        // levelTol.
                        if (string.IsNullOrEmpty(cH_CHA.ValueCount))
                        {
                            record[headerJudgeName] = UtilityLogging.CheckToleranceNG;
                        }
                        else
                        {
                            // For the channel named by the cH argument, a level containing the NG,
                            // L1 or L5 constant ends the whole call: no row is written or queued,
                            // and NoID is not incremented. Other channels record their level as it
                            // is.
                            if (cH != null && cH.ID_IFEJForCH.Equals(cH_CHA.ID_IFEJForCH))// (=) Event selected of CH
                            {
                                if (levelTol.Contains(UtilityLogging.CheckToleranceNG) || levelTol.Contains(UtilityLogging.CheckToleranceL1) || levelTol.Contains(UtilityLogging.CheckToleranceL5))
                                {
                                    return;// không ghi log file tại cell này
                                }
                                else
                                {
                                    record[headerJudgeName] = levelTol;
                                }
                            }
                            else
                            {
                                record[headerJudgeName] = levelTol;
                            }
                        }
                    }

                    if (loggingCSV.ToTalJud == true)
                    {
                        // Block1List
                        foreach (CH cH_Block1 in loggingCSV.Block1List)
                        {
                            // Only a channel listed in Block1List affects Block1, and the break
                            // stops at the first matching ID. A level containing NG, L1 or L5
                            // marks the block NG; a passing level sets OK unless an earlier
                            // channel already made it NG. Example: with channels 1 and 2 in
                            // Block1, levels L3 then L5 give OK and then NG, while L5 then L3 give
                            // NG and it stays NG.
                            if (cH_Block1.ID_IFEJForCH.Equals(cH_CHA.ID_IFEJForCH))
                            {
                                if (levelTol.Contains(UtilityLogging.CheckToleranceNG) || levelTol.Contains(UtilityLogging.CheckToleranceL1) || levelTol.Contains(UtilityLogging.CheckToleranceL5))
                                {
                                    valueBlock1 = UtilityLogging.CheckToleranceNG;
                                    break;
                                }
                                else
                                {
                                    if (valueBlock1.Equals(UtilityLogging.CheckToleranceNG))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        valueBlock1 = UtilityLogging.CheckToleranceOK;
                                        break;
                                    }
                                }
                            }
                        }// Block1List

                        // Block2List
                        foreach (CH cH_Block2 in loggingCSV.Block2List)
                        {
                            // Blocks 2 to 4 repeat the Block1 rule, each on its own list and
                            // variable.
                            if (cH_Block2.ID_IFEJForCH.Equals(cH_CHA.ID_IFEJForCH))
                            {
                                if (levelTol.Contains(UtilityLogging.CheckToleranceNG) || levelTol.Contains(UtilityLogging.CheckToleranceL1) || levelTol.Contains(UtilityLogging.CheckToleranceL5))
                                {
                                    valueBlock2 = UtilityLogging.CheckToleranceNG;
                                    break;
                                }
                                else
                                {
                                    if (valueBlock2.Equals(UtilityLogging.CheckToleranceNG))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        valueBlock2 = UtilityLogging.CheckToleranceOK;
                                        break;
                                    }
                                }
                            }
                        }// Block2List
                        
                        // Block3List
                        foreach (CH cH_Block3 in loggingCSV.Block3List)
                        {
                            if (cH_Block3.ID_IFEJForCH.Equals(cH_CHA.ID_IFEJForCH))
                            {
                                if (levelTol.Contains(UtilityLogging.CheckToleranceNG) || levelTol.Contains(UtilityLogging.CheckToleranceL1) || levelTol.Contains(UtilityLogging.CheckToleranceL5))
                                {
                                    valueBlock3 = UtilityLogging.CheckToleranceNG;
                                    break;
                                }
                                else
                                {
                                    if (valueBlock3.Equals(UtilityLogging.CheckToleranceNG))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        valueBlock3 = UtilityLogging.CheckToleranceOK;
                                        break;
                                    }
                                }
                            }
                        }// Block3List

                        // Block4List
                        foreach (CH cH_Block4 in loggingCSV.Block4List)
                        {
                            if (cH_Block4.ID_IFEJForCH.Equals(cH_CHA.ID_IFEJForCH))
                            {
                                if (levelTol.Contains(UtilityLogging.CheckToleranceNG) || levelTol.Contains(UtilityLogging.CheckToleranceL1) || levelTol.Contains(UtilityLogging.CheckToleranceL5))
                                {
                                    valueBlock4 = UtilityLogging.CheckToleranceNG;
                                    break;
                                }
                                else
                                {
                                    if (valueBlock4.Equals(UtilityLogging.CheckToleranceNG))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        valueBlock4 = UtilityLogging.CheckToleranceOK;
                                        break;
                                    }
                                }
                            }
                        }// Block4List

                        // The block columns are rewritten after every channel with the running
                        // results, so the finished row holds the state after the last channel.
                        record["Block1"] = valueBlock1;
                        record["Block2"] = valueBlock2;
                        record["Block3"] = valueBlock3;
                        record["Block4"] = valueBlock4;

                        // Total becomes NG when any block value contains the NG constant and OK
                        // otherwise. It is recomputed after every channel from the running block
                        // values.
                        if (record["Block1"] != null && record["Block2"] != null && record["Block3"] != null && record["Block4"] != null)
                        {
                            string valueTotal = string.Empty;

                            if (record["Block1"].ToString().Contains(UtilityLogging.CheckToleranceNG) || record["Block2"].ToString().Contains(UtilityLogging.CheckToleranceNG)
                                || record["Block3"].ToString().Contains(UtilityLogging.CheckToleranceNG) || record["Block4"].ToString().Contains(UtilityLogging.CheckToleranceNG))
                            {
                                valueTotal = UtilityLogging.CheckToleranceNG;
                            }
                            else
                            {
                                valueTotal = UtilityLogging.CheckToleranceOK;
                            }

                            record["Total"] = valueTotal;
                        }
                    }
                }// CH

                row = record;
                // Incremented before the row is stored or written, so the next call gets the next
                // number even when csv is null and nothing is written.
                NoID++;

                // Queued rows go only to ListExportCSVByCheckKey and are not written to csv in
                // this call.
                if (isCheckKeyOK) // ghi vào list value test
                {
                    ListExportCSVByCheckKey.Add(row);
                }
                else
                {
                    if (csv != null)
                    {
                        csv.WriteRecord(row);
                        csv.NextRecord();
                        // Flushing after each row pushes it through to the underlying writer at
                        // once, at the cost of one flush per row.
                        csv.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the caller gets no signal. A row not yet stored
                // is discarded.
                _logger.Error("ExportFileLogging " + ex.Message);
            }
        }

        /// <summary>
        /// Tính toán dán nhãn judgement theo MinVal và MaxVal
        /// </summary>
        /// <param name="listCh_CHA"></param>
        /// <returns></returns>
        public string EvaluationTolerance(ObservableCollection<CH> listCh_CHA)
        {
            // Returns NG at the first channel judged NG and OK otherwise, including for a null or
            // empty list.
            try
            {
                if (listCh_CHA != null)
                {
                    foreach (CH item in listCh_CHA)
                    {
                        if (EvaluationTolerance(item) == UtilityLogging.CheckToleranceNG) return UtilityLogging.CheckToleranceNG;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception is logged, the method still returns OK.
                _logger.Error("EvaluationTolerance " + ex.Message);
            }

            return UtilityLogging.CheckToleranceOK;
        }

        /// <summary>
        /// OK, NG (CH và CHArithmetic)
        /// </summary>
        /// <param name="cH"></param>
        /// <returns></returns>
        public string EvaluationTolerance(CH cH)
        {
            // Starts as NG, so a comparison that fails or a conversion that throws leaves the
            // channel NG.
            string rs = UtilityLogging.CheckToleranceNG;

            try
            {
                // A null channel returns an empty string, not OK or NG.
                if (cH == null) return string.Empty;

                if (cH.ValueCount.Contains("Error")) return rs;

                // Three-step passes when S1 <= value <= S4. Example: with S1 = 1 and S4 = 2, the
                // values 1, 1.5 and 2 pass and 2.1 fails.
                if (cH.Tolerance.Equals(UtilityLogging.ToleranceThreeSteps))// 00 Std + Tol
                {
                    if (
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S1) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.ValueCount)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.ValueCount) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S4))
                        )
                        rs = UtilityLogging.CheckToleranceOK;
                }
                else if (cH.Tolerance.Equals(UtilityLogging.ToleranceFiveSteps))// 01 Std + 4Tol
                {
                    // Five-step also requires the limits to be in order, S1 <= S2 <= S3 <= S4.
                    // Limits out of order give NG even when the value lies between S1 and S4;
                    // apart from that, S2 and S3 do not affect the result.
                    if (
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S1) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S2)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S2) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S3)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S3) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S4)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S1) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.ValueCount)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.ValueCount) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S4))
                        )
                    {
                        rs = UtilityLogging.CheckToleranceOK;
                    }
                }
                else
                {
                    // Any other tolerance setting is not checked and passes.
                    rs = UtilityLogging.CheckToleranceOK;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("EvaluationTolerance " + ex.Message);
            }

            return rs;
        }

        /// <summary>
        /// Tolerance L1 L2 L3 L4 L5
        /// </summary>
        /// <param name="cH"></param>
        /// <param name="valueCount"></param>
        /// <returns></returns>
        public string EvaluationToleranceL1L5(CH cH, string valueCount)
        {
            // Grades a value into levels: NGNegative, OK or NGPositive for three-step, L1 to L5
            // for five-step, and OK for any other setting. A null channel gives an empty string.
            if (cH == null) return string.Empty;

            string rs = UtilityLogging.CheckToleranceNG;

            try
            {
                // The valueCount argument takes priority over the channel's own ValueCount; a null
                // or empty argument falls back to cH.ValueCount.
                if (string.IsNullOrEmpty(valueCount))
                {
                    valueCount = cH.ValueCount;
                }

                // Text containing Error is NG without being parsed.
                if (valueCount.Contains("Error")) return rs;

                if (cH.Tolerance.Equals(UtilityLogging.ToleranceThreeSteps))// 00 Std + Tol
                {
                    // Example with S1 = 1 and S4 = 2: 0.5 gives NGNegative, any value from 1 to 2
                    // inclusive gives OK, and 2.5 gives NGPositive.
                    if (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) < UtilityLogging.ConvertStringNegativeToDecimal(cH.S1))
                    {
                        rs = UtilityLogging.CheckToleranceNGNegative;
                    }
                    else if (
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S1) <= UtilityLogging.ConvertStringNegativeToDecimal(valueCount)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S4))
                        )
                    {
                        rs = UtilityLogging.CheckToleranceOK;
                    }
                    else if (UtilityLogging.ConvertStringNegativeToDecimal(cH.S4) < UtilityLogging.ConvertStringNegativeToDecimal(valueCount))
                    {
                        rs = UtilityLogging.CheckToleranceNGPositive;
                    }
                }
                else if (cH.Tolerance.Equals(UtilityLogging.ToleranceFiveSteps))// 01 Std + 4Tol
                {
                    // Example with S1 = 1, S2 = 2, S3 = 3, S4 = 4: 0.5 is L1, 1.5 is L2, 2 and 3
                    // are L3, 3.5 and 4 are L4, and 4.5 is L5. A value equal to S1 lands in L2 and
                    // one equal to S4 lands in L4.
                    if (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) < UtilityLogging.ConvertStringNegativeToDecimal(cH.S1))
                    {
                        rs = UtilityLogging.CheckToleranceL1;
                    }
                    else if (
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S1) <= UtilityLogging.ConvertStringNegativeToDecimal(valueCount)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) < UtilityLogging.ConvertStringNegativeToDecimal(cH.S2))
                        )
                    {
                        rs = UtilityLogging.CheckToleranceL2;
                    }
                    else if (
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S2) <= UtilityLogging.ConvertStringNegativeToDecimal(valueCount)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S3))
                        )
                    {
                        rs = UtilityLogging.CheckToleranceL3;
                    }
                    else if (
                        (UtilityLogging.ConvertStringNegativeToDecimal(cH.S3) < UtilityLogging.ConvertStringNegativeToDecimal(valueCount)) &&
                        (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) <= UtilityLogging.ConvertStringNegativeToDecimal(cH.S4))
                        )
                    {
                        rs = UtilityLogging.CheckToleranceL4;
                    }
                    else if (UtilityLogging.ConvertStringNegativeToDecimal(valueCount) > UtilityLogging.ConvertStringNegativeToDecimal(cH.S4))
                    {
                        rs = UtilityLogging.CheckToleranceL5;
                    }
                }
                else
                {
                    // Any other tolerance setting passes as OK.
                    rs = UtilityLogging.CheckToleranceOK;
                }
            }
            catch (Exception ex)
            {
                // A conversion that throws leaves the result NG, because every assignment comes
                // after its comparison.
                _logger.Error("EvaluationTolerance " + ex.Message);
            }

            return rs;
        }

        public static void ReloadListOuputTableCH(ObservableCollection<CH> ListOuputCH, ObservableCollection<CH> ListOuputTableCH)
        {
            // Leaves the two collections with no IDs in common. The output list keeps only
            // channels the table also holds, and then those IDs are removed from the table.
            // Example: output IDs 1, 2, 5 and table IDs 1, 2, 3, 4 end as output 1, 2 and table 3,
            // 4.
            try
            {
                if (ListOuputCH == null || ListOuputTableCH == null)
                    return;

                // Filtering has to come first; otherwise output channels absent from the table
                // would stay in the output list.
                ReloadListOuputCH(ListOuputCH, ListOuputTableCH);

                foreach (var item in ListOuputCH)
                {
                    for (int i = 0; i < ListOuputTableCH.Count; i++)
                    {
                        if (ListOuputTableCH[i].ID_IFEJForCH.Equals(item.ID_IFEJForCH))
                        {
                            // Stepping i back after RemoveAt checks the element that shifted into
                            // position i, so neighbouring entries with the same ID are all
                            // removed.
                            ListOuputTableCH.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("ReloadListOuputTableCH " + ex.Message);
            }
        }

        private static void ReloadListOuputCH(ObservableCollection<CH> ListOuputCH, ObservableCollection<CH> ListCh_ChaLoad)
        {
            // Rebuilds the list in place, so references held elsewhere keep seeing the same
            // collection, and output order is kept. A channel is added once per matching table
            // entry, so a table that holds an ID twice doubles that channel.
            try
            {
                ObservableCollection<CH> chs = new ObservableCollection<CH>();

                foreach (var item in ListOuputCH)
                {
                    foreach (var childCh in ListCh_ChaLoad)
                    {
                        if (item.ID_IFEJForCH.Equals(childCh.ID_IFEJForCH))
                        {
                            chs.Add(item);
                        }
                    }
                }

                // Clear and each Add raise collection-change notifications for any bound
                // listeners.
                ListOuputCH.Clear();

                foreach (var item in chs)
                {
                    ListOuputCH.Add(item);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("ReloadListOuputCH " + ex.Message);
            }
        }
    }
}
