using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Thrown when a detected OOB signal (trigger pulse, burst, gap or speed negotiation window)
    /// does not match the timing expected at its place in the sequence. The detection steps catch
    /// it and store its Message in the Config variable "OOBGapVthreshErrorMesssage"; the message
    /// already names the pulse number, OOB type, width and index count that the other
    /// constructors are given.
    /// </summary>
    public class OOBInconsistencyException : Exception
    {
        public OOBInconsistencyException(string message)
            : base(message)
        {
        }

        public OOBInconsistencyException(string message, double number)
            : base(message)
        {
        }

        public OOBInconsistencyException(string message, double number, string oobType)
            : base(message)
        {
        }

        public OOBInconsistencyException(string message, double number, string oobType, double width)
            : base(message)
        {
        }

        public OOBInconsistencyException(string message, double number, string oobType, double width, int indexCount)
            : base(message)
        {
        }
    }
}
