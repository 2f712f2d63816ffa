using System.Collections.Generic;

namespace SyveDex.Entities
{
    /// <summary>
    /// One counter of an IF unit with its parameters and its two channels.
    /// </summary>
    public class EJCounter
    {
        public EJCounter()
        {
            // Every counter has the channels CH1 and CH2, which the replies fill in.
            parameterEJ = new EJCounterParameter();
            ListCH = new List<CH> { new CH { ID = 1 }, new CH { ID = 2 } };
        }
        public string EJCounterID { get; set; }
        public string EJCounterID_Old { get; set; }
        public string Name { get; set; }
        public EJCounterParameter parameterEJ { get; set; }
        public List<CH> ListCH { get; set; }
        public bool CompareResultIsEqual { get; set; } = true;
    }
}
