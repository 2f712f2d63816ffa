namespace SyveDex.Settings
{
    /// <summary>
    /// Field separator and field positions of the counters' reply lines.
    /// </summary>
    public static class Define
    {
        public const char COMMA = ',';
        public const int ZERO = 0;
        public const int Zero = 0;
        public const int Two = 2;
        public const int Three = 3;
        public const int Index_1 = 1;
        public const int Index_3 = 3;
        public const int Index_4 = 4;
        public const int Number_1 = 1;
        public const int Number_2 = 2;
    }
}
