/*
 * Holds one counter's parameter codes next to its unit identity fields and gives the class value
 * equality over the codes alone, so two sets with the same codes count as equal whatever their
 * serial number, name or unit ID.
 */
namespace SyveDex.Entities
{
    /// <summary>
    /// Counter parameters 01 to 22 as their two-character codes; 04, 06 and 07 are per channel
    /// (A for CH1, B for CH2).
    /// </summary>
    public class EJCounterParameter
    {
        public string Param_01 { get; set; }
        public string Param_03 { get; set; }
        public string Param_04_A { get; set; }
        public string Param_04_B { get; set; }
        public string Param_05 { get; set; }
        public string Param_06_A { get; set; }
        public string Param_06_B { get; set; }
        public string Param_07_A { get; set; }
        public string Param_07_B { get; set; }
        public string Param_08 { get; set; }
        public string Param_09 { get; set; }
        public string Param_10 { get; set; }
        public string Param_11 { get; set; }
        public string Param_12 { get; set; }
        public string Param_13 { get; set; }
        public string Param_14 { get; set; }
        public string Param_15 { get; set; }
        public string Param_16 { get; set; }
        public string Param_17 { get; set; }
        public string Param_18 { get; set; }
        public string Param_19 { get; set; }
        public string Param_20 { get; set; }
        public string Param_22 { get; set; }
        public string iSerialNumber { get; set; }
        public string Name { get; set; }
        public string IF_UnitId { get; set; }

        /// <summary>
        /// Compares the device parameters. Param_01 (key protect) is never saved to the unit file
        /// and the identity fields are not parameters, so they are left out.
        /// </summary>
        public override bool Equals(object obj)
        {
            EJCounterParameter p = obj as EJCounterParameter;
            // A null or non-matching object gives false; a subclass instance passes the cast and
            // is compared by these fields alone.
            if (p == null) return false;
            // The string == is ordinal, so null equals null but null differs from the empty
            // string: Param_09 null on one side and "" on the other makes the sets unequal.
            return Param_03 == p.Param_03 && Param_04_A == p.Param_04_A && Param_04_B == p.Param_04_B
                && Param_05 == p.Param_05 && Param_06_A == p.Param_06_A && Param_06_B == p.Param_06_B
                && Param_07_A == p.Param_07_A && Param_07_B == p.Param_07_B && Param_08 == p.Param_08
                && Param_09 == p.Param_09 && Param_10 == p.Param_10 && Param_11 == p.Param_11
                && Param_12 == p.Param_12 && Param_13 == p.Param_13 && Param_14 == p.Param_14
                && Param_15 == p.Param_15 && Param_16 == p.Param_16 && Param_17 == p.Param_17
                && Param_18 == p.Param_18 && Param_19 == p.Param_19 && Param_20 == p.Param_20
                && Param_22 == p.Param_22;
        }

        public override int GetHashCode()
        {
            // Only Param_22 feeds the hash; Equals also compares it, so equal sets always hash
            // alike, and a null Param_22 hashes as the empty string.
            return (Param_22 ?? string.Empty).GetHashCode();
        }
    }
}
