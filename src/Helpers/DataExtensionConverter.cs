/*
 * Converts the device configuration entities (module, counters, channels, counter parameters,
 * arithmetic channels, serial port and command info) to and from the XML model classes used for
 * saving, as extension methods. The module converters walk the tree top-down: a ModuleIF hands
 * each EJCounter to the counter converter, which converts its parameter object and each CH, and
 * the module also converts its arithmetic settings; the isSetting flag is passed down unchanged at
 * every level. Most string fields go through processString, which strips NUL characters and trims.
 * Every Convert method returns null for a null input. In the to-XML direction isSetting decides
 * whether identifying fields such as serial numbers are written, while the from-XML direction
 * reads those fields whatever isSetting is.
 */
using SyveDex.Entities;
using SyveDex.Xml.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyveDex.Helpers
{
    /// <summary>
    /// Holds no fields, so its methods share no state and can be called in any order.
    /// </summary>
    public static class DataExtensionConverter
    {
        /// <summary>
        /// Xử lý loại bỏ \0 và khoảng trắng đầu cuối của chuỗi khi lưu xml
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string processString(string input)
        {
            // A null input is returned as null rather than turned into an empty string, so XML
            // elements that were absent stay absent.
            if (input != null)
            {
                // Removes every NUL character, including ones in the middle of the string; for
                // example "AB\0\0" becomes "AB".
                input = input.Replace("\0", string.Empty);
                // Trimming runs after NUL removal, so whitespace that sat before trailing NULs is
                // also removed: " 12 \0" becomes " 12 " and then "12".
                input = input.Trim();
            }

            return input;
        }

        #region Convert To XML

        /// <summary>
        /// Convert CHArithmetic to XmlCHArithmetic
        /// </summary>
        /// <param name="arithmetic"></param>
        /// <returns></returns>
        public static XmlCHArithmetic ConvertToXmlCHArithmetic(this CHArithmetic arithmetic, bool isSetting = false)
        {
            // Builds an XmlCHArithmetic from the entity; ArithmeticExpression and
            // ID_IFEJForCH_List are assigned as they are, while the other string fields are
            // cleaned with processString.
            if (arithmetic == null) return null;
            XmlCHArithmetic xmlarithmetic = new XmlCHArithmetic()
            {
                ArithmeticExpression = arithmetic.ArithmeticExpression,
                Gap = processString(arithmetic.Gap),
                Peakmode = processString(arithmetic.Peakmode),
                Preset = processString(arithmetic.Preset),
                S1 = processString(arithmetic.S1),
                S2 = processString(arithmetic.S2),
                S3 = processString(arithmetic.S3),
                S4 = processString(arithmetic.S4),
                Tolerance = processString(arithmetic.Tolerance),
                Name = processString(arithmetic.Name),
                ID_IFEJForCH = processString(arithmetic.ID_IFEJForCH),
                iSerialNumber = processString(arithmetic.iSerialNumber),
                CaculationCH = processString(arithmetic.CaculationCH),
                ID_IFEJForCH_List = arithmetic.ID_IFEJForCH_List
            };
            // CH_ID is written only in setting mode; otherwise the XML object keeps its own
            // default for CH_ID.
            if (isSetting)
            {
                xmlarithmetic.iSerialNumber = processString(arithmetic.iSerialNumber);

                // A CH_ID of 0 is not written, so when the result is read back by
                // ConvertToCHArithmetic the entity gets its default CH_ID instead of a parsed
                // value.
                if (arithmetic.CH_ID != 0)
                {
                    // Stored as its decimal text, for example 7 becomes "7", which
                    // ConvertToCHArithmetic turns back into an int with int.Parse.
                    xmlarithmetic.CH_ID = arithmetic.CH_ID.ToString();
                }
            }
            return xmlarithmetic;
        }

        /// <summary>
        /// Convert CH to XmlCh
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static XmlCH ConvertChToXmlCh(this CH ch, bool isSetting = false)
        {
            // Mirrors ConvertToCh: the text fields are cleaned with processString, and the numeric
            // ID is stored as text.
            if (ch == null) return null;
            XmlCH xmlch = new XmlCH()
            {
                HOLD = processString(ch.HOLD),
                Peakmode = processString(ch.Peakmode),
                Preset = processString(ch.Preset),
                S1 = processString(ch.S1),
                S2 = processString(ch.S2),
                S3 = processString(ch.S3),
                S4 = processString(ch.S4),
                ValueCount = processString(ch.ValueCount),
                Name = processString(ch.Name),
                ID_IFEJForCH = processString(ch.ID_IFEJForCH),
                Tolerance = processString(ch.Tolerance)
            };
            // Unlike CH_ID in the arithmetic converter, the channel ID is written whenever it is
            // non-zero, whether or not isSetting is set.
            if (ch.ID != 0)
            {
                xmlch.ID = ch.ID.ToString();
            }
            // iSerialNumber and EJ_CounterId are copied without processString and only in setting
            // mode, while ConvertToCh reads them back in every mode.
            if (isSetting)
            {
                xmlch.iSerialNumber = ch.iSerialNumber;
                xmlch.EJ_CounterId = ch.EJ_CounterId;
            }

            return xmlch;
        }

        /// <summary>
        /// Xuất lệnh
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        public static XmlCommandInfo ConvertToXmlCommandInfo(this CommandInfo commandInfo)
        {
            // Both command fields are cleaned on the way out; ConvertToCommandInfo copies them
            // back without cleaning.
            if (commandInfo == null) return null;
            var xmlCommandInfo = new XmlCommandInfo()
            {
                Command = processString(commandInfo.Command),
                ISerialNumber = processString(commandInfo.ISerialNumber)
            };
            return xmlCommandInfo;
        }

        /// <summary>
        /// Xuất thông tin serial port
        /// </summary>
        /// <param name="serialPortInfo"></param>
        /// <returns></returns>
        public static XmlSerialPortInfo ConvertToXmlSerialPortInfo(this SerialPortInfo serialPortInfo)
        {
            if (serialPortInfo == null) return null;
            // Copies the six serial port settings as they are, with no string cleaning, so the XML
            // holds exactly the entity's values.
            var xmlSerialPortInfo = new XmlSerialPortInfo()
            {
                SerialPortIFBaudRate = serialPortInfo.SerialPortIFBaudRate,
                SerialPortIFDataBits = serialPortInfo.SerialPortIFDataBits,
                SerialPortIFDtrEnable = serialPortInfo.SerialPortIFDtrEnable,
                SerialPortIFParity = serialPortInfo.SerialPortIFParity,
                SerialPortIFRtsEnable = serialPortInfo.SerialPortIFRtsEnable,
                SerialPortIFStopBits = serialPortInfo.SerialPortIFStopBits
            };

            return xmlSerialPortInfo;
        }

        /// <summary>
        /// Xuất EJCounterParameter
        /// </summary>
        /// <param name="eJCounterParameter"></param>
        /// <returns></returns>
        public static XmlEJCounterParameter ConvertToXmlEJCounterParameter(this EJCounterParameter eJCounterParameter, bool isSetting = false)
        {
            if (eJCounterParameter == null) return null;
            // Maps the numbered parameters one to one, each cleaned with processString.
            var xmleJCounterParameter = new XmlEJCounterParameter()
            {
                Param_03 = processString(eJCounterParameter.Param_03),
                Param_04_A = processString(eJCounterParameter.Param_04_A),
                Param_04_B = processString(eJCounterParameter.Param_04_B),
                Param_05 = processString(eJCounterParameter.Param_05),
                Param_06_A = processString(eJCounterParameter.Param_06_A),
                Param_06_B = processString(eJCounterParameter.Param_06_B),
                Param_07_A = processString(eJCounterParameter.Param_07_A),
                Param_07_B = processString(eJCounterParameter.Param_07_B),
                Param_08 = processString(eJCounterParameter.Param_08),
                Param_09 = processString(eJCounterParameter.Param_09),
                Param_10 = processString(eJCounterParameter.Param_10),
                Param_11 = processString(eJCounterParameter.Param_11),
                Param_12 = processString(eJCounterParameter.Param_12),
                Param_13 = processString(eJCounterParameter.Param_13),
                Param_14 = processString(eJCounterParameter.Param_14),
                Param_15 = processString(eJCounterParameter.Param_15),
                Param_16 = processString(eJCounterParameter.Param_16),
                Param_17 = processString(eJCounterParameter.Param_17),
                Param_18 = processString(eJCounterParameter.Param_18),
                Param_19 = processString(eJCounterParameter.Param_19),
                Param_20 = processString(eJCounterParameter.Param_20),
                Param_22 = processString(eJCounterParameter.Param_22)

            };
            // The identifying fields are copied only in setting mode and without cleaning;
            // ConvertToEJCounterParameter reads them back whatever isSetting is.
            if (isSetting)
            {
                xmleJCounterParameter.iSerialNumber = eJCounterParameter.iSerialNumber;
                xmleJCounterParameter.Name = eJCounterParameter.Name;
                xmleJCounterParameter.IF_UnitId = eJCounterParameter.IF_UnitId;
            }
            return xmleJCounterParameter;
        }

        /// <summary>
        /// Xuất EJCounter
        /// </summary>
        /// <param name="eJCounter"></param>
        /// <returns></returns>
        public static XmlEJCounter ConvertToXmlEJCounter(this EJCounter eJCounter, bool isSetting = false)
        {
            if (eJCounter == null) return null;
            // The parameter object is converted with the same isSetting flag, so its identifying
            // fields follow the same mode as the channels.
            var xmleJCounter = new XmlEJCounter()
            {
                EJCounterID = processString(eJCounter.EJCounterID),
                Name = processString(eJCounter.Name),
                parameterEJ = ConvertToXmlEJCounterParameter(eJCounter.parameterEJ, isSetting),
                ListCH = new List<XmlCH>()
            };
            // ListCH must not be null, because a foreach over a null list throws
            // NullReferenceException; a null item in the list becomes a null entry, since
            // ConvertChToXmlCh returns null for null.
            foreach (var item in eJCounter.ListCH)
            {
                xmleJCounter.ListCH.Add(ConvertChToXmlCh(item, isSetting));
            }

            return xmleJCounter;
        }

        /// <summary>
        /// Xuất moduleIF
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <returns></returns>
        public static XmlModuleIF ConvertToXmlModuleIF(this ModuleIF moduleIF, bool isSetting = false)
        {
            // Converts the module's own fields, then its counters and arithmetic settings, passing
            // isSetting down to both.
            if (moduleIF == null) return null;
            var xmlModuleIF = new XmlModuleIF()
            {
                CounterID = processString(moduleIF.CounterID),
                IFModuleF_Wver = processString(moduleIF.IFModuleF_Wver),
                IFModuleID = processString(moduleIF.IFModuleID),
                IFModuleSerialNo = processString(moduleIF.IFModuleSerialNo),
                ISerialNo = processString(moduleIF.ISerialNo),
                NumberEjCounter = moduleIF.NumberEjCounter,
                StatusCommunicationDevice = moduleIF.StatusCommunicationDevice,
                StatusConnectComPort = moduleIF.StatusConnectComPort,
                Name = processString(moduleIF.Name)
            };
            // The XML counter list is always created, so a module with no counters is written as
            // an empty list rather than a missing one.
            xmlModuleIF.ListEJCounter = new List<XmlEJCounter>();
            // A null ListEJCounter on the entity is allowed here and simply gives the empty list
            // created above.
            if (moduleIF.ListEJCounter != null)
            {
                foreach (var item in moduleIF.ListEJCounter)
                {
                    xmlModuleIF.ListEJCounter.Add(ConvertToXmlEJCounter(item, isSetting));
                }
            }
            //Set / Store
            if (moduleIF.ArithmeticSettings != null)
            {
                // Arithmetic settings are written only when the entity has a list; a null list
                // leaves the XML property at its default, while an empty list gives an empty XML
                // list, so null and empty stay distinct.
                xmlModuleIF.ArithmeticSettings = new List<XmlCHArithmetic>();
                foreach (var item in moduleIF.ArithmeticSettings)
                {
                    xmlModuleIF.ArithmeticSettings.Add(ConvertToXmlCHArithmetic(item, isSetting));
                }
            }
            return xmlModuleIF;
        }

        #endregion

        #region Convert From XML


        /// <summary>
        /// Chuyển đổi từ XmlCHArithmetic tới CHArithmetic
        /// </summary>
        /// <param name="xmlarithmetic"></param>
        /// <returns></returns>
        public static CHArithmetic ConvertToCHArithmetic(this XmlCHArithmetic xmlarithmetic, bool isSetting = false)
        {
            if (xmlarithmetic == null) return null;
            // Unlike the to-XML direction, ArithmeticExpression is also cleaned with processString
            // here, so an expression with trailing spaces or NULs reads back changed.
            var arithmetic = new CHArithmetic()
            {
                ArithmeticExpression = processString(xmlarithmetic.ArithmeticExpression),
                Gap = processString(xmlarithmetic.Gap),
                Peakmode = processString(xmlarithmetic.Peakmode),
                Preset = processString(xmlarithmetic.Preset),
                S1 = processString(xmlarithmetic.S1),
                S2 = processString(xmlarithmetic.S2),
                S3 = processString(xmlarithmetic.S3),
                S4 = processString(xmlarithmetic.S4),
                Tolerance = processString(xmlarithmetic.Tolerance),
                Name = processString(xmlarithmetic.Name),
                ID_IFEJForCH = processString(xmlarithmetic.ID_IFEJForCH),
                iSerialNumber = processString(xmlarithmetic.iSerialNumber),
                CaculationCH = processString(xmlarithmetic.CaculationCH),
                ID_IFEJForCH_List = xmlarithmetic.ID_IFEJForCH_List
            };
            // Sets iSerialNumber again to the same cleaned value the initializer already gave it.
            arithmetic.iSerialNumber = processString(xmlarithmetic.iSerialNumber);

            // A missing CH_ID element leaves the entity's default CH_ID in place; this is the case
            // for XML written with CH_ID equal to 0 or with isSetting false.
            if (xmlarithmetic.CH_ID != null)
            {
                // int.Parse throws FormatException for empty or non-numeric text and
                // OverflowException for values outside the int range, so a malformed CH_ID aborts
                // the whole module load; "7" gives 7.
                arithmetic.CH_ID = int.Parse(xmlarithmetic.CH_ID);
            }
            return arithmetic;
        }

        /// <summary>
        /// Chuyển đổi từ XmlCH về SyveDex.Entities.CH
        /// </summary>
        /// <param name="xmlch"></param>
        /// <returns></returns>
        public static CH ConvertToCh(this XmlCH xmlch, bool isSetting = false)
        {
            if (xmlch == null) return null;
            var ch = new CH()
            {
                HOLD = processString(xmlch.HOLD),
                Peakmode = processString(xmlch.Peakmode),
                Preset = processString(xmlch.Preset),
                S1 = processString(xmlch.S1),
                S2 = processString(xmlch.S2),
                S3 = processString(xmlch.S3),
                S4 = processString(xmlch.S4),
                ValueCount = processString(xmlch.ValueCount),
                Name = processString(xmlch.Name),
                ID_IFEJForCH = processString(xmlch.ID_IFEJForCH),
                Tolerance = processString(xmlch.Tolerance)
            };
            // A missing ID keeps the CH default, which matches ConvertChToXmlCh leaving out IDs
            // equal to 0.
            if (xmlch.ID != null)
            {
                // Parsed with int.Parse, so an empty or non-numeric ID throws FormatException
                // instead of falling back to a default; "12" gives 12.
                ch.ID = int.Parse(xmlch.ID);
            }
            // Read whatever isSetting is: if the XML was written without setting mode these
            // elements were never written, and the entity gets whatever values the XML object
            // holds for them.
            ch.iSerialNumber = xmlch.iSerialNumber;
            ch.EJ_CounterId = xmlch.EJ_CounterId;
            return ch;
        }

        /// <summary>
        /// Chuyển đổi lệnh
        /// </summary>
        /// <param name="xmlcommandInfo"></param>
        /// <returns></returns>
        public static CommandInfo ConvertToCommandInfo(this XmlCommandInfo xmlcommandInfo)
        {
            if (xmlcommandInfo == null) return null;
            // Both fields are copied as they are, without processString, so NULs or surrounding
            // spaces in the XML stay in the entity.
            var commandInfo = new CommandInfo()
            {
                Command = xmlcommandInfo.Command,
                ISerialNumber = xmlcommandInfo.ISerialNumber
            };

            return commandInfo;
        }

        /// <summary>
        /// Chuyển đổi thông tin serial port
        /// </summary>
        /// <param name="xmlserialPortInfo"></param>
        /// <returns></returns>
        public static SerialPortInfo ConvertToSerialPortInfo(this XmlSerialPortInfo xmlserialPortInfo)
        {
            if (xmlserialPortInfo == null) return null;
            // The inverse of ConvertToXmlSerialPortInfo; each of the six settings is copied as is.
            var serialPortInfo = new SerialPortInfo()
            {
                SerialPortIFBaudRate = xmlserialPortInfo.SerialPortIFBaudRate,
                SerialPortIFDataBits = xmlserialPortInfo.SerialPortIFDataBits,
                SerialPortIFDtrEnable = xmlserialPortInfo.SerialPortIFDtrEnable,
                SerialPortIFParity = xmlserialPortInfo.SerialPortIFParity,
                SerialPortIFRtsEnable = xmlserialPortInfo.SerialPortIFRtsEnable,
                SerialPortIFStopBits = xmlserialPortInfo.SerialPortIFStopBits
            };

            return serialPortInfo;
        }

        /// <summary>
        /// Chuyển đổi thông tin cho Parameter
        /// </summary>
        /// <param name="xmlEJCounterParameter"></param>
        /// <returns></returns>
        public static EJCounterParameter ConvertToEJCounterParameter(this XmlEJCounterParameter xmlEJCounterParameter, bool isSetting = false)
        {
            if (xmlEJCounterParameter == null) return null;
            // The numbered parameters are cleaned with processString, while iSerialNumber, Name
            // and IF_UnitId are copied as they are and whatever isSetting is.
            var eJCounterParameter = new EJCounterParameter()
            {
                Param_03 = processString(xmlEJCounterParameter.Param_03),
                Param_04_A = processString(xmlEJCounterParameter.Param_04_A),
                Param_04_B = processString(xmlEJCounterParameter.Param_04_B),
                Param_05 = processString(xmlEJCounterParameter.Param_05),
                Param_06_A = processString(xmlEJCounterParameter.Param_06_A),
                Param_06_B = processString(xmlEJCounterParameter.Param_06_B),
                Param_07_A = processString(xmlEJCounterParameter.Param_07_A),
                Param_07_B = processString(xmlEJCounterParameter.Param_07_B),
                Param_08 = processString(xmlEJCounterParameter.Param_08),
                Param_09 = processString(xmlEJCounterParameter.Param_09),
                Param_10 = processString(xmlEJCounterParameter.Param_10),
                Param_11 = processString(xmlEJCounterParameter.Param_11),
                Param_12 = processString(xmlEJCounterParameter.Param_12),
                Param_13 = processString(xmlEJCounterParameter.Param_13),
                Param_14 = processString(xmlEJCounterParameter.Param_14),
                Param_15 = processString(xmlEJCounterParameter.Param_15),
                Param_16 = processString(xmlEJCounterParameter.Param_16),
                Param_17 = processString(xmlEJCounterParameter.Param_17),
                Param_18 = processString(xmlEJCounterParameter.Param_18),
                Param_19 = processString(xmlEJCounterParameter.Param_19),
                Param_20 = processString(xmlEJCounterParameter.Param_20),
                Param_22 = processString(xmlEJCounterParameter.Param_22),
                iSerialNumber = xmlEJCounterParameter.iSerialNumber,
                Name = xmlEJCounterParameter.Name,
                IF_UnitId = xmlEJCounterParameter.IF_UnitId
            };
            return eJCounterParameter;
        }

        /// <summary>
        /// Chuyển đổi thông tin EJCounter
        /// </summary>
        /// <param name="xmleJCounter"></param>
        /// <returns></returns>
        public static EJCounter ConvertToEJCounter(this XmlEJCounter xmleJCounter, bool isSetting = false)
        {
            if (xmleJCounter == null) return null;
            // The parameter object and each channel are built with the same isSetting flag as the
            // counter.
            var eJCounter = new EJCounter()
            {
                EJCounterID = processString(xmleJCounter.EJCounterID),
                Name = processString(xmleJCounter.Name),
                parameterEJ = ConvertToEJCounterParameter(xmleJCounter.parameterEJ, isSetting),
                ListCH = new List<CH>()
            };
            // The XML ListCH must not be null or the foreach throws NullReferenceException; null
            // items become null channels.
            foreach (var item in xmleJCounter.ListCH)
            {
                eJCounter.ListCH.Add(ConvertToCh(item, isSetting));
            }

            return eJCounter;
        }

        /// <summary>
        /// Chuyển đổi thông tin của module IF
        /// </summary>
        /// <param name="xmlmoduleIF"></param>
        /// <returns></returns>
        public static ModuleIF ConvertToModuleIF(this XmlModuleIF xmlmoduleIF, bool isSetting = false)
        {
            if (xmlmoduleIF == null) return null;
            // IFModuleF_Wver is copied without processString here, although ConvertToXmlModuleIF
            // cleans it on the way out.
            var moduleIF = new ModuleIF()
            {
                CounterID = processString(xmlmoduleIF.CounterID),
                IFModuleF_Wver = xmlmoduleIF.IFModuleF_Wver,
                IFModuleID = processString(xmlmoduleIF.IFModuleID),
                IFModuleSerialNo = processString(xmlmoduleIF.IFModuleSerialNo),
                ISerialNo = processString(xmlmoduleIF.ISerialNo),
                NumberEjCounter = xmlmoduleIF.NumberEjCounter,
                StatusCommunicationDevice = xmlmoduleIF.StatusCommunicationDevice,
                StatusConnectComPort = xmlmoduleIF.StatusConnectComPort,
                Name = processString(xmlmoduleIF.Name)
            };
            // The XML serial port settings are applied only when the newly built ModuleIF already
            // has a SerialPort object; if it does not, the XML serial port data is not carried
            // over.
            if (moduleIF.SerialPort != null && xmlmoduleIF.SerialPort != null)
            {
                // Only the serialPortInfo member of the existing SerialPort is replaced; the
                // SerialPort object itself is kept.
                moduleIF.SerialPort.serialPortInfo = ConvertToSerialPortInfo(xmlmoduleIF.SerialPort);
            }
            // The counter list is always replaced with a new list, so any list the ModuleIF
            // creates for itself is discarded.
            moduleIF.ListEJCounter = new List<EJCounter>();
            // The XML ListEJCounter must not be null here: unlike ConvertToXmlModuleIF there is no
            // null check, and a null list throws NullReferenceException.
            foreach (var item in xmlmoduleIF.ListEJCounter)
            {
                moduleIF.ListEJCounter.Add(ConvertToEJCounter(item, isSetting));
            }
            //Set / Store
            if (xmlmoduleIF.ArithmeticSettings != null)
            {
                // Rebuilt as an ObservableCollection only when the XML has arithmetic settings;
                // otherwise ArithmeticSettings keeps whatever value the ModuleIF gives it by
                // default.
                moduleIF.ArithmeticSettings = new ObservableCollection<CHArithmetic>();
                foreach (var item in xmlmoduleIF.ArithmeticSettings)
                {
                    moduleIF.ArithmeticSettings.Add(ConvertToCHArithmetic(item, isSetting));
                }
            }
            return moduleIF;
        }
        #endregion

        #region Ohter


        /// <summary>
        /// Sao chép thông tin object
        /// </summary>
        /// <param name="arithmetic"></param>
        /// <param name="arithmeticCopy"></param>
        public static CHArithmetic CopyObjectArithmeticData(this CHArithmetic arithmetic, CHArithmetic arithmeticCopy)
        {
            // Copies the values of arithmeticCopy into arithmetic in place; if either argument is
            // null, nothing is copied and arithmetic, which may be null, is returned unchanged.
            if (arithmetic != null && arithmeticCopy != null)
            {
                // Only the expression, Gap, Preset, S1 to S4 and Tolerance are copied; Peakmode,
                // Name, ID_IFEJForCH, iSerialNumber, CaculationCH, ID_IFEJForCH_List and CH_ID
                // keep their existing values on the target. Values are copied without
                // processString.
                arithmetic.ArithmeticExpression = arithmeticCopy.ArithmeticExpression;
                arithmetic.Gap = arithmeticCopy.Gap;
                arithmetic.Preset = arithmeticCopy.Preset;
                arithmetic.S1 = arithmeticCopy.S1;
                arithmetic.S2 = arithmeticCopy.S2;
                arithmetic.S3 = arithmeticCopy.S3;
                arithmetic.S4 = arithmeticCopy.S4;
                arithmetic.Tolerance = arithmeticCopy.Tolerance;
            }
            // Returns the same target instance that was passed in, so callers can chain the call
            // or ignore the result.
            return arithmetic;
        }
        #endregion
    }
}
