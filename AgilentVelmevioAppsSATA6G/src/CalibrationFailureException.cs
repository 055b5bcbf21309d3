using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Exception for calibration failures
    /// </summary>
    public class CalibrationFailureException : Exception
    {
        /// <summary>
        /// Carries only a message; there is no inner exception.
        /// </summary>
        public CalibrationFailureException(string message)
            : base(message)
        {

        }
    }
}
