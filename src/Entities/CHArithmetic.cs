using System.Collections.Generic;

namespace SyveDex.Entities
{
    /// <summary>
    /// A computed channel: the operation CaculationCH ("Add", "Sub", "Multiply", "Divide", "Max",
    /// "Min", "MaxMin") applied to the two source channels of ID_IFEJForCH_List.
    /// </summary>
    public class CHArithmetic : CH
    {
        public string ArithmeticExpression { get; set; }
        public string Gap { get; set; }
        public string CaculationCH { get; set; }
        /// <summary>
        /// Number of the computed channel, 1 to 16.
        /// </summary>
        public int CH_ID { get; set; }
        public List<string> ID_IFEJForCH_List { get; set; }
        public string NameDisplayAndId
        {
            get { return string.Format("{0} ({1})", Name, ID_IFEJForCH); }
        }
    }
}
