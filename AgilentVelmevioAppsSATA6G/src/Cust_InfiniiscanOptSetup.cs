namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// The scope's InfiniiScan option, which lets the skew test trigger on a serial pattern.
    /// </summary>
    public class Cust_InfiniiscanOptSetup
    {
        /// <summary>
        /// The option's code in the scope's *OPT? list.
        /// </summary>
        private const string mInfiniiscanOption = "ISC";

        /// <summary>
        /// Whether the scope has the InfiniiScan option.
        /// </summary>
        public static bool InfiiniscanOptCheck()
        {
            return Cust_Statics.VerifyOptionStatic(mInfiniiscanOption);
        }
    }
}
