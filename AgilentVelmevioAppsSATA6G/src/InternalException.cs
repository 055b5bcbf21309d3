using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Exception for internal errors
    /// </summary>
    public class InternalException : Exception
    {
        /// <summary>
        /// Carries only a message; there is no inner exception.
        /// </summary>
        public InternalException(string message)
            : base(message)
        {

        }
    }
}
