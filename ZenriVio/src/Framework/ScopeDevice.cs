namespace ZenriVio.Framework.ATFDefines
{
    /// <summary>
    /// Constants of the scope's SCPI replies.
    /// </summary>
    public static class ScopeDevice
    {
        /// <summary>
        /// Start of the scope's SYST:ERR? reply when its error queue is empty ("0" or "0,No error").
        /// </summary>
        public const string NoErrString = "0";
    }
}
